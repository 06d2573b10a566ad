/*
 * Checks, without a server, the rules the EWSBraveLor jobs are built on. These cover how
 * CLastError and ErrorHandler map codes to translated texts, which ErrorInfo replies count as
 * errors, and how EContacts, EContact and EContactNdis build contacts from reply XML. Each test
 * writes its XML inline. ErrorInfo and Node parse that fragment and return its root element.
 */
using System.Xml;
using EWSBraveLor;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rules that the EWSBraveLor jobs rest on: error texts and codes, and how replies become
    /// contacts.
    /// </summary>
    public class EWSBraveLorRuleTests
    {
        private static XmlNode ErrorInfo(string sAttributes)
        {
            // For example, "ErrorCode='101'" becomes the element <ErrorInfo ErrorCode='101'/>.
            return Node("<ErrorInfo " + sAttributes + "/>");
        }

        private static XmlNode Node(string sXml)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(sXml);
            return xmlDoc.DocumentElement;
        }

        [Fact]
        public void CLastError_translates_each_code_and_keeps_texts_set_after_it()
        {
            CLastError lastError = new CLastError();
            lastError.eLastErrorCode = errCode.eAdminInvalidSession;
            // The translation follows the code: setting eLastErrorCode alone changes
            // sErrorTranslated.
            Assert.Equal("Ungültige SessionId", lastError.sErrorTranslated);
            // An integer outside the enum still gets a text, the generic unknown-error one.
            lastError.eLastErrorCode = (errCode)12345;
            Assert.Equal("Unbekannter Fehler", lastError.sErrorTranslated);

            ErrorHandler handler = new ErrorHandler();
            handler.SetLastError(new System.InvalidOperationException("broken"));
            // An exception is recorded as eException, and its message is kept in the translated
            // text.
            Assert.Equal(errCode.eException, handler.GetLastErrorComplete().eLastErrorCode);
            Assert.Contains("broken", handler.GetLastErrorComplete().sErrorTranslated);

            // Clear returns the handler to eNoErrors with an empty text, not null.
            handler.Clear();
            Assert.Equal(errCode.eNoErrors, handler.GetLastErrorComplete().eLastErrorCode);
            Assert.Equal("", handler.GetLastErrorComplete().sErrorTranslated);
        }

        [Fact]
        public void HandleError_success_no_results_and_missing_codes_count_as_no_error()
        {
            ErrorHandler handler = new ErrorHandler();
            // A missing node, a missing code, code 0 and code 100 all count as no error, so a
            // search with no results is not a failure.
            Assert.Equal(errCode.eNoErrors, handler.HandleError((XmlNode)null));
            Assert.Equal(errCode.eNoErrors, handler.HandleError(ErrorInfo("ErrorDescr='x'")));
            Assert.Equal(errCode.eNoErrors, handler.HandleError(ErrorInfo("ErrorCode='0'")));
            Assert.Equal(errCode.eNoErrors, handler.HandleError(ErrorInfo("ErrorCode='100' ErrorDescr='No results'")));
        }

        [Fact]
        public void HandleError_records_service_errors_and_throws_on_an_invalid_session()
        {
            ErrorHandler handler = new ErrorHandler();
            Assert.Equal(errCode.eSearchTooManyResults, handler.HandleError(ErrorInfo("ErrorCode='101' ErrorDescr='abc'")));
            // The last error string is the code and the description joined by " : ".
            Assert.Equal("101 : abc", handler.GetLastErrorString());
            Assert.Equal("Zu viele Suchresultate gefunden", handler.GetLastErrorComplete().sErrorTranslated);

            Assert.Equal(errCode.eSearchCriteriasError, handler.HandleError(ErrorInfo("ErrorCode='103'")));
            // With no ErrorDescr the string keeps its trailing separator, "103 : ".
            Assert.Equal("103 : ", handler.GetLastErrorString());

            // A code that is not a number maps to eUnknown with a fixed text.
            Assert.Equal(errCode.eUnknown, handler.HandleError(ErrorInfo("ErrorCode='x7'")));
            Assert.Equal("Unknown error code received", handler.GetLastErrorString());

            // Code 208 throws EReconnectSessionExeption instead of returning a code.
            Assert.Throws<EReconnectSessionExeption>(() => handler.HandleError(ErrorInfo("ErrorCode='208'")));
        }

        [Fact]
        public void EContacts_of_an_error_reply_is_null()
        {
            // An error reply gives null, not an empty list.
            Assert.Null(EContacts.ENewContacts("<AddressData><ErrorInfo ErrorCode='102'/></AddressData>", false, new ErrorHandler()));
        }

        [Fact]
        public void EContacts_index_runs_flat_across_the_EntryAdds_of_all_entries()
        {
            EContacts contacts = EContacts.ENewContacts(
                "<AddressData><Entries>"
                + "<Entry EntryId='A' TypeCode='PRIV'><EntryAdds><EntryAdd SortNo='1' LastName='Aebi'/><EntryAdd SortNo='2'/></EntryAdds></Entry>"
                + "<Entry EntryId='B' TypeCode='BUS'><EntryAdds><EntryAdd SortNo='1' LastName='Bieri'/><EntryAdd SortNo='2'/><EntryAdd SortNo='3' LastName='Brun'/></EntryAdds></Entry>"
                + "</Entries></AddressData>", false, new ErrorHandler());

            // The count is 5 because entry A has two EntryAdds and entry B has three.
            Assert.Equal(5, contacts.Count);
            // Index 1 is A's second EntryAdd, and its ID uses that EntryAdd's SortNo. It has no
            // LastName of its own, so it takes the one from its entry's first EntryAdd.
            Assert.Equal("A_2", ((EContact)contacts[1]).EntryID);
            Assert.Equal("Aebi", ((EContact)contacts[1]).LastName);
            Assert.Equal("B_2", ((EContact)contacts[3]).EntryID);
            Assert.Equal("Bieri", ((EContact)contacts[3]).LastName);
            Assert.Equal("Brun", ((EContact)contacts[4]).LastName);
            // An index past the end returns null instead of throwing.
            Assert.Null(contacts[5]);
            int iCount = 0;
            foreach (EContact contact in contacts)
            {
                iCount++;
            }
            // Enumeration yields the same five contacts as the index.
            Assert.Equal(5, iCount);
        }

        [Fact]
        public void EContacts_of_SearchPlus_hold_one_contact_per_entry()
        {
            EContacts contacts = EContacts.ENewContacts(
                "<AddressNdisData><ErrorInfo ErrorCode='0'/><Entries>"
                + "<Entry LastName='Dupont'/>"
                + "<Entry LastName='Durand'><EntryAdds><EntryAdd ServiceInfo='FAX'/></EntryAdds></Entry>"
                + "</Entries></AddressNdisData>", true, new ErrorHandler());

            // With the SearchPlus flag each Entry makes one contact, so Durand's FAX EntryAdd does
            // not add a contact.
            Assert.Equal(2, contacts.Count);
            Assert.Equal("Dupont", ((EContactNdis)contacts[0]).LastName);
            // The ID is the entry's position in the list, here "1".
            Assert.Equal("1", ((EContactNdis)contacts[1]).EntryID);
            Assert.Null(contacts[2]);
        }

        [Fact]
        public void EContact_answers_only_for_its_own_side_with_names_from_the_first_EntryAdd()
        {
            XmlNode entry = Node("<EntryAdds>"
                + "<EntryAdd SortNo='1' LastName='Muster' LastNameSuf='AG' FirstName='Hans' StreetName='Marktgasse' HouseNo='5' PoBox='Postfach' ZipCity='3011' LocaPostName='Bern' Profession='Treuhand'/>"
                + "<EntryAdd SortNo='2' FirstName='Peter'><Services>"
                + "<Service TypeGrpCode='TEL' Value='031 999 88 77'/><Service TypeGrpCode='FAX' Value='031 999 88 79'/>"
                + "<Service TypeGrpCode='TEL' Value='0041 31 999 88 78'/><Service TypeGrpCode='URL' Value='www.example.ch'/>"
                + "</Services></EntryAdd></EntryAdds>");
            // The arguments are the first EntryAdd, which gives the last name, then the contact's
            // own EntryAdd, the entry ID and the business flag.
            EContact business = new EContact(entry.ChildNodes[0], entry.ChildNodes[1], "7", true);

            // LastName joins the first EntryAdd's LastName and LastNameSuf with a space, while
            // FirstName comes from the contact's own EntryAdd.
            Assert.Equal("Muster AG", business.LastName);
            Assert.Equal("Peter", business.FirstName);
            // A national number such as "031 999 88 77" loses its spaces, and its leading 0
            // becomes +41. A number starting 0041 only loses its spaces.
            Assert.Equal("+41319998877", business.PhoneBusiness);
            // The second TEL service goes to PhoneBusiness2.
            Assert.Equal("0041319998878", business.PhoneBusiness2);
            Assert.Equal("+41319998879", business.FaxBusiness);
            Assert.Equal("www.example.ch", business.WebPageURL);
            // With the business flag the private fields are empty. The street is empty because the
            // address comes from the contact's own EntryAdd, which has none.
            Assert.Equal("", business.PhoneHome);
            Assert.Equal("", business.BusinessAddressStreet);

            EContact first = new EContact(entry.ChildNodes[0], entry.ChildNodes[0], "7", true);
            // The street joins StreetName, HouseNo and PoBox with spaces. ZipCity gives the postal
            // code and LocaPostName the city.
            Assert.Equal("Marktgasse 5 Postfach", first.BusinessAddressStreet);
            Assert.Equal("3011", first.BusinessAddressPostalCode);
            Assert.Equal("Bern", first.BusinessAddressCity);
            Assert.Equal("Treuhand", first.Company);
            Assert.Equal("", first.PrivateAddressCity);
            // The ID comes from the own EntryAdd's SortNo, giving "7_1".
            Assert.Equal("7_1", first.EntryID);

            // With the flag false the same address fills the private side only.
            EContact privat = new EContact(entry.ChildNodes[0], entry.ChildNodes[0], "7", false);
            Assert.Equal("Bern", privat.PrivateAddressCity);
            Assert.Equal("", privat.BusinessAddressCity);
        }

        [Fact]
        public void EContactNdis_reads_services_by_type_with_an_untyped_base_service_as_TEL()
        {
            EContactNdis contact = new EContactNdis(Node(
                "<Entry LastName='Huber' StreetName='Ring' StreetSuf='West' HouseNo='3' ServiceValue='01 234 56 78'><EntryAdds>"
                + "<EntryAdd ServiceInfo='FAX' ServiceValue='01 234 56 79'/><EntryAdd ServiceValue='01 234 56 70'/>"
                + "<EntryAdd ServiceInfo='EMAIL' ServiceValue='a@example.at'/></EntryAdds></Entry>"), "0");

            // The Entry's own ServiceValue has no ServiceInfo, so it counts as TEL. As the first
            // TEL it becomes PhoneBusiness, and the untyped EntryAdd becomes PhoneBusiness2.
            Assert.Equal("01 234 56 78", contact.PhoneBusiness);
            Assert.Equal("01 234 56 70", contact.PhoneBusiness2);
            // Unlike EContact, numbers are kept exactly as written.
            Assert.Equal("01 234 56 79", contact.FaxBusiness);
            Assert.Equal("a@example.at", contact.EMail);
            // Services that are absent give empty strings.
            Assert.Equal("", contact.EMail2);
            Assert.Equal("", contact.PhoneMobile);
            // The street joins StreetName, StreetSuf and HouseNo with spaces.
            Assert.Equal("Ring West 3", contact.BusinessAddressStreet);
        }
    }
}
