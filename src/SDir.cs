/*
 * Stores the program's BaseDirectory in a string buffer. The buffer name is uppercased at
 * construction, IsOk validates it with CheckStringBufferName, and Execute uses its first character
 * as the buffer key.
 */
using System;

namespace Gosbust
{
    class SDir: InstructionBase
    {
        public string StringBufferName;

        public SDir(int instructionIndex, string stringBufferName) : base(instructionIndex)
        {
            // Uppercasing makes "c$" and "C$" the same buffer, and Execute's StringBufferName[0]
            // is then 'C'.
            this.StringBufferName = stringBufferName.ToUpper();
        }

        public static SDir ConstructObject (int instructionIndex, string CmdU, WordList list)
        {
            return new SDir(instructionIndex, list.PopString());
        }

        public static SDir CreateDummy ()
        {
            return new SDir (0, "");
        }

        public override string[] GetCommandNamesForMatch()
        {
            return new [] { "SDIR", "SCRIPT-DIR", "SCRIPT-DIRECTORY", "SCRIPT-PATH" };
        }

        public override bool IsOk()
        {
            if (!CheckStringBufferName(StringBufferName))
            {
                errorMessage = "String buffer names are A$ to Z$.";
                return false;
            }
            return true;
        }

        public override bool Execute(GosbustProgram p)
        {
            try
            {
                // Only the letter is passed to SetStringBuffer; the "$" suffix is used for
                // validation and appears in Arguments.
                p.SetStringBuffer(StringBufferName[0], p.BaseDirectory);
                return true;
            }
            catch
            {
                // The exception is not captured, so this message carries only the command and the
                // buffer name.
                errorMessage = string.Format("Failed to execute: {0} {1}", CommandName, StringBufferName);
                return false;
            }
        }

        public override string Arguments
        {
            get { return StringBufferName; }
        }

        public override string GetCategory()
        {
            return "File management";
        }
        
        public override InstructionBase TryConstructFromShort(string cmdShort, int instructionIndex)
        {
            return null;
        }
    }
}
