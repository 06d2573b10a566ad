/*
 * When the page loads, it reads the hosting Lync conversation and its inviter, then builds a URL
 * to /Lync/index.html on the hosting document's own scheme, host and port. The query string is
 * made from three parts: parameters derived from the inviter's SIP or tel URI, the hosting page's
 * lang value, and the self participant's display name and conversation type from GetInfoForUrl. It
 * then navigates the window to that URL. Any failure shows the error text in lblInfo instead.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Lync.Model;
using Microsoft.Lync.Model.Conversation;
using Microsoft.Lync.Model.Extensibility;
using System.ComponentModel;
using System.Windows.Browser;

namespace LyncExtension
{
    public partial class Page : UserControl
    {
        /// <summary>
        /// Prepended to the fixed query parameters in Page_Loaded, ahead of s, lang and view.
        /// </summary>
        private string _appData = string.Empty;

        public Page()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(Page_Loaded);
        }

        /// <summary>
        /// Builds a fragment that starts with '&amp;', so it can be appended after other
        /// parameters, e.g. "&amp;MyDisplayName=Ann&amp;ConversationType=IM"; the display name is
        /// URL-encoded.
        /// </summary>
        private string GetInfoForUrl(Conversation conversation)
        {
            string urlPart = "&MyDisplayName=";
            object obj = conversation.SelfParticipant.Contact.GetContactInformation(ContactInformationType.DisplayName);
            string displayName = obj.ToString();
            urlPart += HttpUtility.UrlEncode(displayName);
            urlPart += "&ConversationType=";
            
            // A connected audio/video modality gives IC. Any other A/V state except None and
            // Notified gives OC. No A/V modality, or one in None or Notified, gives IM.
            if ((conversation.Modalities.ContainsKey(ModalityTypes.AudioVideo)) && (conversation.Modalities[ModalityTypes.AudioVideo].State == ModalityState.Connected))
            {
                urlPart += "IC";
            }
            else if ((conversation.Modalities.ContainsKey(ModalityTypes.AudioVideo)) &&
                (conversation.Modalities[ModalityTypes.AudioVideo].State != ModalityState.None) &&
                (conversation.Modalities[ModalityTypes.AudioVideo].State != ModalityState.Notified))
            {
                urlPart += "OC";
            }
            else
            {
                urlPart += "IM";
            }
            return urlPart;
        }

        void Page_Loaded(object sender, RoutedEventArgs e)
        {
            bool hasErrors = false;
            string sipUri = string.Empty;
            string uri = string.Empty;
            try
            {
                string docUri = HtmlPage.Document.DocumentUri.ToString();
                Conversation conv = null;
                Contact participant;
                try
                {
                    // With no hosting conversation the cast yields null and the property lookup
                    // throws; this inner catch shows the message and returns before any
                    // navigation.
                    conv = LyncClient.GetHostingConversation() as Conversation;
                    participant = (Contact)conv.Properties[ConversationProperty.Inviter];
                    sipUri = participant.Uri;
                }
                catch (Exception errData)
                {
                    string result = "Error in get participant from Lync " + errData.Message;
                    hasErrors = true;
                    lblInfo.Content = result;
                    lblInfo.Visibility = Visibility.Visible;
                    return;
                }
                uri = HtmlPage.Document.DocumentUri.Scheme +
                        @"://" + HtmlPage.Document.DocumentUri.DnsSafeHost +
                        @":" + HtmlPage.Document.DocumentUri.Port.ToString() +
                        @"/Lync/index.html?";

                if (sipUri != "")
                {
                    // A URI shorter than four characters makes Substring throw, which ends in the
                    // outer catch.
                    string sipNameBegin = sipUri.Substring(0, 4);
                    if (sipNameBegin == "sip:")
                    {
                        string[] arrSipName = sipUri.Split('@');
                        var hasMailDomain = true;
                        // The last '@' segment is the domain, and "nomail" in any case marks a
                        // number-only address.
                        string sipDomain = arrSipName[arrSipName.Length - 1].ToLower();
                        if (sipDomain == "nomail")
                            hasMailDomain = false;
                        if (hasMailDomain)
                        {
                            sipUri = sipUri.Replace("sip:", "");
                            uri += "orf=" + sipUri + "|28|31";
                        }
                        else //string search number drop sip & permissions
                        {
                            // E.g. "sip:4912345_7@nomail" gives the local part "4912345_7"; the
                            // text after the first '_' is dropped, adding "searchNumber=+4912345".
                            string numberPerm = arrSipName[0];
                            numberPerm = numberPerm.Substring(4);
                            string[] nameNuber = numberPerm.Split('_');
                            string searchNumber = nameNuber[0];
                            uri += "searchNumber=+" + searchNumber;
                        }
                    }
                    // The rest of a tel: URI is passed unchanged. A URI with neither prefix adds
                    // no search parameter.
                    if (sipNameBegin == "tel:")
                    {
                        string sipNum = sipUri;
                        sipNum = sipNum.Substring(4);
                        uri += "searchNumber=" + sipNum;
                    }
                }
                var queryStr = HtmlPage.Document.QueryString;
                // Defaults to "7" when the hosting page's query string has no lang key.
                string lang = "7";
                if (queryStr.ContainsKey("lang"))
                {
                    lang = queryStr["lang"];
                }
                // GetInfoForUrl runs last, so its failures land in the outer catch along with the
                // URI built so far.
                string addInfo = _appData + "&s=0&lang=" + lang + "&view=3" + GetInfoForUrl(conv);

                uri += addInfo;
                // The label holds the built URI but stays hidden; an error path shows it with the
                // error text instead.
                lblInfo.Content = uri;
                // Reaching this point means hasErrors is still false, because the inner catch
                // returns; "_self" replaces the current page.
                if (!hasErrors)
                  HtmlPage.Window.Navigate(new Uri(uri), "_self");
            }
            catch (Exception exData)
            {
                // The partial URI is included so the message shows how far construction got.
                string result = "Error make URI [" + uri + "]" + exData.Message;
                hasErrors = true;
                lblInfo.Content = result;
                lblInfo.Visibility = Visibility.Visible;
            }
        }
    }
}
