// Does the client's part: creates EBraveLor and EFindOptions, logs in, searches, prints each
// contact found and the last error, and exits.
// Usage: EWSBraveLor.Example.exe SERVICEID USER PASSWORD [lastname=..] [firstname=..] [street=..]
//        [zip=..] [location=..] [country=..] [phone=..] [email=..] [url=..]
// With phone, email or url it runs SearchNumber, else SearchContact.
using System;
using EICOMContactLib;

namespace EWSBraveLor.Example
{
    class Program
    {
        static void Main(string[] args)
        {
            // The same braveLor object is used for Init, the search, the error report and Exit,
            // and the error report and Exit run whether Init succeeds or fails.
            IEBraveLor braveLor = new EBraveLor();
            IEDatabaseFindOptions findOptions = new EFindOptions();
            // Arguments from index 3 on are search criteria, because the first three are the
            // service id, user and password that Init gets below.
            for (int i = 3; i < args.Length; i++)
            {
                // The split stops at the first '=', so "url=a=b" gives Url the value "a=b".
                string[] arg = args[i].Split(new[] { '=' }, 2);
                switch (arg[0])
                {
                case "lastname": findOptions.LastName = arg[1]; break;
                case "firstname": findOptions.FirstName = arg[1]; break;
                case "street": findOptions.StreetAddress = arg[1]; break;
                case "zip": findOptions.AreaCode = arg[1]; break;
                case "location": findOptions.Location = arg[1]; break;
                // Only the country criterion is parsed as a number, for example "country=49";
                // every other criterion is kept as text.
                case "country": findOptions.CountryCode = int.Parse(arg[1]); break;
                case "phone": findOptions.PhoneNo = arg[1]; break;
                case "email": findOptions.EMail = arg[1]; break;
                case "url": findOptions.Url = arg[1]; break;
                // An unknown criterion name returns from Main before Init, so no search and no
                // error report follow.
                default: Console.WriteLine("Unknown criterion: " + args[i]); return;
                }
            }

            string sResult;
            if (!braveLor.Init(args[0], args[1], args[2], out sResult))
            {
                Console.WriteLine("Init failed: " + sResult);
            }
            else
            {
                // A phone, email or url value that is not null selects SearchNumber, even when
                // name criteria are also given; every other combination goes to SearchContact.
                bool bNumber = (findOptions.PhoneNo != null) || (findOptions.EMail != null) || (findOptions.Url != null);
                // Both searches return object, and the result is cast to the contact list; a null
                // result prints "0 contact(s)" and the loop below does not run.
                IECOMContacts contacts = (IECOMContacts)(bNumber ? braveLor.SearchNumber(findOptions) : braveLor.SearchContact(findOptions));
                Console.WriteLine("{0} contact(s)", contacts == null ? 0 : contacts.Count);
                for (int i = 0; (contacts != null) && (i < contacts.Count); i++)
                {
                    IECOMContact contact = (IECOMContact)contacts[i];
                    // The name is built as "LastName FirstName" and then trimmed, so a contact
                    // with no first name shows no trailing space.
                    Console.WriteLine("[{0}] {1} (EntryID {2})", i, (contact.LastName + " " + contact.FirstName).Trim(), contact.EntryID);
                    // Company and JobTitle are joined with no separator between them, and the fax
                    // numbers below are joined the same way.
                    Print("Company", contact.Company + contact.JobTitle);
                    Print("Private address", Address(contact.PrivateAddressStreet, contact.PrivateAddressPostalCode, contact.PrivateAddressCity));
                    Print("Business address", Address(contact.BusinessAddressStreet, contact.BusinessAddressPostalCode, contact.BusinessAddressCity));
                    Print("Phone (home)", contact.PhoneHome);
                    Print("Phone (business)", contact.PhoneBusiness);
                    Print("Mobile", contact.PhoneMobile);
                    Print("Fax", contact.FaxBusiness + contact.FaxHome);
                    Print("E-mail", contact.EMail);
                    Print("Web", contact.WebPageURL);
                }
            }

            string sError, sErrorTranslated;
            // This runs after either branch, so it reports the code and texts left by a failed
            // Init or by the search.
            int iCode = braveLor.GetLastErrorDetailed(out sError, out sErrorTranslated);
            Console.WriteLine("Last error: {0} | {1} | {2}", iCode, sError, sErrorTranslated);
            braveLor.Exit();
        }

        static string Address(string sStreet, string sZip, string sCity)
        {
            // Trimming spaces and commas drops the separators around empty parts: street "", zip
            // "8000", city "Bern" gives ", 8000 Bern", which trims to "8000 Bern", and three empty
            // parts give "".
            return (sStreet + ", " + sZip + " " + sCity).Trim(' ', ',');
        }

        static void Print(string sLabel, string sValue)
        {
            // Empty values are skipped, so a label with no data is not printed; the value must not
            // be null, because its Length is read.
            if (sValue.Length > 0)
            {
                Console.WriteLine("    {0}: {1}", sLabel, sValue);
            }
        }
    }
}
