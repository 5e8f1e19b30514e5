/*
 * Holds one MP3 file while grabbers run on it: the constructor reads its ID3 tags at once and
 * exposes them through Tags, found lyrics collect in the Lyrics list, and Write saves tag changes
 * back to the file.
 */
using System;
using System.Collections.Generic;
using HundredMilesSoftware.UltraID3Lib;

namespace GotLyrics
{
    public class LyricGrabberContext
    {
        private Tags _tags;
        private string _filename;

        private List<LyricResult> _lyrics = new List<LyricResult>();

        public LyricGrabberContext(string filename)
        {
            _filename = filename;
            LoadMp3File(filename);
        }

        public Tags Tags
        {
            get { return _tags; }
        }
        public string Filename
        {
            get { return _filename; }
        }
        public List<LyricResult> Lyrics
        {
            get { return _lyrics; }
        }

        private void LoadMp3File(string filename)
        {
            // A null or empty name fails here, before any read is attempted.
            if (string.IsNullOrEmpty(filename))
                throw new ArgumentNullException("filename");

            UltraID3 id3 = new UltraID3();
            try
            {
                id3.Read(filename);
            }
            catch (Exception ex)
            {
                // Any read failure is rethrown with the file name and the original error as inner
                // exception, so callers can tell which file failed.
                throw new ApplicationException("Error occured while reading the contents of \"" + filename + "\"", ex);
            }

            _tags = new Tags(id3);
        }

        /// <summary>
        /// Updates the lyrics in the MP3 file
        /// </summary>
        public void Write()
        {
            // Saves through the same UltraID3 object that was read, so lyrics set on
            // Tags.UnsynchedLyrics reach the file only when this is called.
            this.Tags.ID3.Write();
        }
    }
}
