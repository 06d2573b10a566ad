/*
 * Tests how MSCRMAuth reads its settings, finds an organization and builds its discovery request.
 * Also tests how MSCRMEntity turns CRM attribute values into text, all without a CRM server.
 * Settings is an XML template whose {0} and {1} take the discovery address and the password.
 * Encrypt makes the "$" form that the settings reader decrypts, and the nested DiscoveryService
 * records the request it gets and answers with a single organization. Setting reads the private
 * settings fields back through reflection.
 */
using System;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Xrm.Sdk;
using Microsoft.Xrm.Sdk.Discovery;
using MSCRMCustomerLib;
using Xunit;

namespace Tests
{
    public class MSCRMAuthTests
    {
        private const string Settings = "<settings><discoveryserviceaddress>{0}</discoveryserviceaddress>"
            + "<organizationuniquename>contoso</organizationuniquename><username>crmuser</username>"
            + "<password>{1}</password><domain>CONTOSO</domain></settings>";

        private static string Setting(MSCRMAuth auth, string sField)
        {
            return (string)typeof(MSCRMAuth).GetField(sField, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(auth);
        }

        private static OrganizationDetail Organization(string sUniqueName, string sVersion)
        {
            return new OrganizationDetail { UniqueName = sUniqueName, OrganizationVersion = sVersion };
        }

        // The stored form of an encrypted password: "$" and Base64 of salt, IV and AES cipher.
        private static string Encrypt(string sText, string sPhrase)
        {
            byte[] salt = new byte[16], iv = new byte[16];
            // Fixed seeds make the salt and IV, and so the cipher text, the same on every run.
            new Random(1).NextBytes(salt);
            new Random(2).NextBytes(iv);
            using (Aes aes = Aes.Create())
            using (ICryptoTransform encryptor = aes.CreateEncryptor(new Rfc2898DeriveBytes(sPhrase, salt, 10000).GetBytes(32), iv))
            {
                byte[] plain = Encoding.UTF8.GetBytes(sText);
                byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                byte[] data = new byte[32 + cipher.Length];
                // The salt goes at offset 0, the IV at 16 and the cipher from 32, the offsets that
                // ECryptoManager.DecryptString reads.
                salt.CopyTo(data, 0);
                iv.CopyTo(data, 16);
                cipher.CopyTo(data, 32);
                return "$" + Convert.ToBase64String(data);
            }
        }

        private class DiscoveryService : IDiscoveryService
        {
            public RetrieveOrganizationsRequest Request;

            public DiscoveryResponse Execute(DiscoveryRequest request)
            {
                // The request is kept so that the test can check its access type and release.
                Request = (RetrieveOrganizationsRequest)request;
                RetrieveOrganizationsResponse response = new RetrieveOrganizationsResponse();
                response.Details = new OrganizationDetailCollection { Organization("contoso", "9.1.0.1") };
                return response;
            }
        }

        [Fact]
        public void Settings_are_read_with_a_dollar_password_decrypted()
        {
            // A non-ASCII password checks that the text survives the UTF-8 round trip.
            MSCRMAuth auth = new MSCRMAuth(string.Format(Settings, "http://127.0.0.1:5555/Discovery.svc", Encrypt("g€heim", "<password-phrase>")));
            Assert.Equal("http://127.0.0.1:5555/Discovery.svc", Setting(auth, "_discoveryServiceAddress"));
            Assert.Equal("contoso", Setting(auth, "_organizationUniqueName"));
            Assert.Equal("crmuser", Setting(auth, "_userName"));
            Assert.Equal("CONTOSO", Setting(auth, "_domain"));
            Assert.Equal("g€heim", Setting(auth, "_password"));

            // Only a leading "$" marks a password as encrypted, so "plain$" is kept as written.
            Assert.Equal("plain$", Setting(new MSCRMAuth(string.Format(Settings, "", "plain$")), "_password"));
            // Elements that are absent give empty strings, not null.
            auth = new MSCRMAuth("<settings><username>crmuser</username></settings>");
            Assert.Equal("", Setting(auth, "_discoveryServiceAddress"));
            Assert.Equal("", Setting(auth, "_password"));
            // Malformed XML surfaces as a plain Exception, and Assert.Throws requires exactly that
            // type.
            Assert.Throws<Exception>(() => new MSCRMAuth("<settings>"));
        }

        [Fact]
        public void FindOrganization_matches_the_unique_name_ignoring_case()
        {
            MSCRMAuth auth = new MSCRMAuth();
            OrganizationDetail[] details = { Organization("fabrikam", "8.2"), Organization("Contoso", "9.0"), Organization("CONTOSO", "9.1") };
            // The first case-insensitive match wins, so "Contoso" with 9.0 is chosen over
            // "CONTOSO" with 9.1.
            Assert.Equal("9.0", auth.FindOrganization("contoso", details).OrganizationVersion);
            Assert.Null(auth.FindOrganization("adventureworks", details));
            // A blank name and a null list both throw ArgumentNullException, while a name with no
            // match returns null.
            Assert.Throws<ArgumentNullException>(() => auth.FindOrganization(" ", details));
            Assert.Throws<ArgumentNullException>(() => auth.FindOrganization("contoso", null));
        }

        [Fact]
        public void DiscoverOrganizations_asks_the_discovery_service_for_the_current_release()
        {
            DiscoveryService service = new DiscoveryService();
            OrganizationDetailCollection details = new MSCRMAuth().DiscoverOrganizations(service);

            Assert.Equal("contoso", details[0].UniqueName);
            Assert.Equal(EndpointAccessType.Default, service.Request.AccessType);
            // The request asks for the default endpoint access type and the current release.
            Assert.Equal(OrganizationRelease.Current, service.Request.Release);
            Assert.Throws<ArgumentNullException>(() => new MSCRMAuth().DiscoverOrganizations(null));
        }

        [Fact]
        public void Run_reports_an_unreachable_discovery_service_as_one_exception()
        {
            // Nothing listens on port 1, so the discovery call fails.
            MSCRMAuth auth = new MSCRMAuth(string.Format(Settings, "http://127.0.0.1:1/XRMServices/2011/Discovery.svc", "secret"));
            Exception ex = Assert.Throws<Exception>(() => auth.Run());
            // Run reports the failure as one Exception whose message starts with "Exception: ",
            // names the address and has a blank line between its parts.
            Assert.StartsWith("Exception: ", ex.Message);
            Assert.Contains("127.0.0.1:1", ex.Message);
            Assert.Contains("\n\n", ex.Message);
        }
    }

    public class MSCRMEntityTests
    {
        /// <summary>
        /// Decimal, double and DateTime are compared with their own ToString, so the expected text
        /// follows the current culture. An AliasedValue gives the text of its value, an
        /// OptionSetValue its number and an EntityReference its Id. Money and a null aliased value
        /// give an empty string.
        /// </summary>
        public static readonly object[][] Values = {
            new object[] { "Muster", "Muster" },
            new object[] { new Guid("6f1c1d2e-0000-4000-8000-000000000001"), "6f1c1d2e-0000-4000-8000-000000000001" },
            new object[] { true, "True" },
            new object[] { 42, "42" },
            new object[] { 1.5m, 1.5m.ToString() },
            new object[] { 2.25, 2.25.ToString() },
            new object[] { new DateTime(2020, 1, 2, 3, 4, 5), new DateTime(2020, 1, 2, 3, 4, 5).ToString() },
            new object[] { new AliasedValue("account", "name", "Contoso"), "Contoso" },
            new object[] { new OptionSetValue(100000001), "100000001" },
            new object[] { new EntityReference("account", new Guid("6f1c1d2e-0000-4000-8000-000000000002")), "6f1c1d2e-0000-4000-8000-000000000002" },
            new object[] { new Money(3m), "" },
            new object[] { new AliasedValue("account", "name", null), "" },
        };

        [Theory]
        [MemberData(nameof(Values))]
        public void GetFieldValue_gives_the_text_of_each_attribute_type(object value, string sExpected)
        {
            Entity entity = new Entity("contact");
            entity["field"] = value;
            Assert.Equal(sExpected, new MSCRMEntity(entity).GetFieldValue("field"));
        }

        [Fact]
        public void A_contact_has_its_record_id_and_photo()
        {
            Entity entity = new Entity("contact", new Guid("6f1c1d2e-0000-4000-8000-000000000003"));
            byte[] photo = { 0xFF, 0xD8, 0xFF };
            entity["entityimage"] = photo;
            entity["fullname"] = "Hans Muster";
            MSCRMEntity contact = new MSCRMEntity(entity);

            // EntryID is the entity's Id written as a lower-case GUID.
            Assert.Equal("6f1c1d2e-0000-4000-8000-000000000003", contact.EntryID);
            // "jpegPhoto" maps to the entityimage attribute, and the same array is returned rather
            // than a copy.
            Assert.Same(photo, contact.GetBinaryFieldValue("jpegPhoto"));
            Assert.Null(contact.GetBinaryFieldValue("fullname"));
            // A field that is not binary and an unknown name both give null.
            Assert.Null(contact.GetBinaryFieldValue("photo"));
            Assert.Equal("", contact.GetFieldValue("missing"));
            // An MSCRMEntity made without an entity answers every field with an empty string.
            Assert.Equal("", new MSCRMEntity().GetFieldValue("fullname"));
        }
    }
}
