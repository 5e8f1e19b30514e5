/*
 * Runs the console program end to end through Helpers.Run, with its HTTP proxy pointed at the
 * LyricSites server that all tests of the class share. Each test builds MP3 files in a fresh
 * temporary folder, runs the program, then checks what it printed and what ended up in the tags or
 * in files beside them. An artist and title that match the served song give a find; other titles
 * give a miss. Expected output uses \n line ends because Run normalizes standard output.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace GotLyrics.Tests
{
    /// <summary>
    /// Runs GotLyricsConsole.exe as its users do, with the lyric sites' stand-in as its HTTP proxy.
    /// </summary>
    public class ConsoleTests : IClassFixture<LyricSites>
    {
        /// <summary>
        /// These are the five grabbers expected to report. The /test run below expects exactly this
        /// many finds.
        /// </summary>
        static readonly string[] Grabbers = { "LeosLyricsGrabber", "LyrDBGrabber", "LyricsPluginGrabber", "LyricWikiGrabber", "WowLyricsGrabber" };
        private readonly string _proxy;

        public ConsoleTests(LyricSites sites)
        {
            _proxy = sites.Proxy;
        }

        string Run(string dir, params string[] args)
        {
            // No keys are given, so the program runs straight under Mono with empty standard
            // input.
            return Helpers.Run(_proxy, dir, null, args);
        }

        [Fact]
        public void Usage_and_input_mistakes()
        {
            string dir = Helpers.NewFolder();

            Assert.Contains("Usage: GotLyricsConsole (filename|directory) [options]", Run(dir, "/help"));
            Assert.Contains("Unknown argument: /x", Run(dir, "/x"));
            string output = Run(dir);
            // With no arguments, the error is printed first and the usage text follows on the next
            // line.
            Assert.Contains("No filename or starting directory given.\nUsage: GotLyricsConsole", output);
        }

        [Fact]
        public void One_file_is_tagged_with_the_first_lyrics_found()
        {
            string dir = Helpers.NewFolder();
            string path = Helpers.Mp3(dir, "song.mp3", "The Drips", "Paper Boats");

            string output = Run(dir, "song.mp3");

            // Without /test, only one grabber is expected to report a find. In the /test run
            // below, every grabber reports.
            Assert.Single(Regex.Matches(output, "has found lyrics"));
            Assert.Contains("Files tagged: 1", output);
            Assert.Equal(Helpers.Song, Helpers.LyricsOf(path));
        }

        [Fact]
        public void A_folder_and_its_sub_folders_are_tagged_and_failures_reported()
        {
            string dir = Helpers.NewFolder();
            // The lower-case artist and title must still be tagged, so lookups are expected to
            // ignore case.
            string top = Helpers.Mp3(dir, "music/a.mp3", "the drips", "paper boats");
            string sub = Helpers.Mp3(dir, "music/sub/b.mp3", "The Drips", "Paper Boats");
            Helpers.Mp3(dir, "music/c.mp3", "The Drips", "Unwritten Song");
            // This text file has an .mp3 name. It must produce an error line without stopping the
            // run, and it must not appear in the not-found list.
            File.WriteAllText(Path.Combine(dir, "music", "bad.mp3"), "not audio");

            string output = Run(dir, "music", "/recursive");

            Assert.Contains("Error occured while processing file \"music/bad.mp3\".", output);
            // The not-found list must hold only c.mp3, printed with the folder prefix exactly as
            // given on the command line.
            Assert.Contains("Could not find lyrics for the following files:\nmusic/c.mp3\nFiles tagged: 2", output);
            Assert.Equal(Helpers.Song, Helpers.LyricsOf(top));
            Assert.Equal(Helpers.Song, Helpers.LyricsOf(sub));
        }

        [Fact]
        public void Existing_lyrics_are_skipped_or_overwritten()
        {
            string dir = Helpers.NewFolder();
            string path = Helpers.Mp3(dir, "song.mp3", "The Drips", "Paper Boats");
            // Lyrics are stored directly, so the program meets a file that already has some.
            LyricGrabberContext context = new LyricGrabberContext(path);
            context.Tags.UnsynchedLyrics = "old words";
            context.Write();

            // When /skip and /force are given together, skip wins and the file is left untouched.
            Assert.Contains("Files skipped: 1", Run(dir, "song.mp3", "/skip", "/force"));
            // The program runs in a terminal that types "n" at its prompt, which keeps the old
            // lyrics.
            Assert.Contains("Files skipped: 1", Helpers.Run(_proxy, dir, "n", "song.mp3"));
            Assert.Equal("old words", Helpers.LyricsOf(path));

            // Answering "y" replaces the old lyrics.
            Assert.Contains("Files tagged: 1", Helpers.Run(_proxy, dir, "y", "song.mp3"));
            Assert.Equal(Helpers.Song, Helpers.LyricsOf(path));

            // The old lyrics are restored so that /force alone can be shown to overwrite without a
            // prompt.
            context = new LyricGrabberContext(path);
            context.Tags.UnsynchedLyrics = "old words";
            context.Write();
            Assert.Contains("Files tagged: 1", Run(dir, "song.mp3", "/force"));
            Assert.Equal(Helpers.Song, Helpers.LyricsOf(path));
        }

        [Fact]
        public void Lyrics_are_displayed_saved_or_only_tried()
        {
            string dir = Helpers.NewFolder();
            string path = Helpers.Mp3(dir, "song.mp3", "The Drips", "Paper Boats");

            string output = Run(dir, "song.mp3", "/display", "/Save");

            // Forty tildes frame the displayed lyrics. Stray carriage returns are removed before
            // matching.
            Assert.Matches("~{40}\n" + Regex.Escape(Helpers.Song) + "\n~{40}\n", output.Replace("\r", ""));
            // The saved file is named after the grabber that found the lyrics, e.g.
            // song.LyricWikiGrabber.txt.
            string grabber = Regex.Match(output, "The grabber (\\w+) has found").Groups[1].Value;
            Assert.Equal(Helpers.Song, File.ReadAllText(Path.Combine(dir, "song." + grabber + ".txt")).Replace("\r\n", "\n"));

            path = Helpers.Mp3(dir, "other.mp3", "The Drips", "Paper Boats");
            // The bytes are copied before the run to prove that /test writes nothing to the MP3.
            byte[] before = File.ReadAllBytes(path);
            output = Run(dir, "other.mp3", "/test");
            Assert.Equal(5, Regex.Matches(output, "has found lyrics").Count);
            Assert.Contains("Files tagged: 0", output);
            Assert.Equal(before, File.ReadAllBytes(path));
        }

        [Fact]
        public void Each_grabber_returns_the_lyrics_its_site_holds()
        {
            string dir = Helpers.NewFolder();
            Helpers.Mp3(dir, "song.mp3", "The Drips", "Paper Boats");
            Helpers.Mp3(dir, "missing.mp3", "The Drips", "Unwritten Song");

            // A DLL beside the program that is no .NET assembly is passed over.
            string native = Path.Combine(Path.GetDirectoryName(Helpers.Exe), "native.dll");
            File.WriteAllBytes(native, new byte[64]);
            string output;
            // Passing "." makes the printed paths start with "./". The finally block deletes the
            // DLL even when the run throws.
            try { output = Run(dir, ".", "/test", "/Save"); }
            finally { File.Delete(native); }

            foreach (string grabber in Grabbers)
            {
                Assert.Contains("The grabber " + grabber + " has found lyrics for the file \"song.mp3\".", output);
                Assert.Equal(Helpers.Song, File.ReadAllText(Path.Combine(dir, "song." + grabber + ".txt")).Replace("\r\n", "\n"));
            }
            Assert.DoesNotContain("has found lyrics for the file \"missing.mp3\"", output);
            Assert.Contains("Could not find lyrics for the following files:\n./missing.mp3\n", output);
        }

        [Fact]
        public void A_site_that_does_not_answer_disables_its_grabber()
        {
            string dir = Helpers.NewFolder();
            Helpers.Mp3(dir, "music/a.mp3", "The Drips", "Paper Boats");
            Helpers.Mp3(dir, "music/b.mp3", "The Drips", "Paper Boats");

            // Nothing listens on the free port, so every request through this proxy fails.
            string output = Helpers.Run("http://127.0.0.1:" + Helpers.FreePort(), dir, null, "music");

            foreach (string grabber in Grabbers)
                Assert.Single(Regex.Matches(output, "A web exception has occured. Disabling the grabber " + grabber + "\n"));
            // Both files must be listed as not found, in either order, and none tagged.
            Assert.Matches("Could not find lyrics for the following files:\n(music/[ab].mp3\n){2}Files tagged: 0", output);
        }
    }
}
