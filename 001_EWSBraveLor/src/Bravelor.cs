/*
 * Wraps several web service client base classes behind EBraveLor, a COM-registered class (Guid and
 * ProgId) that logs in, keeps a session alive and runs contact and phone-number searches. Init
 * builds an EWSSessionHandler, which logs in with serialized LoginParam XML, stores the reply in
 * EWSSessionData and starts a periodic keep-alive timer. The two search wrappers are created only
 * when that yields a session id. Each search fills an XML request template with the service and
 * session ids plus the given criteria, sends it through a base-class method, and passes the reply
 * to EContacts.ENewContacts together with the wrapper's own ErrorHandler. EBraveLor copies the
 * wrappers' CLastError objects into its own handler. An invalid-session code surfaces as
 * EReconnectSessionExeption, which the search entry points catch so they can log out and log in
 * again.
 */
using System;
using System.Xml;
using System.Threading;
using EICOMContactLib;

namespace EWSBraveLor
{
    /// <summary>
    /// Holds the last error as a numeric code, a raw message and a German display text. Setting
    /// eLastErrorCode always overwrites sErrorTranslated through getErrorTranslated. Code that
    /// wants its own translated text must therefore assign it after the code, as
    /// SetLastError(Exception) and Clear do.
    /// </summary>
    public class CLastError
    {
        private errCode _eLastErrorCode;
        private string  _sLastError;
        private string  _sErrorTranslated;
        public errCode eLastErrorCode
        {
            get
            {
                return _eLastErrorCode;
            }
            set
            {
                _eLastErrorCode = value;
                // The translation is recomputed on every code assignment, so any text put into
                // sErrorTranslated before this point is lost.
                _sErrorTranslated = getErrorTranslated(_eLastErrorCode);
            }
        }
    
        public string sLastError
        {
            get
            {
                return _sLastError;
            }
            set
            {
                _sLastError = value;
            }
        }
            
        public string sErrorTranslated
        {
            get
            {
                return _sErrorTranslated;
            }
            set
            {
                _sErrorTranslated = value;
            }
        }
    
        /// <summary>
        /// Maps a code to a fixed German message. Any value without a case falls to the default
        /// text, including eException, eUnknown and eOperational, which the handlers here also set,
        /// and any integer cast in from a service reply.
        /// </summary>
        private string getErrorTranslated(errCode eCode)
        {
            switch (eCode)
            {
            case errCode.eNoErrors:
                return "Ausführung war erfolgreich";
            case errCode.eSystemError:
                return "Es ist ein Systemfehler bei den Webservices aufgetreten";
            case errCode.eInvalidParameter:
                return "Die an den Webservice übergebenen Parametersind ungültig";
            case errCode.eInvalidData:
                return "Die an den Webservice übergebenen Daten sind ungültig";
            case errCode.eDBConnectError:
                return "Datenbank nicht verfügbar";
            case errCode.eSearchNoResults:
                return "Keine Resultate zur Suchanfrage gefunden";                
            case errCode.eSearchTooManyResults:
                return "Zu viele Suchresultate gefunden";                
            case errCode.eSearchNotEnoughSearchCriterias:
                return "Nicht genügend Suchargumente";                
            case errCode.eSearchCriteriasError:
                return "Fehlerhafte Suchargumente";                
            case errCode.eSearchTooManyAddressIds:
                return "Zu viele AddressID’s übermittelt";                
            case errCode.eSearchEngineError:
                return "Fehler bei der Suche";                
            case errCode.eSearchUserHasNoContract:
                return "Kein oder ungültiger Access Vertrag";                
            case errCode.eSearchTooManyPhoneNumbers:
                return "Zu viele Telfonnummern übermittelt";                
            case errCode.eSearchAddAddressError:
                return "Hinzufügen einer Adresse zum Addressbook ist fehgeschlagen";                
            case errCode.eSearchTooManyRequests:
                return "Limit der Suchabfragen für Addressbook-Vertrag erreicht.";                
            case errCode.eSearchTooManyServices:
                return "Zu viele Services (Tel, Fax, Email,…) übermittelt";
            case errCode.eSearchResultPageTooLarge:
                return "Die Resultat-Seite die durch StartAtIndex und FinishAtIndex definiert wurde ist zu gross";
            case errCode.eSearchCriteriasOrCombinationError:
                return "Suchkriterien oder die Kombination vonSuchkriterien wird vom System nicht unterstützt";
            case errCode.eSearchRequestLimitReached:
                return "Request Limit erreicht (Suche erst wieder möglich wenn mit der Methode SetRequestLimits die Limite wieder gesetzt werden)";
            case errCode.eAdminLoginFailed:
                return "Login ist fehlgeschlagen";
            case errCode.eAdminRequestNotAllowed:
                return "Anfrage nicht erlaubt";
            case errCode.eAdminNotEnoughAccessRights:
                return "Nicht genügend Benutzerrechte";                
            case errCode.eAdminUserExists:
                return "Benutzer existiert bereits";
            case errCode.eAdminInvalidDatas:
                return "Ungültige Benutzerdaten";
            case errCode.eAdminInsertionError:
                return "Benutzer konnte nicht erstellt werden";
            case errCode.eAdminDeletionError:
                return "Benutzer konnte nicht gelöscht werden";
            case errCode.eAdminUpdateError:
                return "Benutzer konnte nicht aktualisiert werden";
            case errCode.eAdminInvalidSession:
                return "Ungültige SessionId";
            case errCode.eAdminInvalidService:
                return "Kein gültiger Service";
            case errCode.eAdminLoginLocked:
                return "Login zurzeit nicht möglich";
            case errCode.eAdminInvalidPasswordPattern:
                return "Ungültiges Passwort (z.B. Passwort zu wenig Zeichen)";
            case errCode.eAdminUserNotFound:
                return "Benutzer nicht vorhanden";
            case errCode.eAdminNoResults:
                return "Keine Resultate zur Suchanfrage gefunden \t";                
            case errCode.eNdisSystemError:
                return "NDIS -DB-Fehler (+ NDIS ErrorCode)";                
            case errCode.eNdisNoPageDown:
                return "Rückwärtsblättern nicht möglich";
            case errCode.eNdisNoPageUp:
                return "Vorwärtsblättern nicht möglich";
            case errCode.eNdisSearchCriteriasErrorNdis:
                return "Fehlerhafte Suchargumente";                
            case errCode.eNdisTimeOut:
                return "NDIS -DB-Timeout";
            case errCode.eNdisTimeOutInOneMinute:
                return "Verbindungsabbruch in einer Minute";
            case errCode.eNdisTooManyEntries:
                return "Zuviele Einträge gefunden";                
            case errCode.eNdisTooManyLocations:
                return "Zuviele Orte gefunden";                
            case errCode.eNdisUnknownEntry:
                return "Keine Einträge gefunden";                
            case errCode.eNdisUnknownLocation:
                return "Ort nicht gefunden";                
            case errCode.eNdisInvalidMethodPhonetic:
                return "Suchargument Phonetic in diesenm Kontext ungültig";                                
            case errCode.eNdisInvalidMethodService:
                return "Suchargument Service in diesenm Kontext ungültig";                
            default:
                return "Unbekannter Fehler";
            }
        }
    }

    /// <summary>
    /// Owns one CLastError and updates it from a code, an exception, session error info or an XML
    /// error node. The static HandleError overloads only log through NLog and never touch instance
    /// state. Each wrapper and the session handler create their own instance, so errors are tracked
    /// per object until EBraveLor copies one across.
    /// </summary>
    public class ErrorHandler
    {
        /// <summary>
        /// Static, so one logger is shared by every ErrorHandler instance.
        /// </summary>
        private static NLog.Logger m_Log = NLog.LogManager.GetCurrentClassLogger();
        private CLastError cLastError;

        public ErrorHandler()
        {
            cLastError = new CLastError();
        }

        public string GetLastErrorString()
        {
            return cLastError.sLastError;
        }

        /// <summary>
        /// Returns the held object itself. A caller that hands it to another handler's
        /// SetLastError(CLastError) makes both handlers work on the same instance from then on.
        /// </summary>
        public CLastError GetLastErrorComplete()
        {
            return cLastError;
        }

        /// <summary>
        /// Code first, then message; the code setter fills sErrorTranslated, so the translation
        /// always matches eCode here.
        /// </summary>
        public void SetLastError(errCode eCode, string sError)
        {
            cLastError.eLastErrorCode = eCode;
            cLastError.sLastError = sError;
        }

        /// <summary>
        /// The translated text is assigned after the code because eException has no case and the
        /// setter would otherwise leave the default text. Both strings carry ex.ToString(), that
        /// is, the exception type, message and stack trace.
        /// </summary>
        public void SetLastError(System.Exception ex)
        {
            cLastError.eLastErrorCode = errCode.eException;
            cLastError.sLastError = ex.ToString();
            cLastError.sErrorTranslated = ex.ToString();
        }
        
        /// <summary>
        /// The service's integer ErrorCode is cast straight to errCode, so a number with no case in
        /// getErrorTranslated gets the default text.
        /// </summary>
        public void SetLastError(SessionInfoDataErrorInfo sidError)
        {
            cLastError.eLastErrorCode = (errCode)sidError.ErrorCode;
            cLastError.sLastError = sidError.ErrorDescr;
        }

        /// <summary>
        /// Replaces the held object by reference. Later Clear or SetLastError calls on this handler
        /// therefore change the object the source handler also holds.
        /// </summary>
        public void SetLastError(CLastError lastError)
        {
            cLastError = lastError;
        }

        /// <summary>
        /// The code is set first, so the setter's success text is then overwritten: after Clear,
        /// sErrorTranslated is empty rather than the text for eNoErrors.
        /// </summary>
        public void Clear()
        {
            cLastError.eLastErrorCode = errCode.eNoErrors;
            cLastError.sLastError = string.Empty;
            cLastError.sErrorTranslated = string.Empty;
        }

        /// <summary>
        /// Both exception overloads only log. The XmlException one is chosen at compile time when
        /// the argument's static type is XmlException, as in the first catch of
        /// OnKeepSessionAliveCompleted.
        /// </summary>
        public static void HandleError(XmlException ex)
        {
            m_Log.Error(ex);
        }

        public static void HandleError(Exception ex)
        {
            m_Log.Error(ex);
        }

        public static void HandleError(string sMessage)
        {
            m_Log.Error(sMessage);
        }

        /// <summary>
        /// Reads an ErrorInfo element from a service reply and returns the resulting code. A
        /// missing node or a missing ErrorCode attribute counts as success, and a non-integer code
        /// becomes eUnknown. eSearchNoResults is turned into eNoErrors, and eAdminInvalidSession
        /// throws. Any other code is kept, with a message built from ErrorCode and ErrorDescr.
        /// Example: ErrorCode "7" and ErrorDescr "x" store code 7 and sLastError "7 : x".
        /// </summary>
        public errCode HandleError(XmlNode nodeErr)
        {
            if (nodeErr == null)
            {
                // On these success paths only the code and translated text are reset; sLastError
                // keeps whatever it held before.
                cLastError.eLastErrorCode = errCode.eNoErrors;
                cLastError.sErrorTranslated = string.Empty;
                return cLastError.eLastErrorCode;
            }
                
            XmlAttribute attrErrCode = nodeErr.Attributes["ErrorCode"];
            if (attrErrCode == null)
            {
                cLastError.eLastErrorCode = errCode.eNoErrors;
                cLastError.sErrorTranslated = string.Empty;
                return cLastError.eLastErrorCode;
            }

            int iErrCode = 0;
            // TryParse accepts only a whole 32-bit integer, so text, an empty value or an
            // overflowing number lands here. sErrorTranslated keeps the default text that the
            // setter gave eUnknown.
            if (!Int32.TryParse(attrErrCode.Value, out iErrCode))
            {
                cLastError.eLastErrorCode = errCode.eUnknown;
                cLastError.sLastError = "Unknown error code received";
                m_Log.Error(cLastError.sLastError);
                return cLastError.eLastErrorCode;
            }
            
            // Assigned before the checks below, so the translated text is already set for
            // whichever code follows.
            cLastError.eLastErrorCode = (errCode)iErrCode;
            if (cLastError.eLastErrorCode == errCode.eNoErrors)
                return cLastError.eLastErrorCode;

            if (cLastError.eLastErrorCode == errCode.eSearchNoResults)
            {
                // Reassigning eNoErrors makes sErrorTranslated the success text; sLastError is
                // left untouched.
                cLastError.eLastErrorCode = errCode.eNoErrors;
                return cLastError.eLastErrorCode;
            }

            // An invalid session is not recorded here. The exception unwinds to
            // EBraveLor.SearchContact or SearchNumber, which reconnect. Inside
            // OnKeepSessionAliveCompleted the generic catch only logs it.
            if (cLastError.eLastErrorCode == errCode.eAdminInvalidSession)
            {
                throw new EReconnectSessionExeption();
            }

            // The try covers only building the message. If that fails, the code stays as set above
            // and the exception's message is stored instead.
            try
            {
                XmlAttribute attrErrDescr = nodeErr.Attributes["ErrorDescr"];

                cLastError.sLastError = String.Format("{0} : {1}", 
                                                      attrErrCode.Value, 
                                                      attrErrDescr!=null ? attrErrDescr.Value : "");
                m_Log.Error(cLastError.sLastError);
            }
            catch (Exception e)
            {
                cLastError.sLastError = e.Message;
                m_Log.Error("Failed to parse response from host: ", e);
            }

            return cLastError.eLastErrorCode;
        }
    } //// ErrorHandler

    //////////////////////////////////////////////////////////////////////////

    public class EWSSearchAddress : EWSBraveLor.ch.caldavan.service360.searchaddress.SearchAddress
    {
        /// <summary>
        /// Collects errors for this wrapper only; EBraveLor copies them into its own handler when a
        /// search returns null.
        /// </summary>
        private ErrorHandler _errHandler;
        
        public EWSSearchAddress()
        {
            _errHandler = new ErrorHandler();
        }

        public CLastError GetLastError()
        {
            return _errHandler.GetLastErrorComplete();
        }

        /// <summary>
        /// Builds an AddressParam request from a template whose Authentication attributes start
        /// empty and whose paging is fixed to results 1 through 50. It fills in the ids, then
        /// appends one element per non-empty field in the order LastName, FirstName, StreetHouseNo,
        /// Zip, Location. ShowCoordinates 0 and TypeCode ALL follow. Null or empty fields are left
        /// out rather than sent blank. The serialized XML goes to CallSearchAddress, and the reply
        /// goes to ENewContacts with the flag false.
        /// </summary>
        public EContacts SearchContacts(IEDatabaseFindOptions findOptions, string sSRV, string sSID)
        {
            XmlDocument xmlDoc = new XmlDocument();

            string sMsg = "<?xml version=\"1.0\" encoding=\"UTF-8\"?> "
                        + "<AddressParam> "
                        + " <Authentication ServiceId=\"\" SessionId=\"\"/> "
                        + " <Paging StartAtIndex=\"1\" FinishAtIndex=\"50\"/> "
                        + "</AddressParam>";

            xmlDoc.LoadXml(sMsg);

            XmlNode node = xmlDoc.SelectSingleNode("/AddressParam/Authentication");
            // Setting an attribute's Value stores plain text that is escaped when the document is
            // serialized, so the XML stays well formed whatever the ids contain.
            node.Attributes["ServiceId"].Value = sSRV;
            node.Attributes["SessionId"].Value = sSID;

            XmlNode xmlNodeAddressParam = xmlDoc.SelectSingleNode("/AddressParam");
            if ((findOptions.LastName != null) && (findOptions.LastName.Length > 0))
            {
                // Last name, first name, street and location all carry Phonetic 0. Only the two
                // name elements add PrecisionCode FIELD, and Zip is sent as element text instead
                // of a Value attribute.
                node = xmlDoc.CreateNode(XmlNodeType.Element, "LastName", "");
                node.Attributes.Append(xmlDoc.CreateAttribute("Value")).Value = findOptions.LastName;
                node.Attributes.Append(xmlDoc.CreateAttribute("Phonetic")).Value = "0";
                node.Attributes.Append(xmlDoc.CreateAttribute("PrecisionCode")).Value = "FIELD";
                xmlNodeAddressParam.AppendChild(node);
            }

            if ((findOptions.FirstName != null) && (findOptions.FirstName.Length > 0))
            {
                node = xmlDoc.CreateNode(XmlNodeType.Element, "FirstName", "");
                node.Attributes.Append(xmlDoc.CreateAttribute("Value")).Value = findOptions.FirstName;
                node.Attributes.Append(xmlDoc.CreateAttribute("Phonetic")).Value = "0";
                node.Attributes.Append(xmlDoc.CreateAttribute("PrecisionCode")).Value = "FIELD";
                xmlNodeAddressParam.AppendChild(node);
            }

            if ((findOptions.StreetAddress != null) && (findOptions.StreetAddress.Length > 0))
            {
                node = xmlDoc.CreateNode(XmlNodeType.Element, "StreetHouseNo", "");
                node.Attributes.Append(xmlDoc.CreateAttribute("Value")).Value = findOptions.StreetAddress;
                node.Attributes.Append(xmlDoc.CreateAttribute("Phonetic")).Value = "0";
                xmlNodeAddressParam.AppendChild(node);
            }

            if ((findOptions.AreaCode != null) && (findOptions.AreaCode.Length > 0))
            {
                node = xmlDoc.CreateNode(XmlNodeType.Element, "Zip", "");
                node.InnerText = findOptions.AreaCode;
                xmlNodeAddressParam.AppendChild(node);
            }

            if ((findOptions.Location != null) && (findOptions.Location.Length > 0))
            {
                node = xmlDoc.CreateNode(XmlNodeType.Element, "Location", "");
                node.Attributes.Append(xmlDoc.CreateAttribute("Value")).Value = findOptions.Location;
                node.Attributes.Append(xmlDoc.CreateAttribute("Phonetic")).Value = "0";
                xmlNodeAddressParam.AppendChild(node);
            }

            node = xmlDoc.CreateNode(XmlNodeType.Element, "ShowCoordinates", "");
            node.InnerText = "0";
            xmlNodeAddressParam.AppendChild(node);

            node = xmlDoc.CreateNode(XmlNodeType.Element, "TypeCode", "");
            node.InnerText = "ALL";
            xmlNodeAddressParam.AppendChild(node);

            // InnerXml of the document includes the XML declaration from the template.
            sMsg = xmlDoc.InnerXml;
            return EContacts.ENewContacts(CallSearchAddress(sMsg), false, _errHandler);
        }

        /// <summary>
        /// Builds a ServiceListParam request with one Service value. Only one of phone number,
        /// e-mail or URL is sent, checked in that order, and ServiceCode changes from the
        /// template's TEL to EMAIL or URL. With none of them set, it records eUnknown on this
        /// wrapper's handler and returns null without calling the service.
        /// </summary>
        public EContacts SearchNumber(IEDatabaseFindOptions findOptions, string sSRV, string sSID)
        {
            string sMsg = "<?xml version=\"1.0\" encoding=\"UTF-8\"?> "
                        + "<ServiceListParam> "
                        + " <Authentication ServiceId=\"\" SessionId=\"\"/> "
                        + " <Services>"
                        +   "<Service Value=\"\"/>"
                        + "</Services>"
                        + "<ServiceCode>TEL</ServiceCode>"
                        + "<ShowCoordinates>false</ShowCoordinates>"
                        + "</ServiceListParam>";

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(sMsg);

            XmlNode xmlNodeAuthentication = xmlDoc.SelectSingleNode("/ServiceListParam/Authentication");
            xmlNodeAuthentication.Attributes["ServiceId"].Value = sSRV;
            xmlNodeAuthentication.Attributes["SessionId"].Value = sSID;

            if ((findOptions.PhoneNo != null) && (findOptions.PhoneNo.Length > 0))
            {
                // A leading +41 or 0041 is replaced by a single 0, and any other number is sent as
                // given. Example: "+41441234567" and "0041441234567" both become "0441234567",
                // while "0441234567" stays as it is.
                string sService = "0";
                // The length tests require digits after the prefix, so a bare "+41" fails both and
                // falls to the else branch unchanged.
                if (findOptions.PhoneNo.Length > 3 && findOptions.PhoneNo.Substring(0, 3) == "+41")
                {
                    sService += findOptions.PhoneNo.Substring(3);
                }
                else if (findOptions.PhoneNo.Length > 4 && findOptions.PhoneNo.Substring(0, 4) == "0041")
                {
                    sService += findOptions.PhoneNo.Substring(4);
                }
                else
                {
                    sService = findOptions.PhoneNo;
                }
                xmlDoc.SelectSingleNode("/ServiceListParam/Services/Service").Attributes["Value"].Value = sService;
            }
            else if ((findOptions.EMail != null) && (findOptions.EMail.Length > 0))
            {
                xmlDoc.SelectSingleNode("/ServiceListParam/ServiceCode").InnerText = "EMAIL";
                xmlDoc.SelectSingleNode("/ServiceListParam/Services/Service").Attributes["Value"].Value = findOptions.EMail;
            }
            else if ((findOptions.Url != null) && (findOptions.Url.Length > 0))
            {
                xmlDoc.SelectSingleNode("/ServiceListParam/ServiceCode").InnerText = "URL";
                xmlDoc.SelectSingleNode("/ServiceListParam/Services/Service").Attributes["Value"].Value = findOptions.Url;
            }
            else
            {
                _errHandler.SetLastError(errCode.eUnknown, "Insufficient search arguments.");
                return null;
            }

            sMsg = xmlDoc.InnerXml;
            return EContacts.ENewContacts(SearchService(sMsg), false, _errHandler);
        }
    }

    //////////////////////////////////////////////////////////////////////////

    public class EWsSearchPlus : EWSBraveLor.ch.caldavan.service360.searchplus.SearchPlus
    {
        private ErrorHandler _errHandler;

        public EWsSearchPlus()
        {
            _errHandler = new ErrorHandler();
        }

        public CLastError GetLastError()
        {
            return _errHandler.GetLastErrorComplete();
        }

        /// <summary>
        /// Builds an AddressNdisParam request capped at 50 address and 50 location results, with
        /// Location fixed to * at COUNTRY level and TypeCode RES. It appends LastName, FirstName,
        /// Street and Service as element text for each non-empty field. The country picks one of
        /// three service methods. Any other CountryID returns null without a call, and this
        /// handler's last error is left unchanged.
        /// </summary>
        public EContacts SearchContacts(IEDatabaseFindOptions findOptions, CountryID country, string sSRV, string sSID)
        {
            XmlDocument xmlDoc = new XmlDocument();

            string sMsg = "<?xml version=\"1.0\" encoding=\"UTF-8\"?> "
                        + "<AddressNdisParam> "
                        +   "<Authentication ServiceId=\"\" SessionId=\"\"/> "
                        +   "<Limits MaxAddressResults=\"50\" MaxLocationResults=\"50\"/> "
                        +   "<Location Value=\"*\" RegionCode=\"COUNTRY\"/>"
                        + "<TypeCode>RES</TypeCode>"
                        + "</AddressNdisParam>";

            xmlDoc.LoadXml(sMsg);

            XmlNode xmlNode = xmlDoc.SelectSingleNode("/AddressNdisParam/Authentication");
            xmlNode.Attributes["ServiceId"].Value = sSRV;
            xmlNode.Attributes["SessionId"].Value = sSID;

            XmlNode xmlNodeAddressParam = xmlDoc.SelectSingleNode("/AddressNdisParam");

            if ((findOptions.LastName != null) && (findOptions.LastName.Length > 0))
            {
                xmlNode = xmlDoc.CreateNode(XmlNodeType.Element, "LastName", "");
                xmlNode.InnerText = findOptions.LastName;
                xmlNodeAddressParam.AppendChild(xmlNode);
            }
            if ((findOptions.FirstName != null) && (findOptions.FirstName.Length > 0))
            {
                xmlNode = xmlDoc.CreateNode(XmlNodeType.Element, "FirstName", "");
                xmlNode.InnerText = findOptions.FirstName;
                xmlNodeAddressParam.AppendChild(xmlNode);
            }
            if ((findOptions.StreetAddress != null) && (findOptions.StreetAddress.Length > 0))
            {
                xmlNode = xmlDoc.CreateNode(XmlNodeType.Element, "Street", "");
                xmlNode.InnerText = findOptions.StreetAddress;
                xmlNodeAddressParam.AppendChild(xmlNode);
            }
            // The phone number goes in exactly as held in findOptions; EBraveLor.SearchNumber
            // trims it before calling here.
            if ((findOptions.PhoneNo != null) && (findOptions.PhoneNo.Length > 0))
            {
                xmlNode = xmlDoc.CreateNode(XmlNodeType.Element, "Service", "");
                xmlNode.InnerText = findOptions.PhoneNo;
                xmlNodeAddressParam.AppendChild(xmlNode);
            }
        
            sMsg = xmlDoc.InnerXml;
            string sResult;
            // The CountryID arrives from EBraveLor as an integer country code cast through byte.
            switch (country)
            {
            case CountryID.austria:
                sResult = SearchAustria(sMsg);
                break;
            case CountryID.france:
                sResult = SearchFrance(sMsg);
                break;
            case CountryID.germany:
                sResult = SearchGermany(sMsg);
                break;
            default:
                return null;
            }

            // The flag is true here and false in both EWSSearchAddress searches.
            return EContacts.ENewContacts(sResult, true, _errHandler);
        }
    }

    //////////////////////////////////////////////////////////////////////////

    public class EWSSessionData
    {
        /// <summary>
        /// Static, so a single mutex serializes access to session and login data across all
        /// EWSSessionData instances, not only within one.
        /// </summary>
        static Mutex            _mxSid = new Mutex();
        /// <summary>
        /// Starts as an empty SessionInfoData and is replaced as a whole by SetSessionInfo.
        /// </summary>
        private SessionInfoData _Sid;
        private LoginParam      _LoginParam;

        public EWSSessionData()
        {
            _Sid = new SessionInfoData();
        }

        public void SetLoginParam(LoginParam lp)
        {
            _mxSid.WaitOne();
            _LoginParam = lp;
            _mxSid.ReleaseMutex();
        }

        /// <summary>
        /// Returns true with the service's error info only when both ErrorInfo and its ErrorDescr
        /// are present; otherwise sidError is null.
        /// </summary>
        public bool GetErrorInfo(out SessionInfoDataErrorInfo sidError)
        {
            bool bResult = false;
            sidError = null;

            _mxSid.WaitOne();
            if ((_Sid.ErrorInfo != null) && (_Sid.ErrorInfo.ErrorDescr != null))
            {
                sidError = _Sid.ErrorInfo;
                bResult = true;
            }
            _mxSid.ReleaseMutex();

            return bResult;
        }

        /// <summary>
        /// An empty string means no session is held, either because none was received or because
        /// SessionInfo or SessionId is null. HasSession relies on this.
        /// </summary>
        public string getSessionID()
        {
            string sSessionId = "";

            _mxSid.WaitOne();
            if ((_Sid.SessionInfo != null) && (_Sid.SessionInfo.SessionId != null))
            {
                sSessionId = _Sid.SessionInfo.SessionId;
            }
            _mxSid.ReleaseMutex();

            return sSessionId;
        }

        /// <summary>
        /// Reads _LoginParam, so SetLoginParam must have run first; the EWSSessionHandler
        /// constructor calls it before anything else.
        /// </summary>
        public string getServiceID()
        {
            string sServiceId;

            _mxSid.WaitOne();
            sServiceId = _LoginParam.ServiceId;
            _mxSid.ReleaseMutex();

            return sServiceId;
        }

        /// <summary>
        /// The mutex is released on both the failure and the success path, so a throwing Serialize
        /// does not leave it held.
        /// </summary>
        public string GetLogin()
        {
            string sLogin = "";

            _mxSid.WaitOne();
            try
            {
                sLogin = _LoginParam.Serialize();
            }
            catch (Exception e)
            {
                _mxSid.ReleaseMutex();
                throw e;
            }
            _mxSid.ReleaseMutex();

            return sLogin;
        }

        /// <summary>
        /// Deserialize writes through its out parameter straight into _Sid, so the stored session
        /// is replaced on every return, even when the result is then judged false. A reply without
        /// SessionInfo or SessionId counts as failure. The mutex is held across the whole parse, so
        /// readers never see a half-replaced session.
        /// </summary>
        public bool SetSessionInfo(string sSessionInfo)
        {
            _mxSid.WaitOne();
            bool bResult = false;
            try
            {
                bResult = SessionInfoData.Deserialize(sSessionInfo, out _Sid);
                if (bResult && ((_Sid.SessionInfo == null) || (_Sid.SessionInfo.SessionId == null)))
                {
                    bResult = false;
                }
            }
            catch (Exception e)
            {
                _mxSid.ReleaseMutex();
                throw e;
            }
            _mxSid.ReleaseMutex();

            return bResult;
        }
    }

    //////////////////////////////////////////////////////////////////////////

     [System.Runtime.InteropServices.ComVisible(false)]
     public class EReconnectSessionExeption : Exception
    {
        public EReconnectSessionExeption()
        { }
    }
    
    //////////////////////////////////////////////////////////////////////////

    [System.Runtime.InteropServices.ComVisible(false)]
    public class EWSSessionHandler : EWSBraveLor.ch.caldavan.secure360.security.Security
    {

        private static NLog.Logger m_Log = NLog.LogManager.GetCurrentClassLogger();
        private ErrorHandler _errHandler;
        private EWSSessionData _sessionData;

        /// <summary>
        /// Used as both the first delay and the repeat period of the keep-alive timer.
        /// </summary>
        private const int timeoutperiod = 900000; // 15 mins
        /// <summary>
        /// Each handler has its own timer. The timer holds the handler only weakly, so a handler
        /// that its owner dropped is finalized, which stops the timer and logs out.
        /// </summary>
        private Timer _keepAliveTimer;

        /// <summary>
        /// Stores the login parameters and logs in at once. The keep-alive timer starts only if a
        /// session id came back. After a failed login the handler holds no session and no timer,
        /// which EBraveLor.InitOk reports as not initialised.
        /// </summary>
        public EWSSessionHandler(LoginParam lp)
        {
            _errHandler = new ErrorHandler();
            _sessionData = new EWSSessionData();
            _sessionData.SetLoginParam(lp);
            // No timer yet, so KeepSessionAliveStart below creates one bound to this instance.
            _keepAliveTimer = null;

            if (SessionStart())
            {
                KeepSessionAliveStart();
            }
        }

        /// <summary>
        /// Exit in EBraveLor only drops references. Stopping the timer and logging out happen here,
        /// when the garbage collector finalises the handler.
        /// </summary>
        ~EWSSessionHandler()
        {
            KeepSessionAliveStop();
            SessionStop();
        }

        /// <summary>
        /// Rebuilds the last error from the stored session's ErrorInfo on every call. Whenever that
        /// has no ErrorInfo with a description, the result is eUnknown with a fixed message.
        /// </summary>
        public CLastError GetLastError()
        {
            SessionInfoDataErrorInfo sidError;
            if (_sessionData.GetErrorInfo(out sidError))
            {
                _errHandler.SetLastError(sidError);
            }
            else
            {
                _errHandler.SetLastError(errCode.eUnknown, "Unable to read SessionInfoDataErrorInfo");
            }

            return _errHandler.GetLastErrorComplete();
        }

        public bool HasSession()
        {
            return (_sessionData.getSessionID().Length > 0);
        }

        public string getServiceID()
        {
            return _sessionData.getServiceID();
        }

        public string getSessionID()
        {
            return _sessionData.getSessionID();
        }

        /// <summary>
        /// Serializes the login, calls Login and stores the reply. Any exception from serializing,
        /// the call or parsing is logged and reported as false.
        /// </summary>
        private bool SessionStart()
        {
            try
            {
                string slogin = _sessionData.GetLogin();
                string sSessionInfo = Login(slogin);
                return _sessionData.SetSessionInfo(sSessionInfo);
            }
            catch (Exception e)
            {
                m_Log.Error("SessionStart failed: ", e);
            }
            return false;
        }
        
        /// <summary>
        /// Sends Logout only when a session id is held. The stored session is not cleared here, so
        /// HasSession keeps reporting true until a later SessionStart replaces it.
        /// </summary>
        private void SessionStop()
        {
            try
            {
                AuthenticationParam logout = new AuthenticationParam();
                logout.Authentication.SessionId = _sessionData.getSessionID();

                if (logout.Authentication.SessionId.Length > 0)
                {
                    Logout(logout.Serialize());
                }
            }
            catch (Exception e)
            {
                m_Log.Error("SessionStop failed: ", e);
            }
        }

        /// <summary>
        /// The null check keeps a second call from creating another timer or adding a second
        /// subscription to KeepSessionAliveCompleted.
        /// </summary>
        private void KeepSessionAliveStart()
        {
            if (_keepAliveTimer == null)
            {
                _keepAliveTimer = new Timer(OnKeepSessionAliveTick, new WeakReference(this), timeoutperiod, timeoutperiod);
                KeepSessionAliveCompleted += new EWSBraveLor.ch.caldavan.secure360.security.KeepSessionAliveCompletedEventHandler(OnKeepSessionAliveCompleted);
            }
        }

        /// <summary>
        /// Removing a freshly created delegate works because delegates are matched by target and
        /// method, and OnKeepSessionAliveCompleted is static. The removal runs even when no timer
        /// existed.
        /// </summary>
        private void KeepSessionAliveStop()
        {
            if (_keepAliveTimer != null)
            {
                _keepAliveTimer.Dispose();
                _keepAliveTimer = null;
            }
            KeepSessionAliveCompleted -= new EWSBraveLor.ch.caldavan.secure360.security.KeepSessionAliveCompletedEventHandler(OnKeepSessionAliveCompleted);
        }

        /// <summary>
        /// Runs on a thread-pool thread. Once the handler has been collected, the weak reference's
        /// target is null and the tick does nothing.
        /// </summary>
        private static void OnKeepSessionAliveTick(object stateInfo)
        {
            EWSSessionHandler handler = (EWSSessionHandler)((WeakReference)stateInfo).Target;
            if (handler != null)
            {
                handler.OnKeepSessionAlive(null);
            }
        }

        /// <summary>
        /// Skips the call when no session id is held. Otherwise it starts an asynchronous
        /// KeepSessionAlive request, whose reply arrives through OnKeepSessionAliveCompleted.
        /// </summary>
        private void OnKeepSessionAlive(object stateInfo)
        {
            AuthenticationParam keepAlive = new AuthenticationParam();
            keepAlive.Authentication.ServiceId = _sessionData.getServiceID();
            keepAlive.Authentication.SessionId = _sessionData.getSessionID();

            if (keepAlive.Authentication.SessionId.Length > 0)
            {
                string sXml = keepAlive.Serialize();
                KeepSessionAliveAsync(sXml);
            }
            else
            {
                m_Log.Debug("SessionId missing.");
            }
        }

        /// <summary>
        /// The sender is cast to EWSSessionHandler, and the reply's ErrorInfo goes through that
        /// handler's ErrorHandler, which records the resulting code. A null args or null Result is
        /// logged as a host error. XML parse errors and other exceptions raised while handling the
        /// reply are logged and not rethrown.
        /// </summary>
        private static void OnKeepSessionAliveCompleted(object sender, EWSBraveLor.ch.caldavan.secure360.security.KeepSessionAliveCompletedEventArgs args)
        {
            EWSSessionHandler handler = (EWSSessionHandler)sender;
            if (handler != null)
            {
                try
                {
                    if (args != null)
                    {
                        if (args.Result != null)
                        {
                            XmlDocument xmlDoc = new XmlDocument();
                            xmlDoc.LoadXml(args.Result);
                            // A reply without an ErrorInfo element yields null, which HandleError
                            // treats as success.
                            handler._errHandler.HandleError(xmlDoc.SelectSingleNode("ErrorInfoData/ErrorInfo"));
                        }
                        else
                        {
                            ErrorHandler.HandleError("OnKeepSessionAliveCompleted failed: incomplete response from host.");
                        }
                    }
                    else
                    {
                        ErrorHandler.HandleError("OnKeepSessionAliveCompleted failed: empty response from host.");
                    }
                }
                catch (XmlException ex)
                {
                    ErrorHandler.HandleError(ex);
                }
                catch (Exception ex)
                {
                    ErrorHandler.HandleError(ex);
                }
            }
        }

        /// <summary>
        /// Logs out the current session, if any, and logs in again with the stored LoginParam. The
        /// keep-alive timer is left as it is; each tick looks up the session id again, so it picks
        /// up the new one.
        /// </summary>
        public void ReconnectSession()
        {
            SessionStop();

            if (!SessionStart())
            {
                m_Log.Error("Unable to reinitialize session.");
            }
            else
            {
                m_Log.Info("Session successfully reinitialized.");
            }
        }
    }

    //////////////////////////////////////////////////////////////////////////

    [System.Runtime.InteropServices.Guid("E7D785E8-C24B-4E95-B731-1828A9072F5F")]
    [System.Runtime.InteropServices.ProgId("EWSBraveLor.EBraveLor")]
    public class EBraveLor : IEBraveLor
    {
        private static NLog.Logger m_Log = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Holds the error that GetLastError reports. After SetLastError(CLastError) it may share
        /// one CLastError object with a wrapper or the session handler.
        /// </summary>
        private ErrorHandler                EH;
        private EWSSearchAddress            _WsSearchAddress;
        private EWsSearchPlus               _WsSearchPlus;
        private EWSSessionHandler           _WsSessionHandler;
        private LoginParam                  _LoginParam;
    
       /// <summary>
       /// Only the error handler exists after construction. The session handler and search wrappers
       /// come from Init, and InitOk guards every search until then.
       /// </summary>
       public EBraveLor()
        {
            EH = new ErrorHandler();
        }

        /// <summary>
        /// Lowercases the service id before logging in. Any exception, such as a null service id,
        /// is returned as sResult text together with false.
        /// </summary>
        public bool Init(string sServiceId, string sUser, string sPass, out string sResult)
        {
            try
            {
                LoginParam lp = new LoginParam();
                lp.UserName = sUser;
                lp.Password = sPass;
                lp.ServiceId = sServiceId.ToLower();
                return Init(lp, out sResult);
            }
            catch (Exception e)
            {
                sResult = e.ToString();
                m_Log.Error(e);
            }
            return false;
        }
        
        /// <summary>
        /// _LoginParam and EH keep their values, so GetLastError and GetLastErrorDetailed still
        /// report the previous outcome after Exit.
        /// </summary>
        public void Exit()
        {
            try
            {
                m_Log.Debug("Exit.");
                _WsSearchAddress = null;
                _WsSearchPlus = null;
                _WsSessionHandler = null;
            }
            catch (Exception e)
            {
                
                EH.SetLastError(e);
                m_Log.Error(e);
            }
        }
    
        // Search for contacts
        public object SearchContact(IEDatabaseFindOptions findOptions)
        {
            try
            {
                IECOMContacts contacts;

                bool bSuccesss = SearchContact(findOptions, out contacts);
                if (bSuccesss)
                {
                    m_Log.Debug("SearchContact found " + (contacts==null ? "0" : contacts.Count.ToString()) + " contacts.");
                    return contacts;
                }
            }
            catch (Exception e)
            {
                EH.SetLastError(e);
                m_Log.Error(e);    
            }
            return null;
        }
        
        // Search for Telefon Numbers
        public object SearchNumber(IEDatabaseFindOptions findOptions)
        {
            try
            {
                IECOMContacts contacts;

                bool bSuccesss = SearchNumber(findOptions, out contacts);
                if (bSuccesss)
                {
                    m_Log.Debug("SearchNumber found " + (contacts == null ? "0" : contacts.Count.ToString()) + " contacts.");
                    return contacts;
                }
            }
            catch (Exception e)
            {
                EH.SetLastError(e);  
                m_Log.Error(e);              
            }

            return null;
        }

        // Retrieve last error
        public string GetLastError()
        {
            try
            {
                return EH.GetLastErrorString();
            }
            catch (Exception e)
            {
                m_Log.Error(e);
            }
            return "GetLastError failed.";
        }
    
        // Not supported
        public void SetLogLEvel(int iLevel, string sLogpath)
        {
        }
    
        // Retrieve last error
        public int GetLastErrorDetailed(out string sError, out string sErrorTranslated)
        {
            CLastError lastError = EH.GetLastErrorComplete();
            sError = lastError.sLastError;
            sErrorTranslated = lastError.sErrorTranslated;
            return (int)lastError.eLastErrorCode;
        }

        /// <summary>
        /// Requires both a session handler and a non-empty session id; a handler whose login failed
        /// does not pass.
        /// </summary>
        private bool InitOk()
        {
            if ((_WsSessionHandler != null) && _WsSessionHandler.HasSession())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Replaces any earlier session handler without logging it out; the old one logs out only
        /// when it is finalized. Because the copied error comes from the session's ErrorInfo,
        /// sResult carries either the service's description or the fixed unknown-error text,
        /// whether or not the login succeeded.
        /// </summary>
        private bool Init(LoginParam login, out string sResult)
        {
            _LoginParam = login;
            _WsSessionHandler = new EWSSessionHandler(_LoginParam);
            if (_WsSessionHandler != null)
            {
                m_Log.Debug("Security version: " + _WsSessionHandler.Version());
                // After this call, EH shares the CLastError object returned by the session
                // handler's ErrorHandler.
                EH.SetLastError(_WsSessionHandler.GetLastError());
                if (InitOk())
                {
                    // The search wrappers are created only here, after InitOk, so the searches'
                    // InitOk checks also guarantee that these fields are set.
                    _WsSearchAddress = new EWSSearchAddress();
                    _WsSearchPlus = new EWsSearchPlus();
                    m_Log.Info("Init(" + login.UserName + ") success.");
                    sResult = EH.GetLastErrorString();
                    return true;
                }
                else
                {
                    sResult = EH.GetLastErrorString();
                    return false;
                }
            }
            else
            {
                EH.SetLastError(errCode.eUnknown, 
                                        "Unable to create security instance.");
                sResult = EH.GetLastErrorString();
            }
            return false;
        }

        /// <summary>
        /// A non-empty phone number sends the whole request to SearchNumber, ignoring names and
        /// address. Otherwise CountryCode 0 or 41 goes to the address service, and any other value
        /// goes to the plus service after a byte cast into CountryID. For example, 299 becomes 43
        /// after the cast. A null result copies that wrapper's error into EH, and a non-null one
        /// clears it. Returning true only means that no exception occurred.
        /// </summary>
        private bool SearchContact(IEDatabaseFindOptions findOptions, out IECOMContacts contacts)
        {
            try
            {
                if (!InitOk())
                {
                    contacts = null;
                    EH.SetLastError(errCode.eOperational, "BraveLor WebService uninitialized.");
                    return false;
                }
            
                if ((findOptions.PhoneNo != null) && (findOptions.PhoneNo.Length > 0))
                {
                    return SearchNumber(findOptions, out contacts);
                }

                if ((findOptions.CountryCode != 0) && (findOptions.CountryCode != 41))
                {
                    // Austria, France, Germany
                    contacts = _WsSearchPlus.SearchContacts(findOptions, (CountryID)((byte)findOptions.CountryCode), _WsSessionHandler.getServiceID(), _WsSessionHandler.getSessionID());
                }
                else
                {
                    // BraveLor
                    contacts = _WsSearchAddress.SearchContacts(findOptions, _WsSessionHandler.getServiceID(), _WsSessionHandler.getSessionID());
                }

                if (contacts == null)
                {
                    // The same country test as above picks which wrapper's error to copy.
                    EH.SetLastError((findOptions.CountryCode != 0) && (findOptions.CountryCode != 41) ? _WsSearchPlus.GetLastError() : _WsSearchAddress.GetLastError());
                }
                else
                {
                    // EH may hold the same CLastError object as a wrapper or the session handler,
                    // in which case Clear resets that shared object too.
                    EH.Clear();
                }
                return true;
            }            
            catch (EReconnectSessionExeption)
            {
                // After reconnecting, the call returns false with contacts null and EH unchanged,
                // so the caller has to repeat the search.
                _WsSessionHandler.ReconnectSession();
            }            
            catch (Exception e)
            {
                EH.SetLastError(e);
                m_Log.Error(e);
            }
            contacts = null;
            return false;
        }

        /// <summary>
        /// Trims the number, reads a two-digit country prefix after + or 00, and checks it against
        /// findOptions.CountryCode when that is non-zero. Example: "+4930123" gives 49. With
        /// CountryCode 41 the call fails with eOperational. With CountryCode 0 it goes to the plus
        /// service as 49.
        /// </summary>
        private bool SearchNumber(IEDatabaseFindOptions findOptions, out IECOMContacts contacts)
        {
            try
            {
                if (!InitOk())
                {
                    contacts = null;
                    EH.SetLastError(errCode.eOperational, "BraveLor WebService uninitialized.");
                    return false;
                }
            
                // The trimmed number, or "" when none is set, is written back into the caller's
                // options object, and that is what the search methods later send.
                findOptions.PhoneNo = (findOptions.PhoneNo != null) ? findOptions.PhoneNo.Trim() : "";
                string sCountryCode;
                if ((findOptions.PhoneNo.Length > 0) && (findOptions.PhoneNo.Substring(0, 1) == "+"))
                {
                    // Exactly two characters after the + are taken, whatever the real length of
                    // the prefix.
                    sCountryCode = findOptions.PhoneNo.Substring(1, 2);
                }
                else if ((findOptions.PhoneNo.Length > 1) && (findOptions.PhoneNo.Substring(0, 2) == "00"))
                {
                    sCountryCode = findOptions.PhoneNo.Substring(2, 2);
                }
                else
                {
                    sCountryCode = "";
                }

                int iCountryCode;
                // An empty or non-numeric prefix fails TryParse, so a number without + or 00 takes
                // its country from CountryCode instead.
                if (Int32.TryParse(sCountryCode, out iCountryCode))
                {
                    // Phone number should be specified without countrycode or
                    // countrycode must match country argument
                    if (findOptions.CountryCode != 0 && findOptions.CountryCode != iCountryCode)
                    {
                        contacts = null;
                        EH.SetLastError(errCode.eOperational, "Phone number does not match the country code.");
                        return false;
                    }
                }
                else
                {
                    // Determine country by country code
                    iCountryCode = findOptions.CountryCode;
                }

                // Records which wrapper ran, so the matching wrapper's error can be copied when
                // the result is null.
                bool bNonBraveLor = false;
                // Codes 0 and 41 go to the address service's number search, which strips +41 or
                // 0041 itself. Any other code goes to the plus service's SearchContacts with the
                // byte-cast CountryID, where names and street also apply.
                if ((iCountryCode == 0) || (iCountryCode == 41))
                {
                    contacts = _WsSearchAddress.SearchNumber(findOptions, _WsSessionHandler.getServiceID(), _WsSessionHandler.getSessionID());
                    bNonBraveLor = false;
                }
                else
                {
                    contacts = _WsSearchPlus.SearchContacts(findOptions, (CountryID)((byte)iCountryCode), _WsSessionHandler.getServiceID(), _WsSessionHandler.getSessionID());
                    bNonBraveLor = true;
                }

                if (contacts == null)
                {
                    if (bNonBraveLor)
                    {
                        EH.SetLastError(_WsSearchPlus.GetLastError());
                    }
                    else
                    {
                        EH.SetLastError(_WsSearchAddress.GetLastError());
                    }
                }
                else
                {
                    EH.Clear();
                }
                return true;
            }
            catch (EReconnectSessionExeption)
            {
                // As in SearchContact, a reconnect ends with false and EH unchanged; the search is
                // not retried here.
                _WsSessionHandler.ReconnectSession();
            }
            catch (Exception e)
            {
                EH.SetLastError(e);
                m_Log.Error(e);
            }
            contacts = null;
            return false;
        }
    } //EBraveLor

    //////////////////////////////////////////////////////////////////////////

	[System.Runtime.InteropServices.Guid("C6E52EC7-837B-4538-8250-EC0E278E22F5")]
	[System.Runtime.InteropServices.ProgId("EWSBraveLor.EFindOptions")]
    public class EFindOptions : IEDatabaseFindOptions
    {
        /// <summary>
        /// Plain storage for the search criteria; nothing is validated here. The search code treats
        /// null and empty strings alike as absent, and CountryCode 0 as no country.
        /// </summary>
        private string  sFirstName;
        private string  sLastName;
        private string  sStreetAddress;
        private string  sAreaCode;
        private string  sLocation;
        private string  sPhoneNo;
        private string  sEMail;
        private string  sUrl;
        private int     iCountryCode;

        public string FirstName
        {
            get { return (sFirstName); }
            set { sFirstName = value; }
        }

        public string LastName
        {
            get { return (sLastName); }
            set { sLastName = value; }
        }

        public string StreetAddress
        {
            get { return (sStreetAddress); }
            set { sStreetAddress = value; }
        }

        public string AreaCode
        {
            get { return (sAreaCode); }
            set { sAreaCode = value; }
        }

        public string Location
        {
            get { return (sLocation); }
            set { sLocation = value; }
        }

        public string PhoneNo
        {
            get { return (sPhoneNo); }
            set { sPhoneNo = value; }
        }

        public string EMail
        {
            get { return (sEMail); }
            set { sEMail = value; }
        }

        /// <summary>
        /// Any integer is accepted here. The search code compares it with 0 and 41 and otherwise
        /// casts it through byte into CountryID.
        /// </summary>
        public int CountryCode
        {
            get { return (iCountryCode); }
            set { iCountryCode = value; }
        }

        public string Url
        {
            get { return (sUrl); }
            set { sUrl = value; }
        }
    }

    //////////////////////////////////////////////////////////////////////////
    
}
