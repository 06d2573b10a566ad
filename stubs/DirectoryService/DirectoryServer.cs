// Stand-in for the directory's SOAP web services (Security, SearchAddress and SearchPlus), which
// can't be had here; written from what EWSBraveLor sends and reads. It serves all three on
// http://127.0.0.1:PORT/ over the accounts and entries of Directory.xml: it checks logins and
// session ids (a session ends after SessionLifetime without a request), filters entries by each
// criterion sent (a field matches when it starts with the value, case ignored), looks numbers,
// e-mails and URLs up, and answers with the ErrorCode values of errCode.
// Start: mono DirectoryService.exe PORT [SESSION-MINUTES]
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using EWSBraveLor;

namespace DirectoryService
{
    public class DirectoryServer : IDisposable
    {
        private const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";

        // Request path of a criterion, and the entry attributes (joined by spaces) it is matched with.
        private static readonly string[][] AddressCriteria = {
            new[] { "LastName/@Value", "LastName" }, new[] { "FirstName/@Value", "FirstName" },
            new[] { "StreetHouseNo/@Value", "StreetName HouseNo" }, new[] { "Zip", "Zip" },
            new[] { "Location/@Value", "LocaPostName" } };
        private static readonly string[][] PlusCriteria = {
            new[] { "LastName", "LastName" }, new[] { "FirstName", "FirstName" },
            new[] { "Street", "StreetName HouseNo" } };

        private class Session
        {
            public string ServiceId;
            public DateTime LastUse;
        }

        private readonly HttpListener _listener = new HttpListener();
        private readonly XmlDocument _data = new XmlDocument();
        private readonly Dictionary<string, Session> _sessions = new Dictionary<string, Session>();

        public TimeSpan SessionLifetime { get; set; }

        public DirectoryServer(int iPort, string sDataFile)
        {
            _data.Load(sDataFile);
            SessionLifetime = TimeSpan.FromMinutes(30);
            _listener.Prefixes.Add("http://127.0.0.1:" + iPort + "/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public static void Main(string[] args)
        {
            DirectoryServer server = new DirectoryServer(int.Parse(args[0]),
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Directory.xml"));
            if (args.Length > 1)
            {
                server.SessionLifetime = TimeSpan.FromMinutes(double.Parse(args[1]));
            }
            Console.WriteLine("Directory services on http://127.0.0.1:{0}/", args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return; // closed
                }
                try
                {
                    Answer(context);
                }
                catch (Exception e)
                {
                    context.Response.StatusCode = 500;
                    byte[] text = Encoding.UTF8.GetBytes(e.Message);
                    context.Response.OutputStream.Write(text, 0, text.Length);
                }
                context.Response.Close();
            }
        }

        // The body's element names the operation; its one parameter holds the request as XML text.
        // The reply is OPResponse/OPResult in the operation's namespace.
        private void Answer(HttpListenerContext context)
        {
            XmlDocument request = new XmlDocument();
            request.Load(context.Request.InputStream);
            XmlNode call = request.SelectSingleNode("/*[local-name()='Envelope']/*[local-name()='Body']/*");
            string sResult = Dispatch(call.LocalName, call.InnerText);

            context.Response.ContentType = "text/xml; charset=utf-8";
            using (XmlWriter writer = XmlWriter.Create(context.Response.OutputStream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                writer.WriteStartElement("soap", "Envelope", SoapNs);
                writer.WriteStartElement("Body", SoapNs);
                writer.WriteStartElement(call.LocalName + "Response", call.NamespaceURI);
                writer.WriteElementString(call.LocalName + "Result", call.NamespaceURI, sResult);
                writer.WriteEndDocument();
            }
        }

        private string Dispatch(string sOperation, string sInput)
        {
            if (sOperation == "Version")
            {
                return "1.0";
            }
            XmlDocument input = new XmlDocument();
            input.LoadXml(sInput);
            switch (sOperation)
            {
            case "Login":
                return Login(input.DocumentElement);
            case "Logout":
            case "KeepSessionAlive":
                return Reply("ErrorInfoData", CheckSession(input, sOperation == "Logout") ? errCode.eNoErrors : errCode.eAdminInvalidSession, null, null);
            case "CallSearchAddress":
            case "SearchService":
                return Search(input, false, "41", sOperation == "CallSearchAddress" ? AddressCriteria : new string[0][]);
            case "SearchAustria":
                return Search(input, true, "43", PlusCriteria);
            case "SearchFrance":
                return Search(input, true, "33", PlusCriteria);
            case "SearchGermany":
                return Search(input, true, "49", PlusCriteria);
            }
            throw new InvalidOperationException("Unknown operation " + sOperation);
        }

        private string Login(XmlElement login)
        {
            foreach (XmlElement account in _data.SelectNodes("/Directory/Account"))
            {
                if (account.GetAttribute("ServiceId") == login.GetAttribute("ServiceId")
                    && account.GetAttribute("UserName") == login.GetAttribute("UserName")
                    && account.GetAttribute("Password") == login.GetAttribute("Password"))
                {
                    Session session = new Session { ServiceId = account.GetAttribute("ServiceId"), LastUse = DateTime.UtcNow };
                    string sSessionId = Guid.NewGuid().ToString("N");
                    lock (_sessions)
                    {
                        _sessions[sSessionId] = session;
                    }
                    return Reply("SessionInfoData", errCode.eNoErrors, null, sSessionId);
                }
            }
            return Reply("SessionInfoData", errCode.eAdminLoginFailed, null, null);
        }

        // A request's session is valid while known, of the same service (when one is sent) and used
        // within SessionLifetime; each valid request renews it, a logout ends it.
        private bool CheckSession(XmlDocument input, bool bEnd)
        {
            XmlElement auth = (XmlElement)input.DocumentElement.SelectSingleNode("Authentication");
            Session session;
            lock (_sessions)
            {
                if (auth == null || !_sessions.TryGetValue(auth.GetAttribute("SessionId"), out session)
                    || (auth.GetAttribute("ServiceId").Length > 0 && auth.GetAttribute("ServiceId") != session.ServiceId)
                    || DateTime.UtcNow - session.LastUse > SessionLifetime)
                {
                    return false;
                }
                session.LastUse = DateTime.UtcNow;
                if (bEnd)
                {
                    _sessions.Remove(auth.GetAttribute("SessionId"));
                }
                return true;
            }
        }

        // Swiss entries are matched through their EntryAdds (an attribute an EntryAdd lacks is read
        // from the first one); SearchPlus entries carry their fields and first service themselves.
        private string Search(XmlDocument input, bool bPlus, string sCountry, string[][] criteria)
        {
            string sRoot = bPlus ? "AddressNdisData" : "AddressData";
            if (!CheckSession(input, false))
            {
                return Reply(sRoot, errCode.eAdminInvalidSession, null, null);
            }
            string sService = Value(input, bPlus ? "Service" : "Services/Service/@Value");
            string sServiceCode = bPlus ? "TEL" : Value(input, "ServiceCode");
            bool bCriteria = sService.Length > 0;
            foreach (string[] criterion in criteria)
            {
                bCriteria |= Value(input, criterion[0]).Length > 0;
            }
            if (!bCriteria)
            {
                return Reply(sRoot, errCode.eSearchNotEnoughSearchCriterias, null, null);
            }

            List<XmlElement> found = new List<XmlElement>();
            foreach (XmlElement entry in _data.SelectNodes("/Directory/Entries[@CountryCode='" + sCountry + "']/Entry"))
            {
                XmlNodeList entryAdds = entry.SelectNodes("EntryAdds/EntryAdd");
                bool bFound = false;
                foreach (XmlElement node in bPlus ? (IEnumerable)new[] { entry } : entryAdds)
                {
                    bFound |= Matches(input, criteria, node, bPlus ? null : (XmlElement)entryAdds[0])
                        && HasService(node, bPlus, sServiceCode, sService, sCountry);
                }
                if (bFound)
                {
                    found.Add(entry);
                }
            }
            return Reply(sRoot, found.Count > 0 ? errCode.eNoErrors : errCode.eSearchNoResults, found, null);
        }

        private static string Value(XmlDocument input, string sPath)
        {
            XmlNode node = input.DocumentElement.SelectSingleNode(sPath);
            return node == null ? "" : node.InnerText.Trim();
        }

        private static bool Matches(XmlDocument input, string[][] criteria, XmlElement node, XmlElement fallback)
        {
            foreach (string[] criterion in criteria)
            {
                List<string> parts = new List<string>();
                foreach (string sAttribute in criterion[1].Split(' '))
                {
                    string s = node.GetAttribute(sAttribute);
                    if (s.Length == 0 && fallback != null)
                    {
                        s = fallback.GetAttribute(sAttribute);
                    }
                    if (s.Length > 0)
                    {
                        parts.Add(s);
                    }
                }
                if (!string.Join(" ", parts).StartsWith(Value(input, criterion[0]), StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }
            return true;
        }

        // A TEL lookup finds phone, mobile and fax numbers in any written form; e-mails and URLs
        // are compared with case ignored.
        private static bool HasService(XmlElement node, bool bPlus, string sCode, string sValue, string sCountry)
        {
            if (sValue.Length == 0)
            {
                return true;
            }
            foreach (XmlElement service in node.SelectNodes(bPlus ? ". | EntryAdds/EntryAdd" : "Services/Service"))
            {
                string sType = service.GetAttribute(bPlus ? "ServiceInfo" : "TypeGrpCode");
                string s = service.GetAttribute(bPlus ? "ServiceValue" : "Value");
                if (sCode == "TEL"
                    ? (sType == "" || sType == "TEL" || sType == "NATEL" || sType == "FAX") && Number(s, sCountry) == Number(sValue, sCountry)
                    : sType == sCode && string.Equals(s, sValue, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        // "044 123 45 67", "0041441234567" and "+41441234567" all give "+41441234567".
        private static string Number(string sNumber, string sCountry)
        {
            string s = sNumber.Replace(" ", "");
            if (s.StartsWith("00"))
            {
                return "+" + s.Substring(2);
            }
            return s.StartsWith("0") ? "+" + sCountry + s.Substring(1) : s;
        }

        private static string Reply(string sRoot, errCode eCode, List<XmlElement> entries, string sSessionId)
        {
            XmlDocument reply = new XmlDocument();
            XmlElement root = (XmlElement)reply.AppendChild(reply.CreateElement(sRoot));
            if (sSessionId != null)
            {
                ((XmlElement)root.AppendChild(reply.CreateElement("SessionInfo"))).SetAttribute("SessionId", sSessionId);
            }
            XmlElement errorInfo = (XmlElement)root.AppendChild(reply.CreateElement("ErrorInfo"));
            errorInfo.SetAttribute("ErrorCode", ((int)eCode).ToString());
            errorInfo.SetAttribute("ErrorDescr", Description(eCode));
            if (entries != null && entries.Count > 0)
            {
                XmlNode nodeEntries = root.AppendChild(reply.CreateElement("Entries"));
                foreach (XmlElement entry in entries)
                {
                    nodeEntries.AppendChild(reply.ImportNode(entry, true));
                }
            }
            return reply.OuterXml;
        }

        private static string Description(errCode eCode)
        {
            switch (eCode)
            {
            case errCode.eNoErrors:
                return "OK";
            case errCode.eSearchNoResults:
                return "No results";
            case errCode.eSearchNotEnoughSearchCriterias:
                return "Not enough search criteria";
            case errCode.eAdminLoginFailed:
                return "Login failed";
            default:
                return "Invalid session";
            }
        }
    }
}
