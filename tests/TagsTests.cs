/*
 * Checks the Tags wrapper of LyricGrabberContext directly against files made by Helpers.Mp3. It
 * covers reading artist, title and album, writing lyrics, the error for a file that isn't MP3, and
 * MinifyString.
 */
using System;
using System.IO;
using Xunit;

namespace GotLyrics.Tests
{
    public class TagsTests
    {
        [Fact]
        public void Tags_are_read_and_lyrics_written_back_as_one_frame()
        {
            string path = Helpers.Mp3(Helpers.NewFolder(), "song.mp3", "The Drips", "Paper Boats");

            LyricGrabberContext context = new LyricGrabberContext(path);
            Assert.Equal("The Drips", context.Tags.Artist);
            Assert.Equal("Paper Boats", context.Tags.Title);
            Assert.Equal("Puddles", context.Tags.Album);
            Assert.Null(context.Tags.UnsynchedLyrics);

            context.Tags.UnsynchedLyrics = "first words";
            // Two sets before one Write must leave a single value, the last one. The Cyrillic text
            // checks that non-Latin characters survive.
            context.Tags.UnsynchedLyrics = "second words, вторые слова";
            context.Write();
            Assert.Equal("second words, вторые слова", Helpers.LyricsOf(path));

            context = new LyricGrabberContext(path);
            // An empty string is expected to remove the lyrics, so they read back as null.
            context.Tags.UnsynchedLyrics = "";
            context.Write();
            Assert.Null(Helpers.LyricsOf(path));
        }

        [Fact]
        public void A_file_that_is_not_mp3_audio_is_named_in_the_error()
        {
            string path = Path.Combine(Helpers.NewFolder(), "notes.mp3");
            File.WriteAllText(path, "not audio");

            ApplicationException ex = Assert.Throws<ApplicationException>(() => new LyricGrabberContext(path));
            // The message must quote the failing path.
            Assert.Contains("\"" + path + "\"", ex.Message);
        }

        [Fact]
        public void MinifyString_keeps_the_trimmed_lines_alone()
        {
            Tags tags = new LyricGrabberContext(Helpers.Mp3(Helpers.NewFolder(), "song.mp3", "A", "B")).Tags;
            string nl = Environment.NewLine;

            // Each line is trimmed, blank lines are dropped and every kept line ends with NewLine.
            // For example, "  one line \t", "", "\ttwo", "   " and " three  " give one line, two
            // and three.
            Assert.Equal("one line" + nl + "two" + nl + "three" + nl,
                tags.MinifyString("  one line \t\r\n\r\n\ttwo\n   \n three  "));
        }
    }
}
