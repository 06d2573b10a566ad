/*
 * Wraps one Entry element of the extended directory reply as an IECOMContact. Names, job title and
 * business address come straight from the entry's attributes. Services such as phones, e-mail, fax
 * and URL come from a per-group table built on first use. The table takes the entry's own
 * ServiceInfo and ServiceValue attributes first, then those of each EntryAdds/EntryAdd child.
 * Unlike EContact there is no business or private gate: business getters read the entry, private
 * and other-address getters return empty strings, and home and business phone getters read the
 * same slots. GetService returns stored values without reformatting.
 */
using System;
using System.Xml;
using EICOMContactLib;
using System.Collections;
using System.Collections.Generic;

namespace EWSBraveLor
{
  //BravelorDirectoryWebserverPlus 
  public class EContactNdis : IECOMContact
  {
    /// <summary>
    /// The Entry element. It stays null when the constructor receives null, which makes attribute
    /// reads and GetService return empty strings.
    /// </summary>
    private XmlNode _xmlNodeEntryBase;
    /// <summary>
    /// Id supplied by the caller; EContacts passes the entry's position in the list. It stays null
    /// for a null entry, so EntryID and CustomerID then return null.
    /// </summary>
    private string _sEntryId;
    /// <summary>
    /// Lazy cache that maps a service group code to the ordered list of values in that group. It is
    /// filled on the first GetService call and reused afterwards, so later edits to the XML are not
    /// reflected.
    /// </summary>
    private Hashtable htServices;

    public EContactNdis(XmlNode nodeEntry, string sEntryIdBase)
    {
      if (nodeEntry == null)
      {
        return;
      }

      _xmlNodeEntryBase = nodeEntry;
      _sEntryId = sEntryIdBase;
    }

    private string GetBaseAttribute(string sAttribute)
    {
      return GetAttribute(_xmlNodeEntryBase, sAttribute);
    }
    /// <summary>
    /// A missing node, a missing attribute and a null value all become an empty string.
    /// </summary>
    private string GetAttribute(XmlNode node, string sAttribute)
    {
      if (node != null)
      {
        if (node.Attributes[sAttribute] != null)
        {
          string sValue = node.Attributes[sAttribute].Value;
          if (sValue == null)
          {
            return string.Empty;
          }
          return sValue;
        }
      }
      return string.Empty;
    }
    private void SetAttribute(string sAttribute, string sValue)
    {
      throw new Exception("not implemented");
    }
    /// <summary>
    /// Strips spaces and rewrites a leading single zero as +41 when more than two characters
    /// remain. Example: "044 1 2" becomes "04412" and then "+414412"; a value starting "00" is left
    /// alone.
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
    /// Answers from the cache, building it on the first call. Example: an entry without
    /// ServiceInfo, followed by EntryAdds with ServiceInfo EMAIL and with none, gives TEL [entry
    /// value, second add value] and EMAIL [first add value], so TEL index 1 is the second add.
    /// </summary>
    private string GetService(string sServiceType, int iIndex)
    {
      if (_xmlNodeEntryBase == null)
      {
        return string.Empty;
      }

      if (htServices == null)
      {
        htServices = new Hashtable();
        //add the base-record
        string sTypeGrpCode = GetBaseAttribute("ServiceInfo");
        // The base value is stored even when empty, so it still takes slot 0 of its group and
        // later values follow it.
        string sValue = GetBaseAttribute("ServiceValue");
        // A missing or empty ServiceInfo files the value under TEL.
        sTypeGrpCode = sTypeGrpCode.Length > 0 ? sTypeGrpCode : "TEL";
        // The table is new at this point, so the base record always starts its group's list.
        htServices[sTypeGrpCode] = new List<string>();
        ((List<string>) htServices[sTypeGrpCode]).Add(sValue);

        //add the EntryAdds          
        XmlNodeList entryAdds = _xmlNodeEntryBase.SelectNodes("EntryAdds/EntryAdd");
        foreach (XmlNode nodeEntryAdd in entryAdds)
        {
          sTypeGrpCode = GetAttribute(nodeEntryAdd, "ServiceInfo");
          sValue = GetAttribute(nodeEntryAdd, "ServiceValue");

          sTypeGrpCode = sTypeGrpCode.Length > 0 ? sTypeGrpCode : "TEL";
          // The Hashtable indexer returns null for an absent key, which is how a new group gets
          // its list.
          if (htServices[sTypeGrpCode] == null)
          {
            htServices[sTypeGrpCode] = new List<string>();
          }
          ((List<string>)htServices[sTypeGrpCode]).Add(sValue);
        }
      }
      // Group codes match case-sensitively. An unknown group, or an index outside the list
      // (negative included), returns an empty string.
      if (htServices.Contains(sServiceType))
      {
        List<string> services = (List<string>)htServices[sServiceType];
        if (iIndex >= 0 && iIndex < services.Count)
        {
          return services[iIndex];
        }
      }
      return string.Empty;
    }


    public string EntryID
    {
      get
      {
        // Returns the caller-supplied id as is, with no sort number appended; CustomerID returns
        // the same value.
        return _sEntryId;
      }
      set
      {
        SetAttribute("EntryId", value);
      }
    }
    public string EntryIDDB
    {
      get
      {
        // Fixed value, the same as EContact returns.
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
    public string FirstName
    {
      get
      {
        return GetBaseAttribute("FirstName");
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
        return GetBaseAttribute("LastName");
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
        // Profession feeds JobTitle here, while Company stays empty.
        return GetBaseAttribute("Profession");
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string BusinessAddressCity
    {
      get
      {
        // Business address fields come from the entry's Location, State and Zip attributes; no
        // country is read.
        return GetBaseAttribute("Location");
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
        return GetBaseAttribute("State");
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
        // Joins StreetName, StreetSuf and HouseNo with single spaces, skipping empty parts.
        // TrimStart removes the leading space when StreetName is empty, so only HouseNo 5 gives
        // "5".
        string sStreet = GetBaseAttribute("StreetName");
        string sStreetSuf = GetBaseAttribute("StreetSuf");
        if (sStreetSuf.Length != 0)
        {
          sStreet += " " + sStreetSuf;
        }        
        sStreetSuf = GetBaseAttribute("HouseNo");
        if (sStreetSuf.Length!= 0)
        {
          sStreet += " " + sStreetSuf;
        }        
        return sStreet.TrimStart(' ');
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
        return GetBaseAttribute("Zip");
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string AssistantTelephoneNumber
    {
      get
      {
        return string.Empty;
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
        return string.Empty;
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
        return string.Empty;
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string CallbackTelephoneNumber
    {
      get
      {
        // TEL slots by position in the TEL list: 0 for business and home phone alike, 1 for the
        // second phones, 2 other, 3 primary, 4 company main, 5 callback, 6 car, 7 ISDN. Slot 0
        // holds the entry's own value whenever its ServiceInfo is TEL or empty.
        return GetService("TEL", 5);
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
        return GetService("TEL", 6);
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string Company
    {
      get
      {
        return string.Empty;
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
        return GetService("TEL", 4);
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
        return GetService("EMAIL", 0);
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
        return GetService("EMAIL", 1);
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
        return GetService("EMAIL", 2);
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string FaxBusiness
    {
      get
      {
        // Business fax reads the first FAX value, while home fax has no source and is empty.
        return GetService("FAX", 0);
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
        return string.Empty;
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string ISDNTelephoneNumber
    {
      get
      {
        return GetService("TEL", 7);
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string OfficeRoomNumber
    {
      get
      {
        return string.Empty;
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    /// <summary>
    /// Other-address and private-address getters, here and below, return empty strings because only
    /// the entry's business attributes are read.
    /// </summary>
    public string OtherAddressCity
    {
      get
      {
        return string.Empty;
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
        return string.Empty;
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
        return string.Empty;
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
        return string.Empty;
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
        return string.Empty;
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
        return GetService("TEL", 2);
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
        // Pager reads the separate TELPA group.
        return GetService("TELPA", 0);
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string PhoneBusiness
    {
      get
      {
        return GetService("TEL", 0);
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
        return GetService("TEL", 1);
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
        // Reads the same slot as PhoneBusiness, so both return the same number; PhoneHome2
        // likewise matches PhoneBusiness2.
        return GetService("TEL", 0);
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
        return GetService("TEL", 1);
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
        // Mobile reads the NATEL group.
        return GetService("NATEL", 0);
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
        return GetService("TEL", 3);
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
        return string.Empty;
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string PrivateAddressCountry
    {
      get
      {
        return string.Empty;
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string PrivateAddressPostalCode
    {
      get
      {
        return string.Empty;
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string PrivateAddressState
    {
      get
      {
        return string.Empty;
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string PrivateAddressStreet
    {
      get
      {
        return string.Empty;
      }
      set
      {
        throw new Exception("not implemented");
      }
    }
    public string RadioTelephoneNumber
    {
      get
      {
        // Radio and TTY have no group here and return empty, whereas EContact reads them from
        // UNDEF.
        return string.Empty;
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
        return string.Empty;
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
        return string.Empty;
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
        // Returns the first URL value.
        return GetService("URL", 0);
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
