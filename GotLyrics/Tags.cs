/*
 * Wraps the UltraID3 object of one file. Album, artist and title pass straight through, and any
 * other UltraID3 property can be read by name through reflection. Unsynchronised lyrics are read
 * from, or replaced in, the ID3v2 tag. MinifyString is a text helper that strips blank lines and
 * edge whitespace.
 */
using System.Collections.Generic;
using System.Text;
using HundredMilesSoftware.UltraID3Lib;
using System.IO;
using System.Reflection;

namespace GotLyrics
{
    public class Tags
    {
        private UltraID3 _id3;

        internal UltraID3 ID3
        {
            get { return _id3; }
        }

        internal Tags(UltraID3 id3)
        {
            _id3 = id3;
        }

        public object this[string field]
        {
            get
            {
                // Matched by exact, case-sensitive public property name, so this["Album"] gives
                // the same value as Album, while an unknown name returns null rather than
                // throwing.
                PropertyInfo pi = ID3.GetType().GetProperty(field);
                if (pi == null)
                    return null;
                return pi.GetValue(ID3, null);
            }
        }

        public string Album
        {
            get { return _id3.Album; }
            set { _id3.Album = value; }
        }
        public string Artist
        {
            get { return _id3.Artist; }
            set { _id3.Artist = value; }
        }
        public string Title
        {
            get { return _id3.Title; }
            set { _id3.Title = value; }
        }
        public string UnsynchedLyrics
        {
            get
            {
                ID3FrameCollection frames = _id3.ID3v2Tag.Frames.GetFrames(MultipleInstanceID3v2FrameTypes.UnsynchedLyrics);
                // Only the first lyrics frame is read; with none, null is returned.
                if (frames != null && frames.Count > 0)
                    return ((ID3v23UnsynchedLyricsFrame)frames[0]).UnsynchedLyrics;
                return null;
            }
            set
            {
                // Removal comes first, so setting null or an empty string leaves no new lyrics
                // frame in the tag.
                _id3.ID3v2Tag.Frames.Remove(ID3v2FrameTypes.UnsynchedLyrics);

                if (!string.IsNullOrEmpty(value))
                {
                    // Unicode, since ISO-8859-1 holds only Latin-1 characters.
                    ID3v23UnsynchedLyricsFrame frame = new ID3v23UnsynchedLyricsFrame(TextEncodingTypes.Unicode);
                    frame.UnsynchedLyrics = value;
                    _id3.ID3v2Tag.Frames.Add(frame);
                }
            }
        }

        public string MinifyString(string src)
        {
            MemoryStream ms = new MemoryStream(Encoding.Unicode.GetBytes(src));
            MemoryStream ms2 = new MemoryStream(8092);
            using (StreamReader reader = new StreamReader(ms, Encoding.Unicode))
            using (StreamWriter writer = new StreamWriter(ms2, new UnicodeEncoding(false, false)))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // ReadLine splits on CR, LF or CRLF. Each line loses only spaces and tabs at
                    // its ends, and a line left empty is dropped. For example, the lines " a ", an
                    // empty one and a tab-indented "b" give "a" and "b", each ended by
                    // Environment.NewLine.
                    line = line.Trim(' ', '\t');
                    if (line.Length > 0)
                        writer.WriteLine(line);
                }
            }
            // ToArray still works after disposing the writer closed the stream, and the writer
            // adds no byte-order mark, so the bytes decode back to just the text.
            return Encoding.Unicode.GetString(ms2.ToArray());
        }
    }
}
