/*
 * Pairs the lyric text one grabber returned with that grabber; UltraGrabber adds one to the file's
 * context for each non-empty result.
 */
namespace GotLyrics
{
    public class LyricResult
    {
        private string _lyrics;
        private ILyricGrabber _lyricGrabber;

        internal LyricResult(string lyrics, ILyricGrabber grabber)
        {
            _lyrics = lyrics;
            _lyricGrabber = grabber;
        }

        public string Lyrics
        {
            get { return _lyrics; }
        }
        public ILyricGrabber LyricGrabber
        {
            get { return _lyricGrabber; }
        }
    }
}
