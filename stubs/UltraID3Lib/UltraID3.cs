// Stand-in for UltraID3Lib (HundredMilesSoftware), which no package registry here serves. It holds
// only the members that GotLyrics calls, and hands the real ID3 reading and writing on to TagLibSharp.
using System.Collections.Generic;
using TagLib;
using TagLib.Id3v2;

namespace HundredMilesSoftware.UltraID3Lib
{
    public enum MultipleInstanceID3v2FrameTypes { UnsynchedLyrics }

    public enum ID3v2FrameTypes { UnsynchedLyrics }

    /// <summary>
    /// The values are the text encoding bytes of ID3v2, as TagLib's StringType holds them.
    /// </summary>
    public enum TextEncodingTypes { ISO_8859_1 = 0, Unicode = 1 }

    public class UltraID3
    {
        private TagLib.File _file;

        /// <summary>
        /// Throws when the file is missing or holds no MPEG audio.
        /// </summary>
        public void Read(string filename)
        {
            _file = new TagLib.Mpeg.AudioFile(filename);
        }

        /// <summary>
        /// Saves the tags back to the file that was read.
        /// </summary>
        public void Write()
        {
            _file.Save();
        }

        public string Artist
        {
            get { return _file.Tag.FirstPerformer; }
            set { _file.Tag.Performers = value == null ? new string[0] : new string[] { value }; }
        }

        public string Title
        {
            get { return _file.Tag.Title; }
            set { _file.Tag.Title = value; }
        }

        public string Album
        {
            get { return _file.Tag.Album; }
            set { _file.Tag.Album = value; }
        }

        public ID3v2Tag ID3v2Tag
        {
            get { return new ID3v2Tag((TagLib.Id3v2.Tag)_file.GetTag(TagTypes.Id3v2, true)); }
        }
    }

    public class ID3v2Tag
    {
        private ID3v2FrameCollection _frames;

        internal ID3v2Tag(TagLib.Id3v2.Tag tag)
        {
            _frames = new ID3v2FrameCollection(tag);
        }

        public ID3v2FrameCollection Frames
        {
            get { return _frames; }
        }
    }

    /// <summary>
    /// The frames of one ID3v2 tag. UnsynchedLyrics, the one frame type of the enums, is USLT.
    /// </summary>
    public class ID3v2FrameCollection
    {
        private TagLib.Id3v2.Tag _tag;

        internal ID3v2FrameCollection(TagLib.Id3v2.Tag tag)
        {
            _tag = tag;
        }

        public ID3FrameCollection GetFrames(MultipleInstanceID3v2FrameTypes frameType)
        {
            ID3FrameCollection frames = new ID3FrameCollection();
            foreach (UnsynchronisedLyricsFrame f in _tag.GetFrames<UnsynchronisedLyricsFrame>())
            {
                ID3v23UnsynchedLyricsFrame frame = new ID3v23UnsynchedLyricsFrame((TextEncodingTypes)f.TextEncoding);
                frame.UnsynchedLyrics = f.Text;
                frames.Add(frame);
            }
            return frames;
        }

        public void Remove(ID3v2FrameTypes frameType)
        {
            _tag.RemoveFrames("USLT");
        }

        public void Add(ID3v23UnsynchedLyricsFrame frame)
        {
            UnsynchronisedLyricsFrame f = new UnsynchronisedLyricsFrame(string.Empty, "eng", (StringType)frame.TextEncoding);
            f.Text = frame.UnsynchedLyrics;
            _tag.AddFrame(f);
        }
    }

    public class ID3FrameCollection : List<object>
    {
    }

    public class ID3v23UnsynchedLyricsFrame
    {
        private TextEncodingTypes _textEncoding;
        private string _unsynchedLyrics;

        public ID3v23UnsynchedLyricsFrame(TextEncodingTypes textEncoding)
        {
            _textEncoding = textEncoding;
        }

        internal TextEncodingTypes TextEncoding
        {
            get { return _textEncoding; }
        }

        public string UnsynchedLyrics
        {
            get { return _unsynchedLyrics; }
            set { _unsynchedLyrics = value; }
        }
    }
}
