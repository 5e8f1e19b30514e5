/*
 * A console front end that fills static switch flags and the target path from the arguments,
 * attaches handlers to the shared UltraGrabber's events, runs it, and then prints which files got
 * no lyrics along with the tagged and skipped counts. The work on each file happens inside the
 * handlers, which UltraGrabber calls during Execute. The begin handler can mark a file as skipped
 * when it already has lyrics. The lyrics-found handler prints or saves the text and, in test mode,
 * asks for more grabbers to run. The end handler writes the first result into the tag. The error
 * handlers log the problem and set Continue so the run goes on.
 */
using System;
using GotLyrics;
using System.IO;
using System.Reflection;
using System.Net;
using System.Collections.Generic;

namespace GotLyrics_Console
{
    class Program
    {
        /// <summary>
        /// The one engine for the whole run: ParseArguments sets its Filename and Recursive,
        /// RegisterEvents attaches the handlers, and Main calls Execute.
        /// </summary>
        private static UltraGrabber _ultraGrabber = new UltraGrabber();
        /// <summary>
        /// Switch flags stay false until their switch appears, and only ParseArguments sets them;
        /// the event handlers read them during Execute.
        /// </summary>
        private static bool _skip;
        private static bool _force;
        private static bool _display;
        private static bool _test;
        private static bool _saveLyricsToTextFile;
        /// <summary>
        /// Incremented only by the begin handler when a file ends up skipped; _taggedCount is
        /// incremented only when the end handler writes a tag, so it stays 0 under /test.
        /// </summary>
        private static int _skippedCount;
        private static int _taggedCount;
        /// <summary>
        /// Collected by the end handler for the listing printed after Execute returns.
        /// </summary>
        private static List<string> _noLyricsFilenames = new List<string>();

        static void Main(string[] args)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            string appName = assembly.GetName().Name;
            string appVersion = Common.GetAssemblyFileVersion(assembly);
            Console.WriteLine("{0} v{1}", appName, appVersion);

            // False after /h or an unknown switch, in which case nothing runs and no summary is
            // printed.
            if (ParseArguments(args))
            {
                // Handlers must be attached before Execute; events raised without them go unseen
                // and the counters stay at zero.
                RegisterEvents();

                try
                {
                    _ultraGrabber.Execute();

                    Console.WriteLine("-------------------------------------------------------------------------------");

                    if (_noLyricsFilenames.Count > 0)
                    {
                        Console.WriteLine("Could not find lyrics for the following files:");
                        foreach (string filename in _noLyricsFilenames)
                        {
                            Console.WriteLine(filename);
                        }
                    }

                    Console.WriteLine("Files tagged: " + _taggedCount);
                    Console.WriteLine("Files skipped: " + _skippedCount);

                    Console.WriteLine("Done.");
                }
                catch (ValidationException ex)
                {
                    Console.WriteLine(ex.Message);
                    DisplayUsage();
                }
            }
        }

        /// <summary>
        /// ProcessFileBegin is routed to UltraGrabber_ProcessFile; every other event goes to the
        /// handler that matches its name.
        /// </summary>
        private static void RegisterEvents()
        {
            _ultraGrabber.ScanDirectory += new EventHandler<ScanDirectoryEventArgs>(UltraGrabber_ScanDirectory);
            _ultraGrabber.ProcessFileBegin += new EventHandler<ProcessFileEventArgs>(UltraGrabber_ProcessFile);
            _ultraGrabber.ProcessFileEnd += new EventHandler<ProcessFileEventArgs>(UltraGrabber_ProcessFileEnd);
            _ultraGrabber.ProcessFileError += new EventHandler<ProcessFileErrorEventArgs>(UltraGrabber_ProcessFileError);
            _ultraGrabber.ExecutingGrabber += new EventHandler<ExecutingGrabberEventArgs>(UltraGrabber_ExecutingGrabber);
            _ultraGrabber.GrabberError += new EventHandler<GrabberErrorEventArgs>(UltraGrabber_GrabberError);
            _ultraGrabber.LyricsFound += new EventHandler<LyricsFoundEventArgs>(UltraGrabber_LyricsFound);
        }

        private static void UltraGrabber_ExecutingGrabber(object sender, ExecutingGrabberEventArgs e)
        {
            Console.WriteLine("Executing " + e.LyricGrabber.Name + " for " + e.Context.Filename + ".");
        }

        /// <summary>
        /// Runs after the grabbers for a file finish. An empty Lyrics list records the file as
        /// missing; otherwise only Lyrics[0] is tagged, even when /test let several grabbers add
        /// results. In test mode nothing is written and nothing is counted.
        /// </summary>
        private static void UltraGrabber_ProcessFileEnd(object sender, ProcessFileEventArgs e)
        {
            if (e.Context.Lyrics.Count == 0)
            {
                Console.WriteLine("!! Could not find lyrics for the file \"" + e.Context.Filename + "\" !!");
                _noLyricsFilenames.Add(e.Context.Filename);
            }
            else
            {
                if (!_test)
                {
                    Console.WriteLine("\nTagging lyrics to \"" + e.Context.Filename + "\" ...\n");
                    e.Context.Tags.UnsynchedLyrics = e.Context.Lyrics[0].Lyrics;
                    e.Context.Write();
                    _taggedCount++;
                }
            }
        }

        /// <summary>
        /// Raised for each grabber that returns lyrics, so under /test a single file can pass
        /// through here several times.
        /// </summary>
        private static void UltraGrabber_LyricsFound(object sender, LyricsFoundEventArgs e)
        {
            Console.WriteLine("The grabber " + e.LyricGrabber.Name + " has found lyrics for the file \"" + Path.GetFileName(e.Context.Filename) + "\".");

            if (_display)
            {
                Console.WriteLine("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
                Console.WriteLine(e.Lyrics);
                Console.WriteLine("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~");
            }

            if (_saveLyricsToTextFile)
            {
                // For example, C:\Music\song.mp3 found by a grabber named X gives song.X.txt,
                // which the next step places back in C:\Music.
                string lyricsFilename = string.Format("{0}.{1}.txt",
                    Path.GetFileNameWithoutExtension(e.Context.Filename),
                    e.LyricGrabber.Name);
                lyricsFilename = Path.Combine(Path.GetDirectoryName(e.Context.Filename),
                    lyricsFilename);

                Console.WriteLine("Saving lyrics to \"" + lyricsFilename + "\" ...");

                if (_saveLyricsToTextFile)
                {
                    // File.CreateText replaces any text file that already has this name.
                    using (StreamWriter writer = File.CreateText(lyricsFilename))
                    {
                        writer.Write(e.Lyrics);
                    }
                }
            }

            // Outside test mode Continue is left as the engine passed it in; under /test it is set
            // so that later grabbers still run for this file.
            if (_test)
            {
                e.Continue = true;
            }
        }

        private static void UltraGrabber_GrabberError(object sender, GrabberErrorEventArgs e)
        {
            // Exact type comparison: only a plain WebException disables the grabber, and a type
            // derived from WebException takes the generic branch.
            if (e.Exception.GetType() == typeof(WebException))
            {
                Console.WriteLine("A web exception has occured. Disabling the grabber " + e.LyricGrabber.Name);
                e.LyricGrabber.Enabled = false;
            }
            else
            {
                Console.WriteLine("An error has occured while executing grabber " + e.LyricGrabber.Name);
            }

            // Set in both branches, so a failing grabber never stops the run.
            e.Continue = true;
        }

        /// <summary>
        /// Prints the full exception text, stack trace included, then sets Continue so the
        /// remaining files are still processed.
        /// </summary>
        private static void  UltraGrabber_ProcessFileError(object sender, ProcessFileErrorEventArgs e)
        {
 	        Console.WriteLine("Error occured while processing file \"" + e.Filename + "\".");
            Console.WriteLine(e.Exception.ToString());

            e.Continue = true;
        }

        /// <summary>
        /// Acts only when the file already has unsynchronized lyrics. /skip takes precedence over
        /// /force. With /force alone, SkipFile is not set and the lyrics will be overwritten. With
        /// neither switch, the user is asked.
        /// </summary>
        private static void  UltraGrabber_ProcessFile(object sender, ProcessFileEventArgs e)
        {
            Console.WriteLine("Processing file \"" + Path.GetFileName(e.Context.Filename) + "\"");

            if (!string.IsNullOrEmpty(e.Context.Tags.UnsynchedLyrics))
            {
                Console.WriteLine("File already contains lyrics.");

                if (_skip)
                {
                    e.SkipFile = true;
                }
                else if (!_force)
                {
                    Console.Write("Overwrite? ");
                    ConsoleKeyInfo consoleKey = Console.ReadKey();
                    Console.Write("\n");

                    // Only a lowercase 'y' confirms; 'Y' or any other key skips the file.
                    if (consoleKey.KeyChar != 'y')
                    {
                        e.SkipFile = true;
                    }
                }

                // Checked after both branches so that skips from /skip and from a declined prompt
                // are printed and counted the same way.
                if (e.SkipFile)
                {
                    Console.WriteLine("Skipping.");
                    _skippedCount++;
                }   
            }
        }

        private static void UltraGrabber_ScanDirectory(object sender, ScanDirectoryEventArgs e)
        {
            Console.WriteLine("Scanning directory \"" + e.Directory + "\".");
        }

        /// <summary>
        /// Switches are matched by their second character alone and are case sensitive, so "/s",
        /// "/skip" and "/sx" all mean skip, while "/S" and "/Save" mean save. No check is made here
        /// that a path was given.
        /// </summary>
        private static bool ParseArguments(string[] args)
        {
            foreach (string arg in args)
            {
                // An empty argument counts as a path, and a bare "/" as an unknown argument.
                if (arg.Length > 0 && arg[0] == '/')
                {
                    // A bare "/" maps to a space, which reaches the default branch.
                    switch (arg.Length > 1 ? arg[1] : ' ')
                    {
                        case 'h': // help
                            DisplayUsage();
                            return false;

                        case 's': // skip
                            _skip = true;
                            break;

                        case 'S': // save
                            _saveLyricsToTextFile = true;
                            break;

                        case 'f': // force
                            _force = true;
                            break;

                        case 'd': // display
                            _display = true;
                            break;

                        case 'r': // recursive
                            _ultraGrabber.Recursive = true;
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
                    // Quotes and spaces are trimmed from both ends; separators stay, so share
                    // paths and drive roots keep their meaning. With several paths given, the
                    // last one wins.
                    _ultraGrabber.Filename = arg.Trim(new char[] {'\"', ' '});
                }
            }

            return true;
        }

        /// <summary>
        /// Lists the switches by full name, although parsing only looks at the letter after the
        /// slash.
        /// </summary>
        private static void DisplayUsage()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            string appName = assembly.GetName().Name;

            Console.WriteLine("Usage: {0} (filename|directory) [options]", appName);
            Console.WriteLine("/help        Help!");
            Console.WriteLine("/skip        Skip files which already have lyrics.");
            Console.WriteLine("/force       No prompt for overwriting existing lyrics.");
            Console.WriteLine("/display     Display the found lyrics.");
            Console.WriteLine("/recursive   Updates all files beneath the given directory.");
            Console.WriteLine("/test        Turn on testing. Will not save the lyrics and will continue");
            Console.WriteLine("             executing grabber plugins even when lyrics has been found.");
            Console.WriteLine("/Save        Save the found lyrics in text files.");
        }
    }
}
