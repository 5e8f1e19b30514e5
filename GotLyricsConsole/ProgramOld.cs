/*
 * Performs the same lyrics tagging without UltraGrabber. ParseArguments sets the flags, decides
 * whether the path is an existing directory, and loads the grabbers into a static array; _Main
 * then sends the path either to ScanDirectory or straight to GetLyrics. GetLyrics reads the file's
 * tags, applies the skip, force and prompt rules, and tries each enabled grabber in array order
 * until one returns text, or tries them all under /test. It then prints and saves the result and
 * writes it into the tag.
 */
using System;
using System.Reflection;
using GotLyrics;
using System.IO;

namespace GotLyrics_Console
{
    class ProgramOld
    {
        private static string _filename;
        private static bool _isDirectory;
        private static bool _skip;
        private static bool _force;
        private static bool _display;
        private static bool _recursive;
        private static bool _test;
        private static bool _save;
        /// <summary>
        /// Filled once by ParseArguments, which returns false when it is null or empty, so
        /// GetLyrics never iterates a null array.
        /// </summary>
        private static ILyricGrabber[] _lyricGrabbers;

        /// <summary>
        /// ParseArguments must run first because it sets _filename, _isDirectory and
        /// _lyricGrabbers, which the calls below depend on.
        /// </summary>
        static void _Main(string[] args)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            string appName = assembly.GetName().Name;
            string appVersion = Common.GetAssemblyFileVersion(assembly);
            Console.WriteLine("{0} v{1}", appName, appVersion);

            if (ParseArguments(args))
            {
                if (_isDirectory)
                {
                    ScanDirectory(_filename);
                }
                else
                {
                    GetLyrics(_filename);
                }
            }
        }

        /// <summary>
        /// Only *.mp3 files are processed. Each directory's files are handled before its
        /// subdirectories, and with /recursive the walk goes depth first.
        /// </summary>
        private static void ScanDirectory(string directory)
        {
            Console.WriteLine("Scanning directory \"" + directory + "\" ...");

            string[] files = Directory.GetFiles(directory, "*.mp3");
            foreach (string file in files)
            {
                GetLyrics(file);
            }

            if (_recursive)
            {
                string[] dirs = Directory.GetDirectories(directory);
                foreach (string dir in dirs)
                {
                    ScanDirectory(dir);
                }
            }
        }

        /// <summary>
        /// Each file gets a fresh context. Grabbers keep their Enabled state between calls, so a
        /// grabber disabled by a web error stays off for the remaining files.
        /// </summary>
        private static void GetLyrics(string file)
        {
            Console.WriteLine("Processing \"" + file + "\" ...");
            LyricGrabberContext context = new LyricGrabberContext(file);

            if (!string.IsNullOrEmpty(context.Tags.UnsynchedLyrics))
            {
                Console.WriteLine("File already contains lyrics.");

                // /skip returns without printing "Skipping.", while a declined prompt prints it.
                if (_skip)
                {
                    return;
                }

                if (!_force)
                {
                    Console.Write("Overwrite? ");
                    ConsoleKeyInfo consoleKey = Console.ReadKey();
                    Console.Write("\n");

                    if (consoleKey.KeyChar != 'y')
                    {
                        Console.WriteLine("Skipping.");
                        return;
                    }
                }
            }

            // Holds the most recent grabber's return value, so under /test a later grabber that
            // returns nothing overwrites an earlier hit. lyricsFilename stays set once any grabber
            // has found text.
            string lyrics = null;
            string lyricsFilename = null;

            foreach (ILyricGrabber grabber in _lyricGrabbers)
            {
                if (grabber.Enabled)
                {
                    Console.WriteLine("Checking for lyrics on " + grabber.WebSiteUrl);

                    try
                    {
                        // A WebException disables this grabber and any other exception only moves
                        // on to the next one; in both cases lyrics keeps its previous value.
                        lyrics = grabber.Execute(context);
                    }
                    catch (System.Net.WebException webEx)
                    {
                        Console.WriteLine("The following web exception has occured:\n" + webEx.ToString());
                        Console.WriteLine("\nDisabling current grabber.");
                        grabber.Enabled = false;
                        continue;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Error occured while grabbing lyric:\n" + ex.ToString());
                        continue;
                    }

                    if (!string.IsNullOrEmpty(lyrics))
                    {
                        // Named after the grabber's type, not its URL: song.mp3 with a grabber
                        // class Foo gives song.Foo.txt in the same directory.
                        lyricsFilename = string.Format("{0}.{1}.txt",
                            Path.GetFileNameWithoutExtension(file), grabber.GetType().Name);
                        lyricsFilename = Path.Combine(Path.GetDirectoryName(file), lyricsFilename);

                        // Without /test the first hit ends the loop, and output happens once after
                        // it; under /test each hit is displayed and saved right here, and the loop
                        // goes on.
                        if (!_test)
                        {
                            break;
                        }
                        else
                        {
                            Console.WriteLine("Found lyrics.");

                            if (_display)
                            {
                                Console.WriteLine("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
                                Console.WriteLine(lyrics);
                                Console.WriteLine("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
                            }

                            if (_save)
                            {
                                using (StreamWriter writer = File.CreateText(lyricsFilename))
                                {
                                    writer.Write(lyrics);
                                }
                            }
                        }
                    }
                }
            }

            // Test runs never get past this check, so the tag is written only outside test mode
            // and only when the last grabber tried returned text.
            if (!string.IsNullOrEmpty(lyrics) && !_test)
            {
                Console.WriteLine("Found lyrics.");

                if (_display)
                {
                    Console.WriteLine("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
                    Console.WriteLine(lyrics);
                    Console.WriteLine("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
                }

                if (_save)
                {
                    using (StreamWriter writer = File.CreateText(lyricsFilename))
                    {
                        writer.Write(lyrics);
                    }
                }

                context.Tags.UnsynchedLyrics = lyrics;
                if (!_test)
                {
                    Console.WriteLine("Saving file.");
                    context.Write();
                }
            }
            else if (lyricsFilename == null)
            {
                Console.WriteLine("No lyrics found!");
            }
        }

        /// <summary>
        /// Unlike the switch handling, the path is required here. Its type is decided up front, and
        /// the grabbers are loaded before any file is touched, so a run with no grabbers stops
        /// before scanning.
        /// </summary>
        private static bool ParseArguments(string[] args)
        {
            foreach (string arg in args)
            {
                if (arg.Length > 0 && arg[0] == '/')
                {
                    switch (arg.Length > 1 ? arg[1] : ' ')
                    {
                        case 'h': // help
                            DisplayUsage();
                            return false;

                        case 's': // skip
                            _skip = true;
                            break;

                        case 'S': // save
                            _save = true;
                            break;

                        case 'f': // force
                            _force = true;
                            break;

                        case 'd': // display
                            _display = true;
                            break;

                        case 'r': // recursive
                            _recursive = true;
                            break;

                        case 't': // test
                            _test = true;
                            break;

                        default:
                            Console.WriteLine("Unknown argument: " + arg);
                            return false;
                    }
                }
                else
                {
                    _filename = arg.Trim(new char[] {'\"', ' '});
                }
            }

            if (string.IsNullOrEmpty(_filename))
            {
                Console.WriteLine("No input file given.\n");
                DisplayUsage();
                return false;
            }

            // Any path that is not an existing directory, including one that does not exist, is
            // treated as a file and handed to GetLyrics.
            _isDirectory = Directory.Exists(_filename);
            if (_isDirectory)
            {
                Console.WriteLine("\"" + _filename + "\" is a directory.");
            }

            Console.WriteLine("Looking for LyricGrabbers ...");
            _lyricGrabbers = Common.GetLyricGrabbers();
            if (_lyricGrabbers == null || _lyricGrabbers.Length == 0)
            {
                Console.WriteLine("No LyricGrabbers found.");
                return false;
            }

            foreach (ILyricGrabber grabber in _lyricGrabbers)
            {
                // Shows each loaded grabber's class name, which is also the name used in saved
                // text files, next to its web site.
                Console.WriteLine(grabber.GetType().Name + " (" + grabber.WebSiteUrl + ")");
            }

            return true;
        }

        private static void DisplayUsage()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            string appName = assembly.GetName().Name;

            Console.WriteLine("Usage: {0} (filename|directory) [options]", appName);
            Console.WriteLine("/help        Help!");
            Console.WriteLine("/skip        Skip files which already have lyrics.");
            Console.WriteLine("/force       No prompt for overwriting existing lyrics.");
            Console.WriteLine("/display     Display the found lyric.");
            Console.WriteLine("/recursive   Updates all files beneath the given directory.");
            Console.WriteLine("/test        Turn on testing. Will not save the lyrics and will continue");
            Console.WriteLine("             executing grabber plugins even when a lyric has been found.");
            Console.WriteLine("/Save        Save the found lyrics in text files.");
        }
    }
}
