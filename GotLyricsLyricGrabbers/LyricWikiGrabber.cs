/*
 * Asks the LyricWiki web service whether the song exists and only then fetches it, so a hit takes
 * two service calls. A null result, empty lyrics or the literal text "Not found" all give null.
 */
using System;
using GotLyrics.LyricGrabbers.LyricWiki;

namespace GotLyrics.LyricGrabbers
{
    public class LyricWikiGrabber : LyricGrabber
    {
        public override string WebSiteUrl
        {
            get 
            {
                return "http://lyricwiki.org/";
            }
        }

        protected override string GrabLyric(LyricGrabberContext context)
        {
            string artist = context.Tags.Artist;
            string title = context.Tags.Title;

            LyricWiki.LyricWiki api = new LyricWiki.LyricWiki();

            if (api.checkSongExists(artist, title))
            {
                LyricsResult result = api.getSong(artist, title);

                if (result != null && !String.IsNullOrEmpty(result.lyrics) &&
                    result.lyrics != "Not found")
                {
                    // Converts LF line ends to CRLF, so "a\nb" becomes "a\r\nb"; text already
                    // holding CRLF would gain an extra CR.
                    return result.lyrics.Replace("\n", "\r\n");
                }
            }

            return null;
        }
    }
}
