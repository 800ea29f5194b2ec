/*
 * Drives the program as a user would, both as a script runner given a file argument and as an
 * interactive console fed typed lines, and checks the captured text and exit codes. The tests
 * cover quit values, start-up and run failures, direct-mode state, numbered program memory, the
 * built-in examples, help texts and the compile log. The last test starts the built program in a
 * child process under the script command, because the Escape key must arrive through a real
 * terminal rather than the redirected console reader.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Gosbust.Tests
{
    /// <summary>
    /// Starting the program and the console commands (jobs 1 to 9).
    /// </summary>
    public class ConsoleTests
    {
        [Fact]
        public void ScriptFileRunsAndReturnsQuitValue()
        {
            int exitCode;
            // QUIT A ends the script with A's value 7 as the exit code, so the last print never
            // runs.
            string output = Interpreter.Script("<<\"hello\" 7>>A QUIT A <<\"not reached\"", out exitCode);

            Assert.Equal("hello\n", output);
            Assert.Equal(7, exitCode);
        }

        [Fact]
        public void ScriptFileReportsItsFailures()
        {
            int exitCode;
            // A single argument is read as a script file, while two arguments produce the usage
            // text instead.
            Assert.Contains("Could not read file: nothing.gosb", Interpreter.Start("", new[] { "nothing.gosb" }, out exitCode));
            Assert.Contains("Usage: ", Interpreter.Start("", new[] { "a", "b" }, out exitCode));

            string parseFailure = Interpreter.Script("<<1 NOTAWORD");
            Assert.StartsWith("Parse failed.\nCompiled at ", parseFailure);
            // Even when parsing fails, the compile report lists what was compiled before the
            // unknown word, here the GETI for <<1.
            Assert.EndsWith("00000: GETI 1\n", parseFailure);

            string runFailure = Interpreter.Script("<<1 <<A", out exitCode);
            // Output printed before a runtime failure is kept, the message is followed by the
            // compile log path in the temp folder, and the exit code stays 0.
            Assert.Equal("1\nUndeclared integer: A\nCompile report: " + Path.Combine(Path.GetTempPath(), "gosbust.compile.log") + "\n", runFailure);
            Assert.Equal(0, exitCode);
        }

        [Fact]
        public void ConsoleStartsWithBannerAndEndsWithQuit()
        {
            string output = Interpreter.Console("quit");

            Assert.Contains("Console specific commands:\n   COMMANDS ", output);
            Assert.Contains("Built in examples:\n   FIBONACCI\n   FIZZBUZZ\n   GUESS\n   PRIMES\n", output);
            Assert.EndsWith("Gosbust> Bye.\n", output);
        }

        [Fact]
        public void DirectModeKeepsStateUntilReset()
        {
            string output = Interpreter.Console("4>>A", "A++", "<<A", "QUIT A", "RESET", "<<A", "QUIT");

            // Buffers survive between direct lines: A goes from 4 to 5, QUIT A in the console only
            // reports "Result: 5" without leaving, and RESET clears A so reading it fails.
            Assert.Contains("Gosbust> Ok.\nGosbust> Ok.\nGosbust> 5\nOk.\nGosbust> Ok. Result: 5\nGosbust> State deleted.\nGosbust> Undeclared integer: A\nGosbust> Bye.", output);
        }

        [Fact]
        public void ProgramMemoryStoresListsRenumbersAndRuns()
        {
            string output = Interpreter.Console("NEW", "20 <<B", "10   PUTI   7 B", "30 <<C", "30", "5 <<\"x\"",
                "LIST", "RENUMBER", "LIST", "RUN", "NEW", "LIST", "RUN", "QUIT");

            Assert.Contains("5 <<\"x\"\n10 PUTI 7 B\n20 <<B\nGosbust> Gosbust> 10 <<\"x\"\n20 PUTI 7 B\n30 <<B\nGosbust> x\n7\nGosbust> Gosbust> Gosbust> Nothing to execute.\n", output);
        }

        [Fact]
        public void ExamplesPrintTheirProgramAndRunOnYes()
        {
            // Example names are matched in any case, and y, Y and yes all run the program while n
            // does not. For GUESS, "ten" is rejected, 0 is too low, 101 is too high, and then 1 to
            // 100 are typed so that one of them must be right.
            string output = Interpreter.Console("EXAMPLES", "fibonacci", "y", "FizzBuzz", "Y", "PRIMES", "yes", "PRIMES", "n", "GUESS", "y", "ten", "0", "101",
                string.Join("\n", Enumerable.Range(1, 100)), "QUIT");

            Assert.Contains("Gosbust> \nBuilt in examples:", output);
            Assert.Contains("next:\n  <<A\n", output);
            Assert.Contains("Run this? (Y/N) 0\n1\n1\n2\n3\n5\n8\n13\n", output);
            Assert.Contains("\n2584\n4181\n\nType LOG for compile log.", output);
            Assert.Contains("Run this? (Y/N) 1\n2\nFizz\n4\nBuzz\nFizz\n", output);
            Assert.Contains("\n14\nFizzBuzz\n16\n", output);
            Assert.Contains("\n98\nFizz\nBuzz\n\nType LOG", output);
            Assert.Contains("Run this? (Y/N) 2\n3\n5\n7\n11\n13\n", output);
            Assert.Contains("\n83\n89\n97\n\nType LOG", output);
            // Answering n returns straight to the prompt without running PRIMES.
            Assert.Contains("Run this? (Y/N) Gosbust> ", output);
            Assert.Contains("Your guess?\nThat is not a number.\nYour guess?\nToo low\nYour guess?\nToo high\n", output);
            Assert.Contains("Right, you guessed it.\n\nType LOG", output);
        }

        [Fact]
        public void CommandsAndHelpDescribeTheInstructions()
        {
            // HELP finds commands whatever their case, and an unknown name gets its own message.
            string output = Interpreter.Console("COMMANDS", "HELP", "HELP swpb", "HELP SWPF", "HELP SWPI", "HELP NOPE", "QUIT");

            Assert.Contains("Flow control\n   GOSB GOTO PROC RTRN\n", output);
            Assert.Contains("Memory storage\n   PUTB PUTF PUTI PUTS\n", output);
            Assert.Contains("Use:     HELP [Command name]\n", output);
            Assert.Contains("SWPB (Memory manipulation)\nSWPB X? Y?\nPuts the value of the first bit buffer", output);
            Assert.Contains("SWPF (Memory manipulation)\nSWPF X# Y#\nPuts the value of the first float buffer", output);
            Assert.Contains("SWPI (Memory manipulation)\nSWPI X Y\nPuts the value of the first integer buffer", output);
            Assert.Contains("Unknown command: NOPE\n", output);
        }

        [Fact]
        public void LogShowsEveryInstructionWithItsArguments()
        {
            string output = Interpreter.Console("NEW", "10 PUTI 2 I", "20 ANDB A? 1 C?", "30 \"a b\">>S$", "RUN", "LOG", "QUIT");

            // The log may begin with a byte order mark. Each instruction is shown with a
            // five-digit index and its arguments, and the short form "a b">>S$ is listed as PUTS.
            Assert.Matches(new Regex("Gosbust> Compiled at .*\\.\n\uFEFF?00000: PUTI 2 I\n00001: ANDB A\\? 1 C\\?\n00002: PUTS \"a b\" S\\$\n"), output);
        }

        [Fact]
        public void FailureShowsOnlyItsOwnMessage()
        {
            // "A=B$>>C?" fails with both an evaluation message and a parse failure, and the
            // console keeps working afterwards, as the later <<2 shows.
            string output = Interpreter.Console("NEW", "<<A", "NEW", "RUN", "<<1 NOTAWORD", "A=B$>>C?", "<<2", "QUIT");

            Assert.Contains("Gosbust> Undeclared integer: A\nGosbust> Gosbust> Nothing to execute.\nCompile report: ", output);
            Assert.Contains("Gosbust> Parse failed.\nGosbust> Failed to evaluate Integer expression: B$\nParse failed.\nGosbust> 2\n", output);
            // "Undeclared" appearing only once shows that later commands do not repeat an earlier
            // failure's message.
            Assert.Single(Regex.Matches(output, "Undeclared"));
        }

        [Fact]
        public void MoreListsAllConsoleCommands()
        {
            string output = Interpreter.Console("MORE", "QUIT");

            foreach (var command in new[] { "COMMANDS", "EXAMPLES", "HELP [COMMAND]", "LIST", "LOG", "MORE", "NEW", "RENUMBER", "RESET", "QUIT" })
            {
                // Each command must start its own indented line in the MORE listing and be
                // followed by a space.
                Assert.Contains("\n   " + command + " ", output);
            }
        }

        /// <summary>
        /// Escape needs a terminal of the program's own, so the program runs under script, which
        /// passes the key on as typed.
        /// </summary>
        [Fact]
        public async System.Threading.Tasks.Task EscapeStopsARunningProgram()
        {
            string program = Path.Combine(System.AppContext.BaseDirectory, "Gosbust.dll");
            string script = Interpreter.ScriptFile("loop: -->loop");
            // The program runs a script that only jumps to its own label, so the loop never ends
            // by itself. The terminal session's transcript is discarded to /dev/null.
            var start = new ProcessStartInfo("script", new[] { "-qec", string.Format("dotnet \"{0}\" \"{1}\"", program, script), "/dev/null" })
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };

            using (var process = Process.Start(start))
            {
                var output = process.StandardOutput.ReadToEndAsync();
                // Escape is sent every half second until the process exits, for at most 60 tries,
                // about thirty seconds in all.
                for (int i = 0; i < 60 && !process.WaitForExit(500); i++)
                {
                    process.StandardInput.Write('\u001b');
                    process.StandardInput.Flush();
                }
                Assert.True(process.HasExited);
                Assert.Contains("User break.", await output);
            }
        }
    }
}
