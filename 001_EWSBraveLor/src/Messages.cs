using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace EWSBraveLor
{
    /// <summary>
    /// Base of the XML messages sent to the Security service. Serialize writes the message without
    /// an XML declaration or namespace declarations, e.g. &lt;LoginParam UserName=".." .../&gt;.
    /// </summary>
    public abstract class EWSMessage
    {
        public string Serialize()
        {
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            ns.Add("", "");
            StringBuilder sb = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                new XmlSerializer(GetType()).Serialize(writer, this, ns);
            }
            return sb.ToString();
        }
    }

    public class LoginParam : EWSMessage
    {
        [XmlAttribute]
        public string UserName { get; set; }
        [XmlAttribute]
        public string Password { get; set; }
        [XmlAttribute]
        public string ServiceId { get; set; }
    }

    /// <summary>
    /// &lt;AuthenticationParam&gt;&lt;Authentication ServiceId=".." SessionId=".."/&gt;&lt;/AuthenticationParam&gt;
    /// </summary>
    public class AuthenticationParam : EWSMessage
    {
        public AuthenticationParam()
        {
            Authentication = new AuthenticationParamAuthentication();
        }

        public AuthenticationParamAuthentication Authentication { get; set; }
    }

    public class AuthenticationParamAuthentication
    {
        [XmlAttribute]
        public string ServiceId { get; set; }
        [XmlAttribute]
        public string SessionId { get; set; }
    }

    /// <summary>
    /// Reply of Security.Login: &lt;SessionInfoData&gt;&lt;SessionInfo SessionId=".."/&gt;
    /// &lt;ErrorInfo ErrorCode=".." ErrorDescr=".."/&gt;&lt;/SessionInfoData&gt;
    /// </summary>
    public class SessionInfoData
    {
        public SessionInfoDataSessionInfo SessionInfo { get; set; }
        public SessionInfoDataErrorInfo ErrorInfo { get; set; }

        /// <summary>
        /// False when the text is no SessionInfoData; the result is then an empty SessionInfoData.
        /// </summary>
        public static bool Deserialize(string sXml, out SessionInfoData sessionInfoData)
        {
            try
            {
                sessionInfoData = (SessionInfoData)new XmlSerializer(typeof(SessionInfoData)).Deserialize(new StringReader(sXml));
                return true;
            }
            catch (Exception)
            {
                sessionInfoData = new SessionInfoData();
                return false;
            }
        }
    }

    public class SessionInfoDataSessionInfo
    {
        [XmlAttribute]
        public string SessionId { get; set; }
    }

    public class SessionInfoDataErrorInfo
    {
        [XmlAttribute]
        public int ErrorCode { get; set; }
        [XmlAttribute]
        public string ErrorDescr { get; set; }
    }
}
