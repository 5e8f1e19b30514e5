/*
 * Event-argument classes that UltraGrabber passes to its handlers as it scans folders, processes
 * files and runs grabbers. Their constructors are internal, so only this assembly creates them.
 * SkipFile and the Continue flags start false. UltraGrabber reads them back as soon as the
 * handlers return, so a handler must set one to true to change what happens next.
 */
using System;

namespace GotLyrics
{
    #region ScanDirectoryEventArgs
    /// <summary>
    /// Raised once for each folder before its MP3 files are processed, and again for every
    /// subfolder when the scan is recursive.
    /// </summary>
    public class ScanDirectoryEventArgs : EventArgs
    {
        private string _directory;

        internal ScanDirectoryEventArgs(string directory)
        {
            _directory = directory;
        }

        public string Directory
        {
            get { return _directory; }
        }
    }
    #endregion

    #region ProcessFileEventArgs
    /// <summary>
    /// The same instance goes to ProcessFileBegin and ProcessFileEnd for one file, so a value set
    /// in Begin is still visible in End.
    /// </summary>
    public class ProcessFileEventArgs : EventArgs
    {
        private LyricGrabberContext _context;
        private bool _skipFile;

        internal ProcessFileEventArgs(LyricGrabberContext context)
        {
            _context = context;
        }

        public LyricGrabberContext Context
        {
            get { return _context; }
        }

        /// <summary>
        /// Determines if the file should be skipped
        /// </summary>
        public bool SkipFile
        {
            get { return _skipFile; }
            // Read only after ProcessFileBegin returns. True ends processing of the file at once,
            // with no grabbers run and no ProcessFileEnd raised.
            set { _skipFile = value; }
        }
    }
    #endregion

    #region ProcessFileErrorEventArgs
    /// <summary>
    /// Raised only while scanning a folder, not when a single file is processed.
    /// </summary>
    public class ProcessFileErrorEventArgs : EventArgs
    {
        private bool _continue;
        private Exception _exception;
        private string _filename;

        internal ProcessFileErrorEventArgs(string filename, Exception ex)
        {
            _filename = filename;
            _exception = ex;
        }

        /// <summary>
        /// Whether to continue processing or not
        /// </summary>
        public bool Continue
        {
            get { return _continue; }
            // Left false, the scan stops with an ApplicationException wrapping Exception. True
            // moves on to the next MP3 file.
            set { _continue = value; }
        }
        public Exception Exception
        {
            get { return _exception; }
        }
        public string Filename
        {
            get { return _filename; }
        }
    }
    #endregion

    #region ExecutingGrabberEventArgs
    /// <summary>
    /// Raised before each grabber in turn, even one whose Enabled is false and which is then passed
    /// over.
    /// </summary>
    public class ExecutingGrabberEventArgs : EventArgs
    {
        private LyricGrabberContext _context;
        private ILyricGrabber _lyricGrabber;

        internal ExecutingGrabberEventArgs(LyricGrabberContext context, ILyricGrabber lyricGrabber)
        {
            _context = context;
            _lyricGrabber = lyricGrabber;
        }
        public LyricGrabberContext Context
        {
            get { return _context; }
        }
        public ILyricGrabber LyricGrabber
        {
            get { return _lyricGrabber; }
        }
    }
    #endregion

    #region LyricsFoundEventArgs
    public class LyricsFoundEventArgs : EventArgs
    {
        private LyricGrabberContext _context;
        private ILyricGrabber _lyricGrabber;
        private string _lyrics;

        private bool _continue;

        internal LyricsFoundEventArgs(LyricGrabberContext context, ILyricGrabber grabber, string lyrics)
        {
            _context = context;
            _lyricGrabber = grabber;
            _lyrics = lyrics;
        }

        public LyricGrabberContext Context
        {
            get { return _context; }
        }
        public ILyricGrabber LyricGrabber
        {
            get { return _lyricGrabber; }
        }
        public string Lyrics
        {
            get { return _lyrics; }
        }
        public bool Continue
        {
            get { return _continue; }
            // False, the default, stops the remaining grabbers after this hit. True lets later
            // grabbers run and add their own results to Context.Lyrics.
            set { _continue = value; }
        }
    }
    #endregion

    #region GrabberErrorEventArgs

    public class GrabberErrorEventArgs : EventArgs
    {
        private bool _continue;
        private Exception _exception;
        private LyricGrabberContext _context;
        private ILyricGrabber _lyricGrabber;

        internal GrabberErrorEventArgs(LyricGrabberContext context, ILyricGrabber grabber, Exception ex)
        {
            _exception = ex;
            _lyricGrabber = grabber;
            _context = context;
        }

        public bool Continue
        {
            get { return _continue; }
            // True skips this grabber and goes on with the next. False makes the file fail with an
            // ApplicationException naming the grabber and the file.
            set { _continue = value; }
        }
        public Exception Exception
        {
            get { return _exception; }
        }
        public LyricGrabberContext Context
        {
            get { return _context; }
        }
        public ILyricGrabber LyricGrabber
        {
            get { return _lyricGrabber; }
        }
    }

    #endregion
}
