/*
 * Calls two operations of a SOAP service through SoapHttpClientProtocol. Each public method passes
 * artist and song to Invoke under the operation's name, then casts the first element of the
 * returned array to its result type. The endpoint is read from application settings once, when the
 * client is built.
 */
using System.Web.Services;
using System.Web.Services.Protocols;

namespace GotLyrics.LyricGrabbers.LyricWiki
{
    /// <summary>
    /// Client of the LyricWiki SOAP web service, at the address of the setting
    /// GotLyrics_LyricGrabbers_LyricWiki_LyricWiki.
    /// </summary>
    [WebServiceBinding(Name = "LyricWikiBinding", Namespace = "urn:LyricWiki")]
    public class LyricWiki : SoapHttpClientProtocol
    {
        public LyricWiki()
        {
            this.Url = Properties.Settings.Default.GotLyrics_LyricGrabbers_LyricWiki_LyricWiki;
        }

        [SoapDocumentMethod("urn:LyricWiki#checkSongExists", RequestNamespace = "urn:LyricWiki", ResponseNamespace = "urn:LyricWiki")]
        public bool checkSongExists(string artist, string song)
        {
            return (bool)this.Invoke("checkSongExists", new object[] { artist, song })[0];
        }

        [SoapDocumentMethod("urn:LyricWiki#getSong", RequestNamespace = "urn:LyricWiki", ResponseNamespace = "urn:LyricWiki")]
        public LyricsResult getSong(string artist, string song)
        {
            return (LyricsResult)this.Invoke("getSong", new object[] { artist, song })[0];
        }
    }

    public class LyricsResult
    {
        /// <summary>
        /// XmlSerializer fills this public field from the response element of the same name. It
        /// stays null when that element is absent.
        /// </summary>
        public string lyrics;
    }
}
