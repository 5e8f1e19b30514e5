/*
 * Supplies the shared test plumbing. It finds the built console program relative to the test
 * assembly, makes temporary folders and tagged MP3 files, reads lyrics back and picks unused TCP
 * ports. Run starts the program under Mono, optionally inside a pseudo-terminal that types
 * answers, and returns its output. LyricSites, used as a class fixture, starts a Python server on
 * a free port with two lyric files. It then waits until that port accepts connections, and its
 * Proxy is passed to each run as http_proxy.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GotLyrics.Tests
{
    static class Helpers
    {
        // The test assembly lies in tests/bin/CONFIGURATION/net48.
        static readonly string Output = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Four levels up: from tests/bin/Debug/net48/, the path climbs net48, Debug, bin and tests
        /// to reach the repository root.
        /// </summary>
        public static readonly string Root = Path.GetFullPath(Path.Combine(Output, "..", "..", "..", ".."));
        /// <summary>
        /// The configuration folder name (e.g. Debug) is reused, so the tests run the program built
        /// in the same configuration.
        /// </summary>
        public static readonly string Exe = Path.Combine(Root, "GotLyricsConsole", "bin",
            new DirectoryInfo(Output).Parent.Name, "net48", "GotLyricsConsole.exe");

        public const string Song = "Paper boats on a puddle,\nsailing nowhere at all\n\nthe rain keeps them moving";

        public static string NewFolder()
        {
            // The "N" format gives 32 hex digits without hyphens, so each call gets a distinct
            // folder.
            string dir = Path.Combine(Path.GetTempPath(), "gotlyrics-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static int FreePort()
        {
            // Port 0 lets the system choose a port. The listener is stopped right away so the
            // caller can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Writes a few silent MPEG frames, then the tags through the library.
        /// </summary>
        public static string Mp3(string dir, string name, string artist, string title)
        {
            string path = Path.Combine(dir, name);
            // This creates any sub folders in the name, such as music/sub.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The buffer sets three header bytes and leaves the rest zero. It is written ten
            // times.
            byte[] frame = new byte[417];
            frame[0] = 0xFF; frame[1] = 0xFB; frame[2] = 0x90;
            using (FileStream f = File.Create(path))
                for (int i = 0; i < 10; i++)
                    f.Write(frame, 0, frame.Length);

            // Tags are written through the same context class the program uses.
            LyricGrabberContext context = new LyricGrabberContext(path);
            context.Tags.Artist = artist;
            context.Tags.Title = title;
            context.Tags.Album = "Puddles";
            context.Write();
            return path;
        }

        public static string LyricsOf(string path)
        {
            string lyrics = new LyricGrabberContext(path).Tags.UnsynchedLyrics;
            // A null result stays null. Otherwise CRLF becomes \n so the result compares against
            // Song.
            return lyrics == null ? null : lyrics.Replace("\r\n", "\n");
        }

        /// <summary>
        /// Runs GotLyricsConsole.exe under Mono in dir and returns what it printed. With keys, it runs
        /// in a terminal made by script, which types them.
        /// </summary>
        public static string Run(string proxy, string dir, string keys, params string[] args)
        {
            // Arguments are joined with spaces and no quoting.
            string command = "\"" + Exe + "\" " + string.Join(" ", args);
            // With keys, script -qc runs the command in a pseudo-terminal and discards its
            // typescript. The program then sees a terminal when it prompts.
            ProcessStartInfo start = keys == null
                ? new ProcessStartInfo("mono", command)
                : new ProcessStartInfo("script", "-qc 'mono " + command + "' /dev/null");
            start.WorkingDirectory = dir;
            start.UseShellExecute = false;
            start.RedirectStandardInput = true;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            start.EnvironmentVariables["http_proxy"] = proxy;
            using (Process p = Process.Start(start))
            {
                // Standard input is closed after the keys, so any further read sees end of input.
                p.StandardInput.Write(keys ?? "");
                p.StandardInput.Close();
                // Standard error is read asynchronously while standard output is read
                // synchronously, so neither pipe fills and blocks the child. Standard error is
                // appended unnormalized.
                var error = p.StandardError.ReadToEndAsync();
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output.Replace("\r\n", "\n") + error.Result;
            }
        }
    }

    /// <summary>
    /// The lyric sites' stand-in from stubs/lyricsites, on a free port, with two songs of one artist
    /// in its folder, the tests' song listed second.
    /// </summary>
    public class LyricSites : IDisposable
    {
        public readonly string Proxy;
        private readonly Process _process;

        public LyricSites()
        {
            string folder = Helpers.NewFolder();
            File.WriteAllText(Path.Combine(folder, "The Drips - Paper Boats.txt"), Helpers.Song);
            File.WriteAllText(Path.Combine(folder, "The Drips - A Dry Summer.txt"), "No rain at all");

            int port = Helpers.FreePort();
            _process = Process.Start(new ProcessStartInfo("python3", string.Format("\"{0}\" {1} \"{2}\"",
                Path.Combine(Helpers.Root, "stubs", "lyricsites", "lyricsites.py"), port, folder)) { UseShellExecute = false });
            Proxy = "http://127.0.0.1:" + port;
            // The loop polls up to 100 times, 100 ms apart (about 10 s), until the server accepts
            // a connection. If it never does, the constructor still returns.
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) return; }
                catch (SocketException) { Thread.Sleep(100); }
            }
        }

        public void Dispose()
        {
            // The server is killed when the test class's fixture is disposed.
            _process.Kill();
        }
    }
}
