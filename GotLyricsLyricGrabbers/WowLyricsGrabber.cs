/*
 * Scrapes lyrics in up to four downloads: an artist search, the page linked from the bold artist
 * name, the page linked from the bold song title, and the text between the print markers on that
 * song page. Name matching is case-insensitive and literal, and each href is appended to
 * WebSiteUrl as a relative path. If the artist link is not found, the title link is sought on the
 * search results page itself. Any missing link, empty page or missing marker gives null.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using System.Web;

namespace GotLyrics.LyricGrabbers
{
    public class WowLyricsGrabber : LyricGrabber
    {
        /// <summary>
        /// Every access creates a new WebClient, so each download below runs on its own instance
        /// rather than a shared one.
        /// </summary>
        public override WebClient WebClient
        {
            get
            {
                return new WebClient();
            }
        }

        public override string WebSiteUrl
        {
            get 
            {
                return "http://www.wowlyrics.com/";
            }
        }

        private string FormatRequestAddress(LyricGrabberContext context)
        {
            string artist = context.Tags.Artist;
            return string.Format("http://www.wowlyrics.com/search2.php?metode=artist&search={0}&cmd=and",
                HttpUtility.UrlEncode(artist));
        }

        private string ParseResponse(LyricGrabberContext context, string response)
        {
            // Regex.Escape makes names such as "Mr. Big" match literally; a null artist becomes an
            // empty name, matching only a link with empty bold text.
            string pattern = string.Format("<a\\ href=\"(?<href>[^\"]+)\"><b>{0}</b></a>", Regex.Escape(context.Tags.Artist ?? string.Empty));
            Match match = Regex.Match(response, pattern, RegexOptions.IgnoreCase);
            if (match.Success)
            {
                response = WebClient.DownloadString(string.Format("{0}{1}", WebSiteUrl, match.Groups["href"].Value));
            }

            // When the artist link was absent, response still holds the search page, so the title
            // is looked up there.
            if (!string.IsNullOrEmpty(response))
            {
                pattern = string.Format("<a\\ href=\"(?<href>[^\"]+)\"><b>{0}</b></a>", Regex.Escape(context.Tags.Title ?? string.Empty));
                match = Regex.Match(response, pattern, RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    string url = string.Format("{0}{1}", WebSiteUrl, match.Groups["href"].Value);
                    response = WebClient.DownloadString(url);
                    if (!string.IsNullOrEmpty(response))
                    {
                        // The lazy match takes only the text between the first startprint and
                        // stopprint markers, across line breaks.
                        pattern = "<!--\\ startprint\\ -->(?<lyrics>.+?)<!--\\ stopprint\\ -->";
                        match = Regex.Match(response, pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                        if (match.Success)
                        {
                            string lyrics = match.Groups["lyrics"].Value;
                            // Break tags become LF alone, so lines end without CR here.
                            lyrics = lyrics.Replace("<br>", "\n");
                            lyrics = lyrics.Trim(" \r\n\t".ToCharArray());
                            // The removal runs after the trim, so whitespace next to a removed
                            // character at either end stays.
                            lyrics = lyrics.Replace("Â", "");

                            return lyrics;
                        }
                    }
                }
            }

            return null;
        }

        protected override string GrabLyric(LyricGrabberContext context)
        {
            string requestAddress = FormatRequestAddress(context);
            // Exceptions from DownloadString are not caught in this method and pass to its caller.
            string response = WebClient.DownloadString(requestAddress);
            string lyric = ParseResponse(context, response);
            return lyric;
        }
    }
}
