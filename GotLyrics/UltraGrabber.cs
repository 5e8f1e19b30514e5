/*
 * Runs the discovered lyric grabbers over one MP3 file or over every MP3 file in a folder,
 * optionally going into subfolders, and reports each stage through events. Execute calls Validate
 * to choose between file and folder, then calls either OnScanDirectory, which calls OnProcessFile
 * per file, or OnProcessFile directly. Each file gets its own LyricGrabberContext, while the
 * grabber list is loaded once and shared. Handlers steer the run through SkipFile and the Continue
 * flags.
 */
using System;
using System.IO;

namespace GotLyrics
{
    public class UltraGrabber
    {
        private bool _isDirectory;
        private string _filename;
        private bool _recursive = false;
        private ILyricGrabber[] _lyricGrabbers = null;

        public bool IsDirectory
        {
            get { return _isDirectory; }
        }

        public string Filename
        {
            get { return _filename; }
            set { _filename = value; }
        }

        public bool Recursive
        {
            get { return _recursive; }
            set { _recursive = value; }
        }
        public ILyricGrabber[] LyricGrabbers
        {
            get {
                // Loaded on first access by scanning the DLLs next to this assembly. When none are
                // found nothing is cached, so the next access scans again and throws again.
                if (_lyricGrabbers == null)
                {
                    _lyricGrabbers = Common.GetLyricGrabbers();
                    if (_lyricGrabbers == null || _lyricGrabbers.Length == 0)
                        throw new ApplicationException("No lyric grabbers found.");
                }
                return _lyricGrabbers;
            }
        }

        public void Execute()
        {
            // Validate must run first: it sets IsDirectory from the current Filename, so a path
            // that is not an existing folder is treated as a file.
            Validate();

            if (_isDirectory)
            {
                OnScanDirectory(_filename);
            }
            else
            {
                // Errors here reach the caller directly, because ProcessFileError is raised only
                // inside folder scans.
                OnProcessFile(_filename);
            }
        }

        #region ScanDirectory

        public event EventHandler<ScanDirectoryEventArgs> ScanDirectory;
        protected virtual void OnScanDirectory(string directory)
        {
            if (ScanDirectory != null)
                ScanDirectory(this, new ScanDirectoryEventArgs(directory));

            // Only the folder's own MP3 files are handled here. Subfolders follow depth-first,
            // after all of them, when Recursive is set.
            string[] files = Directory.GetFiles(directory, "*.mp3");
            foreach (string f in files)
            {
                try
                {
                    OnProcessFile(f);
                }
                catch (Exception ex)
                {
                    if (ProcessFileError != null)
                    {
                        ProcessFileErrorEventArgs e = new ProcessFileErrorEventArgs(f, ex);
                        ProcessFileError(this, e);
                        if (e.Continue)
                            continue;
                    }

                    // With no handler, or one that leaves Continue false, the whole scan stops at
                    // this file.
                    throw new ApplicationException("Error occured while processing file \"" + f + "\"", ex);
                }
            }

            if (_recursive)
            {
                string[] directories = Directory.GetDirectories(directory);
                foreach (string d in directories)
                {
                    OnScanDirectory(d);
                }
            }
        }

        #endregion

        #region ProcessFile

        /// <summary>
        /// Occurs at the beginning of file processing.
        /// </summary>
        public event EventHandler<ProcessFileEventArgs> ProcessFileBegin;
        /// <summary>
        /// Occurs when processing a file fails.
        /// </summary>
        public event EventHandler<ProcessFileErrorEventArgs> ProcessFileError;
        /// <summary>
        /// Occurs at the end of file processing.
        /// </summary>
        public event EventHandler<ProcessFileEventArgs> ProcessFileEnd;
        /// <summary>
        /// Fires when the UltraGrabber is executing a LyricGrabber on a file
        /// </summary>
        public event EventHandler<ExecutingGrabberEventArgs> ExecutingGrabber;
        protected virtual void OnProcessFile(string filename)
        {
            // Creating the context reads the tags first, so an unreadable file throws before any
            // event is raised for it.
            LyricGrabberContext context = new LyricGrabberContext(filename);
            ProcessFileEventArgs e = new ProcessFileEventArgs(context);

            if (this.ProcessFileBegin != null)
                this.ProcessFileBegin(this, e);

            if (e.SkipFile)
                return;

            foreach (ILyricGrabber grabber in LyricGrabbers)
            {
                if (ExecutingGrabber != null)
                    ExecutingGrabber(this, new ExecutingGrabberEventArgs(context, grabber));

                if (grabber.Enabled)
                {
                    string lyrics = null;
                    try
                    {
                        lyrics = grabber.Execute(context);
                    }
                    catch (Exception ex)
                    {
                        if (GrabberError != null)
                        {
                            GrabberErrorEventArgs ge = new GrabberErrorEventArgs(context, grabber, ex);
                            GrabberError(this, ge);
                            if (ge.Continue)
                                continue;
                        }
                        throw new ApplicationException("Error occured while grabbing lyric with " + grabber.Name + " for \"" + filename + "\"", ex);
                    }

                    // A null or empty result counts as not found; it neither stops the loop nor
                    // raises LyricsFound.
                    if (!string.IsNullOrEmpty(lyrics))
                    {
                        context.Lyrics.Add(new LyricResult(lyrics, grabber));
                        LyricsFoundEventArgs le = new LyricsFoundEventArgs(context, grabber, lyrics);
                        if (LyricsFound != null)
                            LyricsFound(this, le);
                        // Without a LyricsFound handler that sets Continue, the first hit ends the
                        // loop: with three grabbers where the second finds text, the third never
                        // runs.
                        if (!le.Continue)
                            break;
                    }
                }
            }

            // Raised whether or not lyrics were found. The results stay in context.Lyrics and are
            // not written to the file here.
            if (ProcessFileEnd != null)
                ProcessFileEnd(this, e);
        }
        #endregion

        #region Validate
        private void Validate()
        {
            // A null or empty Filename fails before any disk access.
            if (string.IsNullOrEmpty(Filename))
                throw new ValidationException("No filename or starting directory given.");

            this._isDirectory = Directory.Exists(_filename);
        }
        #endregion

        #region Grabber events

        public event EventHandler<LyricsFoundEventArgs> LyricsFound;
        public event EventHandler<GrabberErrorEventArgs> GrabberError;

        #endregion
    }
}
