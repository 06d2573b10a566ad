/*
 * Loads a directory reply from an XML string and presents its contacts by position, choosing the
 * root element and the contact class from the bPlus flag. ENewContacts parses the text and lets
 * the error handler approve the ErrorInfo node before the collection is handed out. Count, the
 * indexer and the enumerator then rerun XPath queries on the loaded document on each call.
 */
using System;
using System.Xml;
using EICOMContactLib;
using System.Collections;

namespace EWSBraveLor
{
  public class EContacts : IECOMContacts, IEnumerable
  {
    private XmlDocument xmlDoc;
    /// <summary>
    /// Absolute XPath prefix for the reply root, chosen in the constructor and prepended to the
    /// Entries and ErrorInfo queries.
    /// </summary>
    private string _rootNode;
    private bool _bPlus;

    /// <summary>
    /// Returns null when the error handler does not report eNoErrors for the ErrorInfo node, which may
    /// itself be null. Malformed XML makes LoadXml throw.
    /// </summary>
    public static EContacts ENewContacts(string xml, bool bPlus, ErrorHandler errHandler)
    {
      EContacts result = new EContacts(bPlus);
      result.xmlDoc.LoadXml(xml);
      XmlNode nodeErrorInfo = result.xmlDoc.SelectSingleNode(result._rootNode + "/ErrorInfo");
      if (errHandler.HandleError(nodeErrorInfo) == errCode.eNoErrors)
      {
        return result;
      }
      return null;
    }

    private EContacts(bool bPlus)
    {
      xmlDoc = new XmlDocument();
      if (bPlus)
      {
        _rootNode = "/AddressNdisData"; //BravelorDirectoryWebserverPlusService
      }
      else
      {
        _rootNode = "/AddressData";
      }
      _bPlus = bPlus;
    }
    /// <summary>
    /// Counts EntryAdd nodes over all entries, so one entry with three EntryAdds counts as three
    /// contacts. A SearchPlus reply holds one contact per entry, as the indexer reads it.
    /// </summary>
    public int Count
    {     
      get
      {
        int result = 0;
        XmlNode nodeEntries = xmlDoc.SelectSingleNode(_rootNode + "/Entries");
        if (nodeEntries == null)
        {
          return result;
        }
        if (_bPlus)
        {
          return nodeEntries.SelectNodes("Entry").Count;
        }
        foreach (XmlNode nodeEntry in nodeEntries)
        {
          XmlNodeList xmlAddrList = nodeEntry.SelectNodes("EntryAdds/EntryAdd");
          if (xmlAddrList != null)
          {
            result += xmlAddrList.Count;
          }
        }
        return result;
      }
    }

    public object this[int iIndex]
    {
      get
      {
        // A reply without an Entries element yields null for every index.
        XmlNode nodeEntries = xmlDoc.SelectSingleNode(_rootNode + "/Entries");
        if (nodeEntries == null)
        {
          return null;
        }

        if (_bPlus)
        {
          return GetAddressDataNdis(nodeEntries, iIndex);
        }
        else
        {
          return GetAddressData(nodeEntries, iIndex);
        }
      }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }

    public IEnumerator GetEnumerator()
    {
      return new EContactsEnumerator(this);      
    }

    /// <summary>
    /// Maps a flat index onto entries by running totals: iVon is the first flat index of the
    /// current entry and iAnz is one past its last. Example: with entries holding 2 and 3
    /// EntryAdds, index 3 skips the first entry (0 to 1), lands in the second (2 to 4) and takes
    /// its EntryAdd 1. Indexes outside the total return null.
    /// </summary>
    private EContact GetAddressData(XmlNode nodeEntries, int iIndex)
    {
      int iVon = 0;
      int iAnz = 0;
      foreach (XmlNode nodeEntry in nodeEntries)
      {
        XmlNodeList xmlAddrList = nodeEntry.SelectNodes("EntryAdds/EntryAdd");
        if (xmlAddrList != null)
        {
          iAnz += xmlAddrList.Count;
          if (iIndex >= iVon && iIndex < iAnz)
          {
            XmlAttribute atrTypeCode = nodeEntry.Attributes["TypeCode"];
            string sTypeCode = (atrTypeCode != null) ? atrTypeCode.Value : "";
            XmlAttribute atrEntryId = nodeEntry.Attributes["EntryId"];
            string sEntryId = (atrEntryId != null) ? atrEntryId.Value : "";
            // The entry's first EntryAdd becomes the base node and the chosen one the add node;
            // only TypeCode BUS makes a business contact.
            return new EContact(xmlAddrList[0], xmlAddrList[iIndex - iVon], sEntryId, (sTypeCode == "BUS"));
          }
          else
          {
            iVon = iAnz;
          }
        }
      }
      return null;
    }

    private EContactNdis GetAddressDataNdis(XmlNode nodeEntries, int iIndex)
    {
      XmlNodeList subnodes = nodeEntries.SelectNodes("Entry");
      // The XmlNodeList indexer returns null rather than throwing for an index outside the list;
      // the position itself becomes the contact's id.
      if (subnodes[iIndex] == null)
      {
        return null;
      }
      return new EContactNdis(subnodes[iIndex], iIndex.ToString());
    }

  }
}
