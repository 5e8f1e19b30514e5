/*
 * Defines the contract every lyric source implements, plus an abstract base that supplies the
 * enable switch, a default name and a reused web client, leaving subclasses the site address and
 * the lookup.
 */
using System.Text;
using System.Net;

namespace GotLyrics
{
    public interface ILyricGrabber
    {
        string Name { get; }
        bool Enabled { get; set; }
        string WebSiteUrl { get; }
        string Execute(LyricGrabberContext context);
    }

    public abstract class LyricGrabber : ILyricGrabber
    {
        private WebClient _wc;
        private bool _enabled = true;

        public abstract string WebSiteUrl { get; }

        protected abstract string GrabLyric(LyricGrabberContext context);

        public virtual string Name
        {
            get { return this.GetType().Name; }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public string Execute(LyricGrabberContext context)
        {
            // A disabled grabber returns null without calling GrabLyric, which callers treat as no
            // lyrics found.
            if (!this.Enabled)
                return null;

            return GrabLyric(context);
        }

        public virtual WebClient WebClient
        {
            get {
                // Created on first use and reused by every later call on this instance. Its
                // encoding is set to UTF-8 for text it downloads.
                if (_wc == null)
                {
                    _wc = new WebClient();
                    _wc.Encoding = Encoding.UTF8;
                }
                return _wc;
            }
        }
    }
}
