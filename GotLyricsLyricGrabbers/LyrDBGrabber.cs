/*
 * Looks up lyric ids for "artist|title" and tries each returned line in turn, using the text
 * before its first backslash as an id for a second download. The first download that is non-empty
 * and does not start with "error:" is trimmed and returned; null if none qualifies. Each candidate
 * costs one request, so a long list means many downloads.
 */
using System;
using System.Net;
using System.Web;

namespace GotLyrics.LyricGrabbers
{
    public class LyrDBGrabber : LyricGrabber
    {
        public override string WebSiteUrl
        {
            get 
            {
                return "http://www.lyrdb.com/";
            }
        }

        private string GetRequestAddress(LyricGrabberContext context)
        {
            string artist = context.Tags.Artist;
            string title = context.Tags.Title;

            return string.Format("http://webservices.lyrdb.com/lookup.php?q={0}|{1}&for=match",
                HttpUtility.UrlEncode(artist),
                HttpUtility.UrlEncode(title));
        }

        private string ParseResponse(LyricGrabberContext context, string response)
        {
            string[] lyrixList = response.Split('\n');
            
            foreach (string lyrix in lyrixList)
            {
                // A line "123\Artist\Title" gives "123"; a line with no backslash is used whole,
                // and an empty trailing line still produces a request with an empty id.
                string unique = lyrix.Split('\\')[0];

                // The id is appended as returned, without URL encoding.
                string requestAddress = "http://webservices.lyrdb.com/getlyr.php?q=" + unique;

                string actualLyrix = WebClient.DownloadString(requestAddress);
                if (!string.IsNullOrEmpty(actualLyrix) && !actualLyrix.StartsWith("error:"))
                {
                    return actualLyrix.Trim(" \t\r\n".ToCharArray());
                }
            }

            return null;
        }

        protected override string GrabLyric(LyricGrabberContext context)
        {
            string requestAddress = GetRequestAddress(context);
            string response = WebClient.DownloadString(requestAddress);
            string lyric = ParseResponse(context, response);
            return lyric;
        }
    }
}
