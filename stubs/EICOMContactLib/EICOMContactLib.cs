// Stand-in for the client's COM type library EICOMContactLib (outside code, not part of this
// project): the interfaces that the directory connectors implement or are handed by the client,
// with only the members that the connectors implement or call.
namespace EICOMContactLib
{
    public interface IECOMContact
    {
        string AssistantTelephoneNumber { get; set; }
        string Body { get; set; }
        string BusinessAddressCity { get; set; }
        string BusinessAddressCountry { get; set; }
        string BusinessAddressPostalCode { get; set; }
        string BusinessAddressState { get; set; }
        string BusinessAddressStreet { get; set; }
        string CallbackTelephoneNumber { get; set; }
        string CarTelephoneNumber { get; set; }
        string Company { get; set; }
        string CompanyMainTelephoneNumber { get; set; }
        string CtiServerUserName { get; set; }
        string CustomerID { get; set; }
        string DatabaseName { get; set; }
        string Department { get; set; }
        string DirectWebLink { get; set; }
        string DisplayName { get; set; }
        string EMail { get; set; }
        string EMail2 { get; set; }
        string EMail3 { get; set; }
        string EntryID { get; set; }
        string EntryIDDB { get; set; }
        string EntryIDStore { get; set; }
        string FaxBusiness { get; set; }
        string FaxHome { get; set; }
        string FirstName { get; set; }
        string ISDNTelephoneNumber { get; set; }
        string JobTitle { get; set; }
        string LastName { get; set; }
        string OfficeRoomNumber { get; set; }
        string OtherAddressCity { get; set; }
        string OtherAddressCountry { get; set; }
        string OtherAddressPostalCode { get; set; }
        string OtherAddressState { get; set; }
        string OtherAddressStreet { get; set; }
        string OtherTelephoneNumber { get; set; }
        string PagerTelephoneNumber { get; set; }
        string PhoneBusiness { get; set; }
        string PhoneBusiness2 { get; set; }
        string PhoneHome { get; set; }
        string PhoneHome2 { get; set; }
        string PhoneMobile { get; set; }
        string PrimaryTelephoneNumber { get; set; }
        string PrivateAddressCity { get; set; }
        string PrivateAddressCountry { get; set; }
        string PrivateAddressPostalCode { get; set; }
        string PrivateAddressState { get; set; }
        string PrivateAddressStreet { get; set; }
        string RadioTelephoneNumber { get; set; }
        string SIPAddress { get; set; }
        string TTYTTDTelephoneNumber { get; set; }
        string WebPageURL { get; set; }
        object GetBinaryFieldValue(string bstrKey);
        string GetFieldValue(string bstrKey);
        void SetBinaryFieldValue(string bstrKey, object varValue);
        void SetFieldValue(string bstrKey, string bstrValue);
    }

    public interface IECOMContacts
    {
        int Count { get; }
        object this[int iIndex] { get; }
    }

    public interface IEDatabaseFindOptions
    {
        string FirstName { get; set; }
        string LastName { get; set; }
        string StreetAddress { get; set; }
        string AreaCode { get; set; }
        string Location { get; set; }
        string PhoneNo { get; set; }
        string EMail { get; set; }
        int CountryCode { get; set; }
        string Url { get; set; }
    }

    public interface IEBraveLor
    {
        bool Init(string sServiceId, string sUser, string sPass, out string sResult);
        void Exit();
        object SearchContact(IEDatabaseFindOptions findOptions);
        object SearchNumber(IEDatabaseFindOptions findOptions);
        string GetLastError();
        void SetLogLEvel(int iLevel, string sLogpath);
        int GetLastErrorDetailed(out string sError, out string sErrorTranslated);
    }
}
