/*
 * Downloads an HTML page for the URL-encoded artist and title and cuts out the text between the
 * first lyrics div and the next closing div. Line-break tags are deleted, not replaced, so line
 * structure comes from the page's own newlines. Leading and trailing spaces, CR and LF are
 * trimmed, and a missing div or an empty result gives null.
 */
using System;
using System.Net;
using System.Web;

namespace GotLyrics.LyricGrabbers
{
    /// <summary>
    /// Surogate
    /// </summary>
    public class LyricsPluginGrabber : LyricGrabber
    {
        private string FormatRequestAddress(LyricGrabberContext context)
        {
            string artist = context.Tags.Artist;
            string title = context.Tags.Title;

            return string.Format("http://www.lyricsplugin.com/wmplayer03/plugin/?artist={0}&title={1}",
                HttpUtility.UrlEncode(artist),
                HttpUtility.UrlEncode(title));
        }

        private string ParseResponse(string response)
        {
            string divHead = "<div id=\"lyrics\">";
            string divTail = "</div>";

            int divStart = response.IndexOf(divHead);

            if (divStart != -1)
            {
                divStart += divHead.Length;
                // The search starts after the opening tag, so the first closing div after it ends
                // the lyric; a nested div would cut it short.
                int divEnd = response.IndexOf(divTail, divStart);

                if (divEnd != -1)
                {
                    // For example "<div id=\"lyrics\">La<br />\nLa</div>" yields "La\nLa".
                    string lyric = response.Substring(divStart, divEnd - divStart);
                    lyric = lyric.Replace("<br />", "");
                    lyric = lyric.Trim(" \n\r".ToCharArray());

                    // A div holding only whitespace and break tags ends up empty and is reported
                    // as null.
                    if (lyric != string.Empty)
                    {
                        return lyric;
                    }
                }
            }

            return null;
        }

        public override string WebSiteUrl
        {
            get 
            {
                return "http://lyricsplugin.com/";
            }
        }

        protected override string GrabLyric(LyricGrabberContext context)
        {
            string requestAddress = FormatRequestAddress(context);
            string response = WebClient.DownloadString(requestAddress);
            string lyric = ParseResponse(response);
            return lyric;
        }
    }
}
