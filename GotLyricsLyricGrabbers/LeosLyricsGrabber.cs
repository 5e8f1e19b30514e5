/*
 * Looks up lyrics through a two-step XML API: a search by URL-encoded artist and title, then a
 * lyrics request keyed by the hid of the first search result marked exactMatch="true". Both
 * responses must contain the success response element checked by IsValidResponse before they are
 * parsed. Any failed download check, missing match or missing text element ends in null. The lyric
 * text has each encoded carriage return and line break, with the whitespace after it, rewritten as
 * a plain CRLF.
 */
using System;
using System.Net;
using System.Web;
using System.Text.RegularExpressions;

namespace GotLyrics.LyricGrabbers
{
    /// <summary>
    /// API
    /// </summary>
    public class LeosLyricsGrabber : LyricGrabber
    {
        public override string WebSiteUrl
        {
            get { return "http://www.leoslyrics.com/"; }
        }

        protected override string GrabLyric(LyricGrabberContext context)
        {
            string api = string.Format("http://api.leoslyrics.com/api_search.php?auth=YOUR_AUTH_KEY&artist={0}&songtitle={1}",
                HttpUtility.UrlEncode(context.Tags.Artist),
                HttpUtility.UrlEncode(context.Tags.Title));

            string response = WebClient.DownloadString(api);
            if (IsValidResponse(response))
            {
                // The attributes must appear in exactly this order (id, hid, exactMatch) for a
                // result to match, and Regex.Match yields the first such result in the response.
                string pattern = "<result\\ id=\"(?<id>.+?)\"\\ hid=\"(?<hid>.+?)\"\\ exactMatch=\"true\">";
                Match match = Regex.Match(response, pattern);
                if (match.Success)
                {
                    api = string.Format("http://api.leoslyrics.com/api_lyrics.php?auth=YOUR_AUTH_KEY&hid={0}", match.Groups["hid"].Value);
                    response = WebClient.DownloadString(api);

                    if (IsValidResponse(response))
                    {
                        // The greedy group with Singleline spans line breaks and runs to the last
                        // closing text tag in the response.
                        pattern = "<text>(?<lyrics>.+)</text>";
                        match = Regex.Match(response, pattern, RegexOptions.Singleline);
                        if (match.Success)
                        {
                            string lyrics = match.Groups["lyrics"].Value;
                            // For example "one&#xD;\r\n    two" becomes "one\r\ntwo"; because \s
                            // also matches line breaks, blank lines that follow are absorbed too.
                            pattern = "&#xD;\\r\\n(\\s+)?";
                            lyrics = Regex.Replace(lyrics, pattern, "\r\n");
                            return lyrics;
                        }
                    }
                }
            }
            return null;
        }

        private bool IsValidResponse(string response)
        {
            return !string.IsNullOrEmpty(response) &&
                response.IndexOf("<response code=\"0\">SUCCESS</response>") != -1;
        }
    }
}
