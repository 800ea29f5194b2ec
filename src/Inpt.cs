/*
 * Reads one line from the console into a string buffer. The buffer is named in the long form "INPT
 * A$" or the short form "->A$". The name is upper-cased, and IsOk checks it. Execute stores the
 * line under the name's first character. Any exception while reading or storing becomes an error
 * message and a false result.
 */
using System;

namespace Gosbust
{
    class Inpt : InstructionBase
    {
        public string StringBuffer { get; set; }

        public Inpt(int instructionIndex, string stringBuffer)
            : base(instructionIndex)
        {
            StringBuffer = stringBuffer.ToUpper();
        }

        public static Inpt ConstructObject(int instructionIndex, string CmdU, WordList list)
        {
            return new Inpt(instructionIndex, list.PopString());
        }

        public static Inpt CreateDummy()
        {
            return new Inpt(0, "");
        }

        public override string[] GetCommandNamesForMatch()
        {
            return new string[] { "INPT", "INPUT" };
        }
        public override bool IsOk()
        {
            if (!CheckStringBufferName(StringBuffer))
            {
                this.errorMessage = "String buffer names are A$ to Z$.";
                return false;
            }
            return true;
        }

        public override bool Execute(GosbustProgram p)
        {
            try
            {
                // At the end of input, ReadLine gives null. SetStringBuffer then fails on
                // value.Length, and the catch below reports it.
                string row = Console.ReadLine();
                // SetStringBuffer strips one surrounding pair of double quotes, so typing "hi"
                // with its quotes stores hi.
                p.SetStringBuffer(StringBuffer[0], row);
                return true;
            }
            catch (Exception e)
            {
                errorMessage = string.Format("Failed to execute: {0} {1} - {2}", CommandName, StringBuffer, e.Message);
                return false;
            }
        }

        public override string Arguments
        {
            get { return StringBuffer; }
        }

        public override InstructionBase TryConstructFromShort(string cmdShort, int instructionIndex)
        {
            string stringBuffer;

            if (IsShort(cmdShort, out stringBuffer))
            {
                return new Inpt(instructionIndex, stringBuffer);
            }

            return null;
        }

        public static bool IsShort(string word, out string bufferName)
        {
            bufferName = "";
            // Without an ignore-case option, only an uppercase letter matches, so "->a$" is not
            // treated as this short form.
            if (System.Text.RegularExpressions.Regex.IsMatch(word, @"^->[A-Z]\$$"))
            {
                // For example, "->Q$" takes the single character at position 2, "Q", and appends
                // "$" to give "Q$".
                bufferName = word.Substring(2, 1).ToUpper() + "$";
                return true;
            }

            return false;
        }

        public override string GetCategory()
        {
            return "User interaction";
        }

        public override string GetDoc()
        {
            return
@"INPT A$
Reads a string from keyboard.
 - The first argument must be a string buffer.
" +
"Short version: ->A$";

        }
    }
}
