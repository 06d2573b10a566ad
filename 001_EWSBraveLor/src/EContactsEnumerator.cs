/*
 * Walks an EContacts collection by position, starting before the first item at -1. MoveNext asks
 * the collection for Count on each step, so the end is rechecked every time.
 */
using System;
using System.Collections;

namespace EWSBraveLor
{
  public class EContactsEnumerator : IEnumerator
  {
    private int _iIndex;
    private EContacts _contacts;

    public EContactsEnumerator(EContacts contacts)
    {
      _iIndex = -1;
      _contacts = contacts;
    }
    #region IEnumerator Members

    public bool MoveNext()
    {
      _iIndex++;
      return (_iIndex < _contacts.Count);
    }

    public void Reset()
    {
      _iIndex = -1;
    }

    object System.Collections.IEnumerator.Current
    {
      get
      {
        // Returns whatever the indexer yields for the current position, null included.
        return _contacts[_iIndex];
      }
    }

    public EContact Current
    {
      get
      {
        try
        {
          return (EContact)_contacts[_iIndex];
        }
        catch (IndexOutOfRangeException)
        {
          throw new InvalidOperationException();
        }
      }
    }

    #endregion

  }
}
