using System;
using System.IO;
using Xunit;

// The tests share the console, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Gosbust.Tests
{
    /// <summary>
    /// Starts the program's real entry point with arguments and typed input, as a user does.
    /// </summary>
    static class Interpreter
    {
        public static string Start(string input, string[] args, out int exitCode)
        {
            var output = new StringWriter();
            var oldOut = System.Console.Out;
            var oldIn = System.Console.In;
            System.Console.SetOut(output);
            System.Console.SetIn(new StringReader(input));
            try
            {
                exitCode = (int)typeof(GosbustParser).Assembly.EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                System.Console.SetOut(oldOut);
                System.Console.SetIn(oldIn);
            }
            return output.ToString().Replace("\r", "");
        }

        /// <summary>
        /// The interactive console, with one line of input a command.
        /// </summary>
        public static string Console(params string[] lines)
        {
            int exitCode;
            return Start(string.Join("\n", lines) + "\n", new string[0], out exitCode);
        }

        /// <summary>
        /// Runs code as a script file in a folder of its own; returns what it printed after the
        /// version line.
        /// </summary>
        public static string Script(string code, out int exitCode, string input = "")
        {
            string file = ScriptFile(code);
            string output = Start(input, new[] { file }, out exitCode);
            return output.Substring(output.IndexOf('\n') + 1);
        }

        public static string Script(string code, string input = "")
        {
            int exitCode;
            return Script(code, out exitCode, input);
        }

        public static string ScriptFile(string code)
        {
            string folder = Directory.CreateTempSubdirectory("gosbust").FullName;
            string file = Path.Combine(folder, "test.gosb");
            File.WriteAllText(file, code);
            return file;
        }
    }
}
