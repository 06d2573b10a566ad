/*
 * Presents a Dynamics CRM SDK Entity through the EICOMContactLib.IECOMContact contact interface,
 * and it only reads; it never writes. Data is read in three places: GetFieldValue turns an
 * attribute into a string according to the value's runtime type, GetBinaryFieldValue returns
 * byte-array attributes, and EntryID returns the entity's Id. The other named contact properties
 * do not read the entity. Their getters return an empty string, and their setters throw
 * NotImplementedException, as do SetFieldValue and SetBinaryFieldValue. The wrapped entity comes
 * only from the constructor that takes an Entity, and nothing can replace it afterwards.
 */
using System;
using System.Linq;
using Microsoft.Xrm.Sdk;
using NLog;

namespace MSCRMCustomerLib
{
    /// <summary>
    /// IECOMContact実装クラス
    /// （Entity型でContactを表現）
    /// </summary>
    public class MSCRMEntity : EICOMContactLib.IECOMContact
    {
        /// NLog.ロガー
        private static Logger m_Log
            = LogManager.GetCurrentClassLogger();

        /// Entity型変数
        private Entity _entity;

        /// <summary>
        /// Contructor
        /// </summary>
        public MSCRMEntity() 
        {
            // Leaves the wrapper with no entity. GetBinaryFieldValue and EntryID use _entity
            // without a check, so on an instance built here they throw NullReferenceException.
            // GetFieldValue catches the same failure, logs it and returns an empty string.
            _entity = null;
        }

        /// <summary>
        /// Contructor
        /// </summary>
        public MSCRMEntity(Entity entity)
        {
            // Keeps the reference passed in and reads it on every later call, so attributes added
            // to or changed on that entity afterwards show up in later results. A null argument is
            // accepted and behaves like the parameterless constructor.
            _entity = entity;
        }


        /// <summary>
        /// 特定フィールドのバイナリデータ取得
        /// </summary>
        /// <param name="bstrKey">データ取得用キー</param>
        /// <returns>バイナリデータ</returns>
        public object GetBinaryFieldValue(string bstrKey)
        {
            // Maps the contact key "jpegPhoto" onto the CRM attribute "entityimage", so a caller
            // asking for jpegPhoto gets the entity's image bytes. Every other key is looked up
            // exactly as given, with no case folding.
            if (bstrKey == "jpegPhoto") // jpegPhoto --> entityimage
            {
                bstrKey = "entityimage";
            }
            // A key absent from the attribute collection skips the switch and ends in the null
            // return below.
            if (_entity.Contains(bstrKey))
            {
                // The lower-cased full type name of the stored value selects the case; a byte
                // array gives "system.byte[]". A key that is present but holds null makes GetType
                // throw, and this method has no catch, so the exception reaches the caller.
                string sAttrType = _entity.Attributes[bstrKey].GetType().FullName.ToLower();

                switch (sAttrType)
                {
                    // Byte arrays are the only values returned. A present attribute of any other
                    // type, such as a string, leaves the switch without a match and also yields
                    // null.
                    case "system.byte[]":
                        return _entity.GetAttributeValue<Byte[]>(bstrKey);
                }
            }

            // 該当フィールドを見つからなかったとき
            //   nullを返す
            return null;
        }

        /// <summary>
        /// 特定フィールドの値取得
        /// </summary>
        /// <param name="bstrKey">データ取得用キー</param>
        /// <returns>値</returns>
        public string GetFieldValue(string bstrKey)
        {
            // Holds the string result; every path through the try or the catch assigns it before
            // the return.
            string sResult;

            // Everything is inside the try, so any failure turns into a logged empty string
            // instead of an exception. Such failures include a null _entity, a null attribute
            // value or a null AliasedValue inner value.
            try
            {
                sResult = string.Empty;
            
                // A missing key leaves sResult as the empty string set just above.
                if (_entity.Contains(bstrKey))
                {
                    // Dispatches on the lower-cased full name of the value's runtime type; an
                    // OptionSetValue gives "microsoft.xrm.sdk.optionsetvalue". A null attribute
                    // value throws here and is caught below.
                    string sAttrType = _entity.Attributes[bstrKey].GetType().FullName.ToLower();

                    switch (sAttrType)
                    {
                        case "system.string":
                            // Returned unchanged, so an empty CRM string and an absent key both
                            // give an empty string.
                            sResult = _entity.GetAttributeValue<string>(bstrKey);
                            break;

                        case "system.guid":
                            // Guid.ToString uses the default hyphenated format of 32 hex digits in
                            // five groups.
                            sResult = _entity.GetAttributeValue<Guid>(bstrKey).ToString();
                            break;

                        case "system.boolean":
                            // Booleans come out as "True" or "False", the .NET spelling.
                            sResult = _entity.GetAttributeValue<bool>(bstrKey).ToString();
                            break;

                        case "system.int32":
                            // Formatted with the current culture's number settings, which only
                            // affect the sign of negative values.
                            sResult = _entity.GetAttributeValue<Int32>(bstrKey).ToString();
                            break;

                        case "system.decimal":
                            // Decimal text follows the current culture, so 1.5 becomes "1,5" under
                            // a culture that uses a comma separator. Callers parsing it back need
                            // the same culture.
                            sResult = _entity.GetAttributeValue<decimal>(bstrKey).ToString();
                            break;

                        case "system.double":
                            // Double text follows the current culture in the same way as decimal.
                            sResult = _entity.GetAttributeValue<double>(bstrKey).ToString();
                            break;

                        case "system.datetime":
                            // Uses the current culture's default date and time pattern. No
                            // time-zone conversion is done here, so the value keeps whatever Kind
                            // the SDK gave it.
                            sResult = _entity.GetAttributeValue<DateTime>(bstrKey).ToString();
                            break;

                        case "microsoft.xrm.sdk.aliasedvalue":
                            // Attributes brought in from a linked entity arrive wrapped as
                            // AliasedValue. Here the inner value is formatted with its own
                            // ToString, not by the typed cases above, so an aliased OptionSetValue
                            // or EntityReference may not give the same text as an unaliased one.
                            sResult = _entity.GetAttributeValue<AliasedValue>(bstrKey).Value.ToString();
                            break;

                        case "microsoft.xrm.sdk.optionsetvalue":
                            // Gives the option's integer value, for example "1", not its display
                            // label.
                            sResult = _entity.GetAttributeValue<OptionSetValue>(bstrKey).Value.ToString();
                            break;

                        case "microsoft.xrm.sdk.entityreference":
                            // Keeps only the referenced record's Guid; the reference's logical
                            // name and display name are dropped.
                            sResult = _entity.GetAttributeValue<EntityReference>(bstrKey).Id.ToString();
                            break;

                        default:
                            // Any type not listed, such as Money or a byte array, gives an empty
                            // string. Byte arrays can be read through GetBinaryFieldValue instead.
                            sResult = string.Empty;
                            break;
                    }
                }
			} catch (Exception ex) {
				// Logs the exception through the class's static NLog logger and writes its message
				// to System.Diagnostics.Trace.
				m_Log.Error(ex);
				System.Diagnostics.Trace.WriteLine(ex.Message);
                // After a failure the caller gets the same empty string as for an absent or empty
                // field and cannot tell these cases apart.
                sResult = string.Empty;
			}
            return sResult;
        }

        /// <summary>
        /// 自動車：アシスタントの電話番号 
        /// </summary>
        public string AssistantTelephoneNumber
        {
            // A fixed empty string is returned without reading _entity, so this getter also works
            // on an instance made with the parameterless constructor. A value held in the entity
            // can only be reached through GetFieldValue with the attribute's CRM name.
            get
            {
                return string.Empty;
            }
            set 
            { 
                // Every named setter throws like this one, so code that assigns contact properties
                // through the interface fails on this class.
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// 本文
        /// </summary>
        public string Body
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// 勤務先：都道府県・市区町村(HOME以外)
        /// </summary>
        public string BusinessAddressCity
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// 勤務先：国名(HOME以外)
        /// </summary>
        public string BusinessAddressCountry
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// 勤務先：郵便番号(HOME以外)
        /// </summary>
        public string BusinessAddressPostalCode
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// 勤務先：都道府県名(HOME以外)
        /// </summary>
        public string BusinessAddressState
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// 勤務先：街区番号(HOME以外)
        /// </summary>
        public string BusinessAddressStreet
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// 車：コールバックの電話番号
        /// </summary>
        public string CallbackTelephoneNumber
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// 自動車：自動車電話番号 
        /// </summary>
        public string CarTelephoneNumber
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// 会社名
        /// </summary>
        public string Company
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// 会社の代表電話
        /// </summary>
        public string CompanyMainTelephoneNumber
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// CtiサーバーのユーザID ※CTIサーバー接続時のみ使用
        /// </summary>
        public string CtiServerUserName
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// 得意先ＩＤ
        /// </summary>
        public string CustomerID
        {
            get
            {
                // Returns empty even when the entity has a matching attribute; nothing maps this
                // property to a CRM field.
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// データベース名 ※ｅ紐付き用
        /// </summary>
        public string DatabaseName
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// 部署
        /// </summary>
        public string Department
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// Web-UIへの連携用URL
        /// </summary>
        public string DirectWebLink
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// フルネーム
        /// </summary>
        public string DisplayName
        {
            get
            {
                // Returns empty for any entity; a caller needing the contact's name must use
                // GetFieldValue with the attribute name.
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// E-mailアドレス
        /// </summary>
        public string EMail
        {
            get
            {
                // Always empty; mail addresses held in the entity are only readable through
                // GetFieldValue.
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// E-mail2
        /// </summary>
        public string EMail2
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// E-mail3
        /// </summary>
        public string EMail3
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// 連絡先リファレンス ※GUID(128bit)
        /// </summary>
        public string EntryID
        {
            get
            {
                // The only named property that reads the entity. It returns the entity's Id in
                // hyphenated Guid form and throws NullReferenceException when the wrapper holds no
                // entity.
                return _entity.Id.ToString();
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// ｅ紐付きリファレンス ※GUID(128bit)
        /// </summary>
        public string EntryIDDB
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// ｅ紐付きリファレンスStore
        /// </summary>
        public string EntryIDStore
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// FAX番号：勤務先
        /// </summary>
        public string FaxBusiness
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// FAX番号：自宅
        /// </summary>
        public string FaxHome
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// 名
        /// </summary>
        public string FirstName
        {
            get
            {
                // Returns empty for every entity; no attribute is read.
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// 勤務先：ISDN番号
        /// </summary>
        public string ISDNTelephoneNumber
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// 役職
        /// </summary>
        public string JobTitle
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// 姓
        /// </summary>
        public string LastName
        {
            get
            {
                // Returns empty for every entity, the same as FirstName.
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// オフィス：部屋
        /// </summary>
        public string OfficeRoomNumber
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// その他：都道府県・市区町村
        /// </summary>
        public string OtherAddressCity
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// その他：国名
        /// </summary>
        public string OtherAddressCountry
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// その他：郵便番号
        /// </summary>
        public string OtherAddressPostalCode
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// その他：都道府県名
        /// </summary>
        public string OtherAddressState
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// その他：街区番号
        /// </summary>
        public string OtherAddressStreet
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// 電話番号：その他
        /// </summary>
        public string OtherTelephoneNumber
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// 電話番号：ポケベル
        /// </summary>
        public string PagerTelephoneNumber
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// 電話番号：勤務先
        /// </summary>
        public string PhoneBusiness
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// 電話番号：勤務先 2
        /// </summary>
        public string PhoneBusiness2
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// 電話番号：自宅
        /// </summary>
        public string PhoneHome
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// 電話番号：自宅 2
        /// </summary>
        public string PhoneHome2
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// 電話番号：携帯電話
        /// </summary>
        public string PhoneMobile
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// 自宅：代表番号 ※基本的に固定電話
        /// </summary>
        public string PrimaryTelephoneNumber
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// 自宅：都道府県・市区町村
        /// </summary>
        public string PrivateAddressCity
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// 自宅：国名
        /// </summary>
        public string PrivateAddressCountry
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// 自宅：郵便番号
        /// </summary>
        public string PrivateAddressPostalCode
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// 自宅：都道府県名
        /// </summary>
        public string PrivateAddressState
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// 自宅：街区番号
        /// </summary>
        public string PrivateAddressStreet
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// 無線の電話番号
        /// </summary>
        public string RadioTelephoneNumber
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// SIPアドレス
        /// </summary>
        public string SIPAddress
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// 特定フィールドの設定（バイナリ型）
        /// </summary>
        /// <param name="bstrKey">データ設定用キー</param>
        /// <param name="varValue">値</param>
        public void SetBinaryFieldValue(string bstrKey, object varValue)
        {
            // Binary writes are not supported; the method throws whatever the key or value is.
            throw new NotImplementedException();
        }

        /// <summary>
        /// 特定フィールドの設定（文字列型）
        /// </summary>
        /// <param name="bstrKey">データ設定用キー</param>
        /// <param name="bstrValue">値</param>
        public void SetFieldValue(string bstrKey, string bstrValue)
        {
            // String writes are not supported either, so every write path in the class throws
            // NotImplementedException.
            throw new NotImplementedException();
        }

        /// <summary>
        /// TTY/TTD電話番号
        /// </summary>
        public string TTYTTDTelephoneNumber
        {
            get
            {
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// WebページURL
        /// </summary>
        public string WebPageURL
        {
            get
            {
                // Like the other fixed getters, returns empty without touching _entity, so it
                // never throws.
                return string.Empty;
            }
            set 
            { 
                throw new NotImplementedException(); 
            }
        }
    }
}
