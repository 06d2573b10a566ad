/*
 * Runs the EWSBraveLor client jobs end to end against a local DirectoryServer that is started once
 * for the test class. Each test logs in through EBraveLor.Init, builds its search from
 * EFindOptions, and checks either the returned COM contacts or the last-error code and texts. All
 * tests share the one server and some change its SessionLifetime, so parallel runs are turned off
 * and every lifetime change is put back in a finally block. Two tests use reflection to reach
 * private members, the session handler field and the keep-alive callback, so they can read session
 * IDs and drive the keep-alive by hand.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using DirectoryService;
using EICOMContactLib;
using EWSBraveLor;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The directory service stand-in on the port that App.config names. Once it is stopped, a
    /// request to it fails at once: the session handlers log out when they are finalized, and under
    /// Mono a request made while the test domain unloads never returns.
    /// </summary>
    public class DirectoryFixture : IDisposable, IWebRequestCreate
    {
        /// <summary>
        /// The data file is looked up in the test output folder, so Directory.xml has to be copied
        /// there for the server to answer searches.
        /// </summary>
        public readonly DirectoryServer Server =
            new DirectoryServer(8741, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Directory.xml"));

        public void Dispose()
        {
            // The server is stopped first; the prefix below is registered only afterwards, so
            // requests made while tests run still reach the real server.
            Server.Dispose();
            // From here on, WebRequest.Create hands every URL under this prefix to Create below
            // instead of opening a connection.
            WebRequest.RegisterPrefix("http://127.0.0.1:8741/", this);
        }

        public WebRequest Create(Uri uri)
        {
            // Any request after disposal, such as a logout run from a handler's finalizer, fails
            // here at once with a WebException.
            throw new WebException("The directory service stand-in has stopped.");
        }
    }

    /// <summary>
    /// The jobs of EWSBraveLor, as the client runs them: EFindOptions and EBraveLor through their
    /// COM interfaces, against the stand-in.
    /// </summary>
    public class EBraveLorJobTests : IClassFixture<DirectoryFixture>
    {
        /// <summary>
        /// Kept so that tests can shorten and restore the server's session lifetime.
        /// </summary>
        private readonly DirectoryServer _server;

        public EBraveLorJobTests(DirectoryFixture fixture)
        {
            _server = fixture.Server;
        }

        /// <summary>
        /// The result text is passed as the assertion message, so a failed login shows the
        /// service's own reason.
        /// </summary>
        private static IEBraveLor LogIn()
        {
            IEBraveLor braveLor = new EBraveLor();
            string sResult;
            Assert.True(braveLor.Init("Demo", "anna", "secret", out sResult), sResult);
            return braveLor;
        }

        private static IEDatabaseFindOptions Options(string sLastName, string sLocation = null, int iCountryCode = 0)
        {
            // A null location and CountryCode 0 are the defaults for name-only searches, which
            // pass no location or country.
            return new EFindOptions { LastName = sLastName, Location = sLocation, CountryCode = iCountryCode };
        }

        private static void AssertLastError(IEBraveLor braveLor, errCode eCode, string sError, string sErrorTranslated)
        {
            string sLastError, sLastErrorTranslated;
            // GetLastErrorDetailed returns the code as an int and gives both texts; GetLastError
            // must return the untranslated text.
            Assert.Equal((int)eCode, braveLor.GetLastErrorDetailed(out sLastError, out sLastErrorTranslated));
            Assert.Equal(sError, sLastError);
            Assert.Equal(sErrorTranslated, sLastErrorTranslated);
            Assert.Equal(sError, braveLor.GetLastError());
        }

        [Fact]
        public void Init_logs_in_and_a_wrong_password_gives_the_services_text()
        {
            IEBraveLor braveLor = new EBraveLor();
            string sResult;
            Assert.True(braveLor.Init("Demo", "anna", "secret", out sResult));
            Assert.Equal("OK", sResult);
            Assert.NotNull(braveLor.SearchContact(Options("Meier")));

            // Exit drops the session, so the same object returns null from searches until Init
            // succeeds again.
            braveLor.Exit();
            Assert.Null(braveLor.SearchContact(Options("Meier")));

            Assert.False(braveLor.Init("Demo", "anna", "wrong", out sResult));
            Assert.Equal("Login failed", sResult);
            // A failed Init keeps the service's text "Login failed" as the last error and adds the
            // German translation.
            AssertLastError(braveLor, errCode.eAdminLoginFailed, "Login failed", "Login ist fehlgeschlagen");
        }

        /// <summary>
        /// Kept out of line so that the EBraveLor and its session handlers become unreachable once
        /// this returns. If it were inlined, the caller's frame could keep them alive, and
        /// GC.Collect would not finalize them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string[] SessionsOfTwoInitsAndAnExit()
        {
            EBraveLor braveLor = new EBraveLor();
            // The private handler field is read after each Init to capture the session that this
            // Init created.
            FieldInfo handler = typeof(EBraveLor).GetField("_WsSessionHandler", BindingFlags.NonPublic | BindingFlags.Instance);
            string sResult;
            Assert.True(braveLor.Init("Demo", "anna", "secret", out sResult));
            string sFirst = ((EWSSessionHandler)handler.GetValue(braveLor)).getSessionID();
            Assert.True(braveLor.Init("Demo", "anna", "secret", out sResult));
            string sSecond = ((EWSSessionHandler)handler.GetValue(braveLor)).getSessionID();
            braveLor.Exit();
            return new string[] { sFirst, sSecond };
        }

        [Fact]
        public void The_sessions_that_a_new_Init_and_Exit_drop_are_logged_out()
        {
            string[] sessions = SessionsOfTwoInitsAndAnExit();
            // A forced collection plus a wait for finalizers makes the dropped handlers log out.
            // This covers the session replaced by the second Init and the one ended by Exit.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            foreach (string sSessionId in sessions)
            {
                // A direct search with an old session ID must be refused with
                // EReconnectSessionExeption, which proves that session is gone on the server.
                Assert.Throws<EReconnectSessionExeption>(() => new EWSSearchAddress().SearchContacts(Options("Meier"), "demo", sSessionId));
            }
        }

        [Fact]
        public void Session_data_that_no_login_reply_filled_holds_no_session_and_no_error()
        {
            EWSSessionData sessionData = new EWSSessionData();
            SessionInfoDataErrorInfo sidError;
            // Session data with no login reply reports no error info and an empty session ID
            // rather than null.
            Assert.False(sessionData.GetErrorInfo(out sidError));
            Assert.Equal("", sessionData.getSessionID());
        }

        [Fact]
        public void Swiss_search_by_name_and_location()
        {
            // The lower-case name "muster" and the partial location "Zür" still find both Swiss
            // entries named Muster.
            IECOMContacts contacts = (IECOMContacts)LogIn().SearchContact(Options("muster", "Zür", 41));

            Assert.Equal(2, contacts.Count);
            IECOMContact hans = (IECOMContact)contacts[0];
            // The ID is the entry ID and the SortNo joined by an underscore, so 1001_1 and 1001_2
            // are two people under entry 1001.
            Assert.Equal("1001_1", hans.EntryID);
            Assert.Equal("Muster", hans.LastName);
            Assert.Equal("Hans", hans.FirstName);
            Assert.Equal("Bahnhofstrasse 12", hans.PrivateAddressStreet);
            Assert.Equal("8001", hans.PrivateAddressPostalCode);
            Assert.Equal("Zürich", hans.PrivateAddressCity);
            Assert.Equal("+41441234567", hans.PhoneHome);
            Assert.Equal("+41791234567", hans.PhoneMobile);
            Assert.Equal("hans.muster@example.ch", hans.EMail);
            // Fields for the other side of a private entry come back as empty strings, not null.
            Assert.Equal("", hans.BusinessAddressCity);
            IECOMContact verena = (IECOMContact)contacts[1];
            Assert.Equal("1001_2", verena.EntryID);
            Assert.Equal("Muster", verena.LastName);
            Assert.Equal("Verena", verena.FirstName);
        }

        [Fact]
        public void Germany_and_Austria_are_searched_through_SearchPlus()
        {
            IEBraveLor braveLor = LogIn();
            IECOMContacts contacts = (IECOMContacts)braveLor.SearchContact(Options("Schmidt", null, 49));

            Assert.Equal(1, contacts.Count);
            IECOMContact schmidt = (IECOMContact)contacts[0];
            // Country codes 49 and 43 go through SearchPlus, whose results are EContactNdis
            // objects rather than EContact.
            Assert.IsType<EContactNdis>(schmidt);
            Assert.Equal("Klaus", schmidt.FirstName);
            Assert.Equal("Unter den Linden 7", schmidt.BusinessAddressStreet);
            Assert.Equal("Berlin", schmidt.BusinessAddressCity);
            Assert.Equal("030 1234567", schmidt.PhoneBusiness);
            Assert.Equal("k.schmidt@example.de", schmidt.EMail);

            contacts = (IECOMContacts)braveLor.SearchContact(Options("Huber", null, 43));
            Assert.Equal("Wien", ((IECOMContact)contacts[0]).BusinessAddressCity);
            // Schmidt is found under 49 but not under 43, so the country code limits the search.
            Assert.Equal(0, ((IECOMContacts)braveLor.SearchContact(Options("Schmidt", null, 43))).Count);
        }

        [Theory]
        [InlineData("+41 31 311 22 33", "1003_1")]
        [InlineData("0041313112233", "1003_1")]
        [InlineData("031 311 22 33", "1003_1")]
        [InlineData("+4930 1234567", "0")]
        public void Reverse_lookup_of_a_number_in_each_written_form(string sNumber, string sEntryId)
        {
            IECOMContacts contacts = (IECOMContacts)LogIn().SearchNumber(new EFindOptions { PhoneNo = sNumber });

            Assert.Equal(1, contacts.Count);
            Assert.Equal(sEntryId, ((IECOMContact)contacts[0]).EntryID);
        }

        [Fact]
        public void Reverse_lookup_of_an_email_and_a_url_and_a_number_given_to_SearchContact()
        {
            IEBraveLor braveLor = LogIn();
            IECOMContacts contacts = (IECOMContacts)braveLor.SearchNumber(new EFindOptions { EMail = "hans.muster@example.ch" });
            Assert.Equal("1001_1", ((IECOMContact)contacts[0]).EntryID);

            // An empty PhoneNo does not stop the lookup when a Url is given.
            contacts = (IECOMContacts)braveLor.SearchNumber(new EFindOptions { PhoneNo = "", Url = "www.muster-informatik.example" });
            Assert.Equal("Muster Informatik AG", ((IECOMContact)contacts[0]).LastName);

            // A number wins over the name.
            contacts = (IECOMContacts)braveLor.SearchContact(new EFindOptions { LastName = "Meier", PhoneNo = " 044 123 45 67 " });
            Assert.Equal("Hans", ((IECOMContact)contacts[0]).FirstName);
        }

        [Fact]
        public void Last_error_after_a_failed_search()
        {
            IEBraveLor braveLor = new EBraveLor();
            Assert.Null(braveLor.SearchContact(Options("Muster")));
            // A search before Init returns null, with code eOperational and an untranslated
            // message. Its translation is the generic unknown-error text.
            AssertLastError(braveLor, errCode.eOperational, "BraveLor WebService uninitialized.", "Unbekannter Fehler");

            braveLor = LogIn();
            Assert.Null(braveLor.SearchContact(new EFindOptions()));
            AssertLastError(braveLor, errCode.eSearchNotEnoughSearchCriterias, "102 : Not enough search criteria", "Nicht genügend Suchargumente");

            Assert.NotNull(braveLor.SearchContact(Options("Meier")));
            // A successful search resets the last error, so the earlier 102 does not carry over.
            AssertLastError(braveLor, errCode.eNoErrors, "", "");

            Assert.Null(braveLor.SearchContact(new EFindOptions { CountryCode = 33 }));
            // A country code alone is not enough to search.
            AssertLastError(braveLor, errCode.eSearchNotEnoughSearchCriterias, "102 : Not enough search criteria", "Nicht genügend Suchargumente");

            Assert.Null(braveLor.SearchNumber(new EFindOptions { PhoneNo = "" }));
            // SearchNumber with nothing to look up fails in the client with eUnknown, not with the
            // service's code 102.
            AssertLastError(braveLor, errCode.eUnknown, "Insufficient search arguments.", "Unbekannter Fehler");

            // A number of another country than the one asked for is not searched.
            Assert.Null(braveLor.SearchNumber(new EFindOptions { PhoneNo = "+49301234567", CountryCode = 43 }));
        }

        [Fact]
        public void A_search_on_an_ended_session_logs_in_again_and_the_next_search_finds()
        {
            IEBraveLor braveLor = LogIn();
            _server.SessionLifetime = TimeSpan.FromMilliseconds(300);
            try
            {
                // This waits twice the shortened lifetime, so the server has ended the session
                // before the search runs.
                Thread.Sleep(600);
                // The first search after expiry returns null while the client logs in again.
                Assert.Null(braveLor.SearchContact(Options("Meier")));
            }
            finally
            {
                // Restoring the lifetime before the next search gives the new session the normal
                // lifetime. Without it, the check below could meet an expired session too.
                _server.SessionLifetime = TimeSpan.FromMinutes(30);
            }
            Assert.Equal(1, ((IECOMContacts)braveLor.SearchContact(Options("Meier"))).Count);
        }

        [Fact]
        public void The_keep_alive_tick_keeps_the_session()
        {
            EWSSessionHandler handler = new EWSSessionHandler(new LoginParam { ServiceId = "demo", UserName = "anna", Password = "secret" });
            MethodInfo tick = typeof(EWSSessionHandler).GetMethod("OnKeepSessionAlive", BindingFlags.NonPublic | BindingFlags.Instance);
            // The four ticks, 500 ms apart, plus the last 300 ms wait add up to 2300 ms, which is
            // longer than the 1500 ms lifetime. The search therefore succeeds only if each tick
            // renewed the session.
            _server.SessionLifetime = TimeSpan.FromMilliseconds(1500);
            try
            {
                for (int i = 0; i < 4; i++)
                {
                    Thread.Sleep(500);
                    // The callback is invoked with a null argument, the way a timer with no state
                    // would call it.
                    tick.Invoke(handler, new object[] { null });
                }
                Thread.Sleep(300);
                EContacts contacts = new EWSSearchAddress().SearchContacts(Options("Meier"), handler.getServiceID(), handler.getSessionID());
                Assert.Equal(1, contacts.Count);
                // This keeps the handler reachable until after the search, since its finalizer
                // logs the session out.
                GC.KeepAlive(handler);
            }
            finally
            {
                _server.SessionLifetime = TimeSpan.FromMinutes(30);
            }
        }
    }
}
