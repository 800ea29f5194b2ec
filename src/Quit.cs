/*
 * Reads an integer from its argument into the Value property at run time. Only the long form "QUIT
 * A" is recognised, because TryConstructFromShort never matches. Execute changes no buffer; a
 * failed read sets errorMessage with the command, the argument and the exception text, and returns
 * false.
 */
using System;

namespace Gosbust
{
    class Quit: InstructionBase
    {
        public Datatypes.IntegerType IntBuffer { get; set; }
        /// <summary>
        /// Value starts at 0 and holds the last value Execute read. It keeps that value if a later
        /// read throws, because the assignment is then skipped.
        /// </summary>
        public int Value { get; set; }

        public Quit(int instructionIndex, string intBufferName) : base(instructionIndex)
        {
            IntBuffer = new Datatypes.IntegerType(intBufferName);
            Value = 0;
        }

        public static Quit ConstructObject(int instructionIndex, string CmdU, WordList list)
        {
            return new Quit (instructionIndex, list.PopString ());
        }

        public static Quit CreateDummy()
        {
            return new Quit(0, "A");
        }

        public override bool IsOk()
        {
            return true;
        }

        public override bool Execute(GosbustProgram p)
        {
            try
            {
                this.Value = IntBuffer.RuntimeExtract(p);
                return true;
            }
            catch (Exception e)
            {
                errorMessage = string.Format("Failed to execute: {0} {1} - {2}", CommandName, IntBuffer.SourceCode, e.Message);
                return false;
            }
        }

        public override string Arguments
        {
            get { return IntBuffer.SourceCode; }
        }

        public override string[] GetCommandNamesForMatch()
        {
            return new [] { "QUIT" };
        }

        public override string GetCategory()
        {
            return "Debugging";
        }

        public override InstructionBase TryConstructFromShort(string cmdShort, int instructionIndex)
        {
            return null;
        }
    }
}
