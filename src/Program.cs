/*
 * Console host for the Gosbust interpreter. Given one file argument, it reads the script, parses
 * and executes it once, and returns the program's result as the exit code. Without arguments it
 * runs an interactive loop: numbered lines are stored BASIC-style in mem_program and run together
 * by RUN, and any other non-command line is parsed and executed at once. For those direct lines,
 * keepState is passed to the parser. Full-program runs pass one fixed temp-folder report file to
 * the parser, and DisplayLog reads that file back.
 */
namespace Gosbust
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Resources;
    using System.Text;
    using System.Text.RegularExpressions;

    class Program
    {
        /// <summary>
        /// Stored program lines, keyed by line number and holding the text without the number. The
        /// sorted keys give RUN, LIST and RENUMBER their order, and NEW and RENUMBER replace the
        /// whole list.
        /// </summary>
        static SortedList<int, string> mem_program = new SortedList<int, string>();

        /// <summary>
        /// Returns the ret last filled by Execute, or 0 if nothing ran. With two or more arguments,
        /// only the usage line is printed.
        /// </summary>
        static int Main(string[] args)
        {
            int ret = 0;

            // The version text is the file version of the running assembly.
            string AssemblyVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;

            Console.WriteLine("Gosbust Language version " + AssemblyVersion);

            if (args.Length == 0)
            {
                Console.WriteLine();
                Console.WriteLine("To start a program from Windows, use: Gosbust.exe \"C:\\My Programs\\Hello.gosb\"");
                Console.WriteLine();
                Console.WriteLine("Console specific commands:");
                Console.WriteLine("   COMMANDS       lists all Gosbust commands.");
                Console.WriteLine("   HELP [COMMAND] displays documentation for a given command.");
                Console.WriteLine("   LOG            displays the newest compile log.");
                Console.WriteLine("   MORE           displays all console commands.");
                Console.WriteLine("   RESET          deletes the current program state.");
                Console.WriteLine("   QUIT           exit Gosbust console.");
                Console.WriteLine();

                // Kept as a delegate so the EXAMPLES command prints the same list. The names match
                // the demo case labels and the resource keys.
                Action printExamples = () => 
                {
                    Console.WriteLine("Built in examples:");
                    Console.WriteLine("   FIBONACCI");
                    Console.WriteLine("   FIZZBUZZ");
                    Console.WriteLine("   GUESS");
                    Console.WriteLine("   PRIMES");
                    Console.WriteLine();
                };
                printExamples();

                Console.Title = "Gostbust Console";

                // A single parser serves every direct line and RUN of the session, unlike file
                // mode and RunDemo, which each create their own.
                GosbustParser p = new GosbustParser();
                bool runFLang = true;
                // Passed as keepState on the next direct-mode Parse; RESET clears it for exactly
                // one parse, after which it goes back to true.
                bool keepState = true;

                // Uses the same resource base name as the generated Resources class; demo sources
                // are looked up by upper-cased name.
                ResourceManager rm = new ResourceManager("Gosbust.Properties.Resources", Assembly.GetExecutingAssembly());

                // Runs until QUIT or end of input, both of which clear runFLang.
                do
                {
                    Console.Write("Gosbust> ");
                    // Commands are matched case-insensitively below, but the trimmed original text
                    // is kept for storing program lines. The end of input counts as QUIT.
                    string line = (Console.ReadLine() ?? "QUIT").Trim();

                    // *** From here, for lower case commands ***
                    switch (line.ToLower())
                    {
                        // The labels are lower case because the switch compares the lower-cased
                        // line, so "More" and "MORE" both land here.
                        case "more":
                            Console.WriteLine();
                            Console.WriteLine("Console specific commands:");
                            Console.WriteLine("   COMMANDS       lists all Gosbust commands.");
                            Console.WriteLine("   EXAMPLES       lists all built in code samples.");
                            Console.WriteLine("   HELP [COMMAND] displays documentation for a given command.");
                            Console.WriteLine("   LIST           displays the currently loaded program.");
                            Console.WriteLine("   LOG            displays the newest compile log.");
                            Console.WriteLine("   MORE           displays all console commands.");
                            Console.WriteLine("   NEW            deletes the currently loaded program from memory.");
                            Console.WriteLine("   RENUMBER       renumbers the all lines of the currently loaded program.");
                            Console.WriteLine("   RESET          deletes the current program state.");
                            Console.WriteLine("   QUIT           exit Gosbust console.");
                            Console.WriteLine();
                            break;
                        case "examples":
                            Console.WriteLine();
                            printExamples();
                            break;
                        case "reset":
                            Console.WriteLine("State deleted.");
                            // RUN and the demos always parse with keepState false, so this flag
                            // affects only the next direct line.
                            keepState = false;
                            break;
                        case "fibonacci":
                        case "fizzbuzz":
                        case "primes":
                        case "guess":
                            // The typed name, upper-cased, is the resource key, so "fizzbuzz"
                            // loads FIZZBUZZ.
                            RunDemo(rm.GetString(line.ToUpper()));
                            break;
                        case "quit":
                            Console.WriteLine("Bye.");
                            runFLang = false;
                            break;
                        case "log":
                            DisplayLog();
                            break;
                        case "renumber":
                            {
                                var newMemProg = new SortedList<int, string>();
                                int i = 10;

                                foreach (var num in mem_program.Keys)
                                {
                                    newMemProg.Add(i, mem_program[num]);
                                    i += 10;
                                }
                                mem_program = newMemProg;
                            }
                            break;
                        case "run":
                            {
                                StringBuilder sb = new StringBuilder();
                                // The line numbers themselves are dropped; the parser sees only
                                // the statements, one per line, in key order.
                                foreach (var num in mem_program.Keys)
                                {
                                    sb.AppendLine(mem_program[num]);
                                }

                                string compileReportFilename = Path.Combine(Path.GetTempPath(), "gosbust.compile.log");

                                string WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;

                                // RUN passes keepState false and a report file, whereas direct
                                // lines pass keepState and no file.
                                if (p.Parse(sb.ToString(), false, WorkingDirectory, compileReportFilename))
                                {
                                    // Success prints no status line here.
                                    if (p.Execute(out ret))
                                    {
                                        
                                    }
                                    else
                                    {
                                        if (String.IsNullOrEmpty(p.ErrorMessage))
                                        {
                                            Console.WriteLine("Execute failed.");
                                        }
                                        else
                                        {
                                            Console.WriteLine(p.ErrorMessage);
                                        }

                                        // After an execution failure only the report path is
                                        // shown; a parse failure prints the report itself below.
                                        Console.WriteLine("Compile report: " + compileReportFilename);                                        
                                    }
                                }
                                else
                                {
                                    if (String.IsNullOrEmpty(p.ErrorMessage))
                                    {
                                        Console.WriteLine("Parse failed.");
                                    }
                                    else
                                    {
                                        Console.WriteLine(p.ErrorMessage);
                                    }

                                    DisplayLog();                                    
                                }
                            }
                            break;
                        case "list":
                            {
                                // Line numbers are drawn in dark gray, and the colour found on
                                // entry is restored before each statement.
                                var origCol = Console.ForegroundColor;

                                foreach (var num in mem_program.Keys)
                                {
                                    Console.ForegroundColor = ConsoleColor.DarkGray;
                                    Console.Write(num.ToString() + " ");
                                    Console.ForegroundColor = origCol;
                                    Console.WriteLine(mem_program[num]);
                                }
                            }
                            break;
                        case "new":
                            // Only the stored lines are dropped; keepState and the parser are left
                            // as they are.
                            mem_program = new SortedList<int, string>();
                            break;
                        case "commands":
                            {
                                StringBuilder sb = new StringBuilder();
                                // Builds one heading per category in sorted order, each followed
                                // by that category's command names, sorted and indented, such as "
                                // CMD1 CMD2". The final Trim drops the trailing newline.
                                foreach (var cat in CommandFactory.InstructionDummies.GroupBy(c => c.GetCategory()).OrderBy(g => g.Key).Select(g => new { Category = g.Key }))
                                {
                                    sb.AppendLine(cat.Category);

                                    StringBuilder sub = new StringBuilder();
                                    sub.Append("  ");
                                    CommandFactory.InstructionDummies.Where(c => c.GetCategory() == cat.Category).OrderBy(c => c.CommandName).ToList().ForEach(c =>
                                        sub.Append(" " + c.CommandName));
                                    sb.AppendLine(sub.ToString());
                                }

                                Console.WriteLine(sb.ToString().Trim());
                            }
                            break;
                        // A bare HELP only prints usage; "HELP name" contains a space and falls
                        // through to the default branch.
                        case "help":
                            Console.WriteLine("Use:     HELP [Command name]");
                            Console.WriteLine("Example: HELP LETI");
                            break;
                        default:

                            if (line.ToLower().StartsWith("help "))
                            {
                                // Only the last space-separated word is looked up, so "HELP A B"
                                // shows B, and empty items from repeated spaces are not used.
                                string[] wordlst = line.Split(new char[] { ' ' });
                                if (wordlst.Length > 1)
                                {
                                    string arg1 = wordlst[wordlst.Length - 1].Trim();

                                    // The lookup always receives the upper-cased name.
                                    var i = CommandFactory.GetCommandFromKeywordMatch(arg1.ToUpper());
                                    if (i != null)
                                    {
                                        Console.WriteLine(String.Format("{0} ({1})", i.CommandName, i.GetCategory()));
                                        Console.WriteLine(i.GetDoc());
                                    }
                                    else
                                    {
                                        Console.WriteLine("Unknown command: " + arg1.ToUpper());
                                    }
                                }
                                else
                                {
                                    Console.WriteLine("Parse failed.");
                                }
                            }
                            else
                            {
                                // *** Check for BASIC-style line inputs ***
                                if (Regex.IsMatch(line, "^([0-9]+)$|^([0-9]+\\s.*)$"))
                                {
                                    // *** Send to program memory ***
                                    SendToMemory(line);
                                }
                                else
                                {
                                    // Blank input is ignored, and keepState stays as it is.
                                    if (line.Length > 0)
                                    {
                                        string WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;

                                        // No report file name is passed for direct lines.
                                        if (p.Parse(line, keepState, WorkingDirectory, null))
                                        {
                                            if (p.Execute(out ret))
                                            {
                                                // A zero result prints plain "Ok."; any other value
                                                // is appended, such as "Ok. Result: 3".
                                                Console.WriteLine(ret == 0 ? "Ok." : string.Format("Ok. Result: {0}", ret));
                                            }
                                            else
                                            {
                                                if (String.IsNullOrEmpty(p.ErrorMessage))
                                                {
                                                    Console.WriteLine("Execute failed.");
                                                }
                                                else
                                                {
                                                    Console.WriteLine(p.ErrorMessage);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (String.IsNullOrEmpty(p.ErrorMessage))
                                            {
                                                Console.WriteLine("Parse failed.");
                                            }
                                            else
                                            {
                                                Console.WriteLine(p.ErrorMessage);
                                            }
                                        }

                                        keepState = true;
                                    }
                                }
                            }
                            break;
                    }

                } while (runFLang);
            }
            else if (args.Length == 1)
            {
                Console.Title = String.Format("Gosbust.exe \"{0}\"", args[0].Trim());

                string compileReportFilename = Path.Combine(Path.GetTempPath(), "gosbust.compile.log");

                string source = "";
                // GetSource returns false both for a missing file and for a read error, and both
                // cases print the same message.
                if (GetSource(args[0], out source))
                {
                    GosbustParser p = new GosbustParser();

                    FileInfo info = new FileInfo(args[0]);
                    // The script's own directory is the working directory here, whereas console
                    // runs use the executable's base directory.
                    string WorkingDirectory = info.DirectoryName;

                    if (p.Parse(source, false,WorkingDirectory, compileReportFilename))
                    {
                        if (p.Execute(out ret))
                        {
                            
                        }
                        else
                        {
                            if(String.IsNullOrEmpty(p.ErrorMessage))
                            {
                                Console.WriteLine("Execute failed.");
                            }
                            else
                            {
                                Console.WriteLine(p.ErrorMessage);
                            }
                            Console.WriteLine("Compile report: " + compileReportFilename);                            
                        }
                    }
                    else
                    {
                        if (String.IsNullOrEmpty(p.ErrorMessage))
                        {
                            Console.WriteLine("Parse failed.");
                        }
                        else
                        {
                            Console.WriteLine(p.ErrorMessage);
                        }

                        DisplayLog();                        
                    }
                }
                else
                {
                    Console.WriteLine("Could not read file: " + args[0]);
                }                
            }
            else
            {
                Console.WriteLine("Usage: FLang.exe \"filename\"");
            }

            return ret;
        }

        /// <summary>
        /// Returns true only when the file exists and is read to the end through a UTF-8 reader.
        /// Any exception is swallowed, and source stays empty.
        /// </summary>
        static bool GetSource(string filename, out string source)
        {
            source = "";
            try
            {
                if (File.Exists(filename))
                {
                    using (StreamReader sr = new StreamReader(filename, Encoding.UTF8))
                    {
                        source = sr.ReadToEnd();
                    }

                    return true;
                }
            }
            catch
            {
                
            }
            return false;
        }

        /// <summary>
        /// Shows a demo's source and runs it only if the answer starts with "y" in either case; end
        /// of input counts as no. It uses its own parser, so the console session's parser is not
        /// involved.
        /// </summary>
        static void RunDemo(string Code)
        {
            Console.WriteLine();
            Console.WriteLine(Code);
            Console.WriteLine();

            Console.Write("Run this? (Y/N) ");
            if ((Console.ReadLine() ?? "").Trim().ToLower().StartsWith("y"))
            {
                string compileReportFilename = Path.Combine(Path.GetTempPath(), "gosbust.compile.log");

                string WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;

                GosbustParser p = new GosbustParser();

                if (p.Parse(Code, false, WorkingDirectory,compileReportFilename))
                {
                    int ret = 0;

                    if (p.Execute(out ret))
                    {
                        // A zero result prints only a blank line; either way the user is pointed
                        // to LOG.
                        if(ret != 0)
                            Console.WriteLine("Result: " + ret.ToString());
                        else
                            Console.WriteLine();

                        Console.WriteLine("Type LOG for compile log.");
                    }
                    else
                    {
                        if (String.IsNullOrEmpty(p.ErrorMessage))
                        {
                            Console.WriteLine("Execute failed.");
                        }
                        else
                        {
                            Console.WriteLine(p.ErrorMessage);
                        }
                        
                        Console.WriteLine("Compile report: " + compileReportFilename);
                    }
                }
                else
                {
                    if (String.IsNullOrEmpty(p.ErrorMessage))
                    {
                        Console.WriteLine("Parse failed.");
                    }
                    else
                    {
                        Console.WriteLine(p.ErrorMessage);
                    }
                    
                    // Unlike RUN and file mode, a parse failure here only prints the report path,
                    // not the report itself.
                    Console.WriteLine("Compile report: " + compileReportFilename);
                }
            }
        }

        /// <summary>
        /// Reads the fixed temp-folder report file that RUN, RunDemo and file mode pass to Parse,
        /// headed by its last write time. Any I/O error prints a short message instead of throwing.
        /// </summary>
        static void DisplayLog()
        {
            string compileReportFilename = Path.Combine(Path.GetTempPath(), "gosbust.compile.log");

            try
            {
                FileInfo info = new FileInfo(compileReportFilename);
                if (info.Exists)
                {
                    Console.WriteLine("Compiled at {0} {1}.", info.LastWriteTime.ToShortDateString(), info.LastWriteTime.ToLongTimeString());

                    using (StreamReader sr = new StreamReader(compileReportFilename, Encoding.UTF8))
                    {
                        Console.Write(sr.ReadToEnd());
                    }
                }
                else
                {
                    Console.WriteLine("Compile report unavailable.");
                }
            }
            catch
            {
                Console.WriteLine("Failed to display compile log.");
            }
        }

        /// <summary>
        /// Stores or deletes one numbered line. For example, "10  PRINT   x" is stored under key 10
        /// as "PRINT x", and whitespace inside quotes is collapsed the same way. A number too large
        /// for int fails TryParse, and the line is silently dropped.
        /// </summary>
        static void SendToMemory(string cmd)
        {
            // Splitting on whitespace runs collapses them in the rebuild below.
            var words = Regex.Split(cmd, @"\s+");

            if (words.Length > 1)
            {
                int num = 0;
                if (Int32.TryParse(words[0], out num))
                {
                    // SortedList.Add throws on a duplicate key, so an existing line with this
                    // number is removed first, which makes a new line replace the old one.
                    if (mem_program.ContainsKey(num))
                        mem_program.Remove(num);

                    StringBuilder sb = new StringBuilder();

                    for (int i = 1; i < words.Length; i++)
                    {
                        sb.Append(words[i].Trim() + " ");
                    }

                    mem_program.Add(num, sb.ToString().Trim());
                }
            }
            else if (words.Length == 1)
            {
                // A bare number deletes that line; a number that is not stored is ignored.
                int num = 0;
                if (Int32.TryParse(words[0], out num))
                {
                    if (mem_program.ContainsKey(num))
                        mem_program.Remove(num);
                }
            }
        }
    }
}
