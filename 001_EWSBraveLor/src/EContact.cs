/*
 * Wraps one address record of a directory XML reply behind the IECOMContact interface, reading its
 * values from two XmlNodes. The add node supplies attributes and the Services children, and the
 * base node gives fallback values for names. EContacts passes the entry's first EntryAdd as the
 * base node and the selected EntryAdd as the add node. A type code fixed at construction, business
 * or private, gates every part-specific read: business getters yield empty strings on a private
 * contact, and private getters do the same on a business one. Getters that pass the contact's own
 * type code always pass the gate. TEL, FAX and NATEL values are returned after stripping spaces
 * and rewriting a leading single zero.
 */
using System;
using System.Xml;
using EICOMContactLib;

namespace EWSBraveLor
{
  //BravelorDirectoryWebserverPlus 
  public class EContact : IECOMContact
  {
    /// <summary>
    /// Fallback node, read only when a getter asks for defaults. In the list path it is the entry's
    /// first EntryAdd, so for the first contact of an entry it is the same node as the add node.
    /// </summary>
    private XmlNode _xmlNodeEntryBase;
    /// <summary>
    /// Node whose attributes and Services children supply the values. The one-argument constructor
    /// leaves it null, so every add-node read returns an empty string and Serialize returns an
    /// empty string.
    /// </summary>
    private XmlNode _xmlNodeEntryAdd;
    /// <summary>
    /// Entry id without any suffix; empty after the one-argument constructor.
    /// </summary>
    private string _sEntryId;
    /// <summary>
    /// Address part of this contact. GetAttribute and GetService compare the requested part against
    /// it and return empty on a mismatch.
    /// </summary>
    private addressPart _TypeCode;

    /// <summary>
    /// Builds a private contact with only a base node, so only reads with bUseDefault find a value
    /// and every service read returns empty.
    /// </summary>
    public EContact(XmlNode nodeEntry)
    {

      _xmlNodeEntryBase = nodeEntry;
      _xmlNodeEntryAdd = null;
      _sEntryId = string.Empty;
      _TypeCode = addressPart.apPrivate;
    }
    public EContact(XmlNode nodeEntryBase, XmlNode nodeEntryAdd, string sEntryIdBase, bool bTypeCodeBusiness)
    {
      _xmlNodeEntryBase = nodeEntryBase;
      _xmlNodeEntryAdd = nodeEntryAdd;
      _sEntryId = sEntryIdBase; //sEntryId+SortNo
      // EContacts passes true only for TypeCode BUS, so any other or missing code makes the
      // contact private.
      if (bTypeCodeBusiness)
      {
        _TypeCode = addressPart.apBusiness;
      }
      else //private
      {
        _TypeCode = addressPart.apPrivate;
      }
    }
    public string Serialize()
    {
      // Returns the add node's own XML; the base node is never included.
      if (_xmlNodeEntryAdd == null)
      {
        return "";
      }
      return _xmlNodeEntryAdd.OuterXml;
    }

    private string GetBaseAttribute(addressPart apPart, string sAttribute)
    {
      return GetAttribute(_xmlNodeEntryBase, apPart, sAttribute);
    }
    /// <summary>
    /// Reads the add node first. With bUseDefault, an empty result, from a missing or an empty
    /// attribute alike, falls back to the base node. Example: the add node lacks FirstName and the
    /// base node has it, so the base value is returned.
    /// </summary>
    private string GetAttribute(addressPart apPart, string sAttribute, bool bUseDefault = false)
    {
      var sResult = GetAttribute(_xmlNodeEntryAdd, apPart, sAttribute);
      if (bUseDefault)
      {
        if (sResult.Length == 0)
        {
          sResult = GetAttribute(_xmlNodeEntryBase, apPart, sAttribute);
        }
      }
      return sResult;
    }
    private string GetAttribute(XmlNode node, addressPart apPart, string sAttribute)
    {
      // Gate: a requested part that differs from the contact's type code yields an empty string
      // before any node is read, even if the attribute exists.
      if (_TypeCode != apPart)
      {
        return "";
      }
      if (node != null)
      {
        if (node.Attributes[sAttribute] != null)
        {
          string sValue = node.Attributes[sAttribute].Value;
          // A missing attribute and a null value both map to an empty string, so callers can test
          // Length without null checks.
          if (sValue == null)
          {
            return "";
          }
          return sValue;
        }
      }
      return "";
    }
    private void SetAttribute(string sAttribute, string sValue)
    {
      throw new Exception("not implemented");
    }

    /// <summary>
    /// Applies the same empty-string convention as GetAttribute, for one child of the Services
    /// element.
    /// </summary>
    private string GetServiceAttribute(XmlNode nodeService, string sAtt)
    {
      XmlAttribute atr = nodeService.Attributes[sAtt];
      if (atr != null)
      {
        string s = atr.Value;
        if (s != null)
        {
          return s;
        }
      }
      return "";
    }
    /// <summary>
    /// Removes only spaces; dashes, slashes and other separators stay. It then rewrites a leading
    /// single zero as +41 when more than two characters remain. Example: "079 123 45 67" becomes
    /// "0791234567" and then "+41791234567". "0041 79" stays "004179" because its second character
    /// is also zero, and "01" is too short to change.
    /// </summary>
    private string GetNumberFormatted(string sNumber)
    {
      string sResult = "";
      for (int i = 0; i < sNumber.Length; i++)
      {
        if (sNumber[i] != ' ')
        {
          sResult += sNumber[i];
        }
      }
      if (sResult.Length > 2)
      {
        if (sResult[0] == '0' && sResult[1] != '0')
        {
          sResult = "+41" + sResult.Substring(1);
        }
      }
      return sResult;
    }
    /// <summary>
    /// Returns the Value of the iIndex-th child of the add node's Services element whose
    /// TypeGrpCode equals sServiceType, counting matches from zero. Example: children TEL, EMAIL,
    /// TEL queried for TEL index 1 skip the EMAIL child and return the third child's Value.
    /// </summary>
    private string GetService(addressPart apPart, string sServiceType, int iIndex)
    {
      if (_TypeCode != apPart)
      {
        return "";
      }
      if (_xmlNodeEntryAdd == null)
      {
        return "";
      }
      XmlNode nodeServices = _xmlNodeEntryAdd.SelectSingleNode("Services");
      if (nodeServices == null)
      {
        return "";
      }
      // Counts the matches already passed; children of other groups leave it unchanged.
      int iAnz = 0;

      foreach (XmlNode nodeService in nodeServices.ChildNodes)
      {
        if (GetServiceAttribute(nodeService, "TypeGrpCode") == sServiceType)
        {
          if (iAnz == iIndex)
          {
            string s = GetServiceAttribute(nodeService, "Value");
            // Only these three groups are reformatted; EMAIL, URL, TELPA and UNDEF values come
            // back verbatim.
            if (sServiceType == "TEL" || sServiceType == "FAX" || sServiceType == "NATEL")
            {
              return GetNumberFormatted(s);
            }
            else
            {
              return s;
            }
          }
          else
          {
            iAnz++;
          }
        }
      }
      // Reached when there are no matches or fewer than iIndex + 1 of them.
      return "";
    }
    /// <summary>
    /// Reads the add node only, without fallback. Zip wins when it is non-empty; otherwise the
    /// ZipCity attribute is returned as the postal code.
    /// </summary>
    private string GetZip(addressPart apPart)
    {
      string sZip = GetAttribute(apPart, "Zip", false);
      if (sZip.Length > 0)
      {
        return sZip;
      }
      else
      {
        return GetAttribute(apPart, "ZipCity", false);
      }
    }
    /// <summary>
    /// Joins StreetName with each non-empty part in a fixed order: StreetNameSuf, HouseNo,
    /// HouseDescr, Apartment, Floor, PoBox, each preceded by one space.
    /// </summary>
    private string GetAddressStreet(addressPart apPart)
    {
      string sStreet = GetAttribute(apPart, "StreetName", false);
      string sStreetSuf = GetAttribute(apPart, "StreetNameSuf", false);
      if (sStreetSuf.Length != 0)
      {
        sStreet += " " + sStreetSuf;
      }
      sStreetSuf = GetAttribute(apPart, "HouseNo", false);
      if (sStreetSuf.Length != 0)
      {
        sStreet += " " + sStreetSuf;
      }
      sStreetSuf = GetAttribute(apPart, "HouseDescr", false);
      if (sStreetSuf.Length != 0)
      {
        sStreet += " " + sStreetSuf;
      }
      sStreetSuf = GetAttribute(apPart, "Apartment", false);
      if (sStreetSuf.Length != 0)
      {
        sStreet += " " + sStreetSuf;
      }
      sStreetSuf = GetAttribute(apPart, "Floor", false);
      if (sStreetSuf.Length != 0)
      {
        sStreet += " " + sStreetSuf;
      }
      sStreetSuf = GetAttribute(apPart, "PoBox", false);
      if (sStreetSuf.Length != 0)
      {
        sStreet += " " + sStreetSuf;
      }
      // A missing StreetName leaves a leading space from the first appended part, and trimming
      // removes it. Example: only HouseNo 12 gives "12".
      return sStreet.TrimStart(' ');
    }
    private string GetAddressCity(addressPart apPart)
    {
      return GetAttribute(apPart, "LocaPostName", false);
    }

    public string AssistantTelephoneNumber
    {
      get
      {
        return "";
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string Body
    {
      get
      {
        return "";
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    /// <summary>
    /// Business getters name the business part explicitly, so on a private contact they return
    /// empty strings even when the node carries the attribute.
    /// </summary>
    public string BusinessAddressCity
    {
      get
      {
        return GetAddressCity(addressPart.apBusiness);
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string BusinessAddressCountry
    {
      get
      {
        return GetAttribute(addressPart.apBusiness, "CountryCode", false);
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string BusinessAddressPostalCode
    {
      get
      {
        return GetZip(addressPart.apBusiness);
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string BusinessAddressState
    {
      get
      {
        return GetAttribute(addressPart.apBusiness, "StateCode", false);
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string BusinessAddressStreet
    {
      get
      {
        return GetAddressStreet(addressPart.apBusiness);
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    /// <summary>
    /// TEL services fill fixed slots by their position among TEL entries: 0 for the home or
    /// business phone, 1 for the second phone, 2 other, 3 primary, 4 company main, 5 callback, 6
    /// car, 7 ISDN.
    /// </summary>
    public string CallbackTelephoneNumber
    {
      get
      {
        return GetService(_TypeCode, "TEL", 5);
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string CarTelephoneNumber
    {
      get
      {
        return GetService(_TypeCode, "TEL", 6);
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    /// <summary>
    /// Reads the Profession attribute from the add node only; EContactNdis maps the same attribute
    /// to JobTitle instead.
    /// </summary>
    public string Company
    {
      get
      {
        return GetAttribute(_TypeCode, "Profession", false);
      }
      set
      {
        SetAttribute("Profession", value);
      }
    }
    public string CompanyMainTelephoneNumber
    {
      get
      {
        return GetService(_TypeCode, "TEL", 4);
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string CtiServerUserName
    {
      get
      {
        return "";
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    /// <summary>
    /// Returns the entry id alone, without the sort-number suffix that EntryID adds.
    /// </summary>
    public string CustomerID
    {
      get
      {
        return _sEntryId;
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string Department
    {
      get
      {
        return "";
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string DirectWebLink
    {
      get
      {
        return "";
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string DisplayName
    {
      get
      {
        return "";
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string EMail
    {
      get
      {
        return GetService(_TypeCode, "EMAIL", 0);
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string EMail2
    {
      get
      {
        return GetService(_TypeCode, "EMAIL", 1);
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string EMail3
    {
      get
      {
        return GetService(_TypeCode, "EMAIL", 2);
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string EntryID
    {
      get
      {
        // Joins the entry id and the add node's SortNo with an underscore, using err when SortNo
        // is missing. Example: entry id E1 with SortNo 3 gives E1_3.
        XmlAttribute xmlSortNo = _xmlNodeEntryAdd.Attributes["SortNo"];
        return _sEntryId + "_" + (xmlSortNo != null ? xmlSortNo.Value : "err");
      }
      set
      {
        SetAttribute("EntryId", value);
      }
    }
    /// <summary>
    /// These are fixed values, identical for every contact and matching those EContactNdis returns.
    /// </summary>
    public string EntryIDDB
    {
      get
      {
        return "DB16";
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string EntryIDStore
    {
      get
      {
        return "00000007";
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string DatabaseName
    {
      get
      {
        return "BraveLor Directories Web-Service";
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    /// <summary>
    /// Business fax and home fax both take the first FAX service. The part gate lets only the one
    /// matching the contact's type code return a number.
    /// </summary>
    public string FaxBusiness
    {
      get
      {
        return GetService(addressPart.apBusiness, "FAX", 0);
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string FaxHome
    {
      get
      {
        return GetService(addressPart.apPrivate, "FAX", 0);
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string FirstName
    {
      get
      {
        // Reads with fallback to the base node, and the suffix is appended after a space only when
        // a first name exists, so a suffix alone is dropped. Example: FirstName A and FirstNameSuf
        // B give "A B".
        string s = GetAttribute(_TypeCode, "FirstName", true);
        string r = "";
        if (s.Length > 0)
        {
          r = GetAttribute(_TypeCode, "FirstNameSuf", true);
          if (r.Length != 0)
          {
            r = " " + r;
          }
        }
        return s + r;
      }
      set
      {
        SetAttribute("FirstName", value);
      }
    }
    public string ISDNTelephoneNumber
    {
      get
      {
        return GetService(_TypeCode, "TEL", 7);
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string JobTitle
    {
      get
      {
        return "";
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string LastName
    {
      get
      {
        // Follows the same rule as FirstName, using LastName and LastNameSuf.
        string s = GetAttribute(_TypeCode, "LastName", true);
        string r = "";
        if (s.Length > 0)
        {
          r = GetAttribute(_TypeCode, "LastNameSuf", true);
          if (r.Length != 0)
          {
            r = " " + r;
          }
        }
        return s + r;
      }
      set
      {
        SetAttribute("LastName", value);
      }
    }
    public string OfficeRoomNumber
    {
      get
      {
        return "";
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    /// <summary>
    /// Other-address getters pass the contact's own type code, so they mirror the business or
    /// private address, whichever this contact is; the postal code alone stays empty.
    /// </summary>
    public string OtherAddressCity
    {
      get
      {
        return GetAddressCity(_TypeCode);
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string OtherAddressCountry
    {
      get
      {
        return GetAttribute(_TypeCode, "CountryCode", false);
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string OtherAddressPostalCode
    {
      get
      {
        return "";
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string OtherAddressState
    {
      get
      {
        return GetAttribute(_TypeCode, "StateCode", false);
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string OtherAddressStreet
    {
      get
      {
        return GetAddressStreet(_TypeCode);
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string OtherTelephoneNumber
    {
      get
      {
        return GetService(_TypeCode, "TEL", 2);
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string PagerTelephoneNumber
    {
      get
      {
        // Pager reads its own TELPA group, so the value is not reformatted.
        return GetService(_TypeCode, "TELPA", 0);
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    /// <summary>
    /// PhoneBusiness and PhoneHome both read TEL slot 0 but name their part, so on any contact at
    /// most one of them is non-empty; the same holds for the second phones.
    /// </summary>
    public string PhoneBusiness
    {
      get
      {
        return GetService(addressPart.apBusiness, "TEL", 0);
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string PhoneBusiness2
    {
      get
      {
        return GetService(addressPart.apBusiness, "TEL", 1);
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string PhoneHome
    {
      get
      {
        return GetService(addressPart.apPrivate, "TEL", 0);
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string PhoneHome2
    {
      get
      {
        return GetService(addressPart.apPrivate, "TEL", 1);
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string PhoneMobile
    {
      get
      {
        // Mobile numbers come from the NATEL group and are reformatted like TEL.
        return GetService(_TypeCode, "NATEL", 0);
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string PrimaryTelephoneNumber
    {
      get
      {
        return GetService(_TypeCode, "TEL", 3);
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string PrivateAddressCity
    {
      get
      {
        return GetAddressCity(addressPart.apPrivate);
      }
      set
      {
        SetAttribute("LocaPostName", value);
      }
    }
    public string PrivateAddressCountry
    {
      get
      {
        return GetAttribute(addressPart.apPrivate, "CountryCode", false);
      }
      set
      {
        SetAttribute("CountryCode", value);
      }
    }
    public string PrivateAddressPostalCode
    {
      get
      {
        return GetZip(addressPart.apPrivate);
      }
      set
      {
        SetAttribute("Zip", value);
      }
    }
    public string PrivateAddressState
    {
      get
      {
        return GetAttribute(addressPart.apPrivate, "StateCode", false);
      }
      set
      {
        SetAttribute("StateCode", value);
      }
    }
    public string PrivateAddressStreet
    {
      get
      {
        return GetAddressStreet(addressPart.apPrivate);
      }
      set
      {
        SetAttribute("StreetName", value);
      }
    }
    public string RadioTelephoneNumber
    {
      get
      {
        // Radio and TTY numbers are the first and second services of the UNDEF group, returned
        // verbatim.
        return GetService(_TypeCode, "UNDEF", 0);
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string SIPAddress
    {
      get
      {
        return "";
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string TTYTTDTelephoneNumber
    {
      get
      {
        return GetService(_TypeCode, "UNDEF", 1);
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string WebPageURL
    {
      get
      {
        // Returns the first URL service verbatim.
        return GetService(_TypeCode, "URL", 0);
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public object GetBinaryFieldValue(string bstrKey)
    {
      throw new Exception("not implemented");
    }
    public string GetFieldValue(string bstrKey)
    {
      throw new Exception("not implemented");
    }
    public void SetBinaryFieldValue(string bstrKey, object varValue)
    {
      throw new Exception("not implemented");
    }
    public void SetFieldValue(string bstrKey, string bstrValue)
    {
      throw new Exception("not implemented");
    }
  }
}
