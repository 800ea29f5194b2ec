/*
 * Adds one to an integer buffer, written either as "INCI A" or in the short form "A++". The buffer
 * name is wrapped in an IntegerType at construction. Execute reads the value from the running
 * program, increments it and writes it back, and any failure is turned into errorMessage and a
 * false result.
 */
using System;

namespace Gosbust
{
    class IncI : InstructionBase
    {
        public Datatypes.IntegerType IntBuffer { get; set; }
        
        public IncI(int instructionIndex, string intBufferName) : base(instructionIndex)
        {
            IntBuffer = new Datatypes.IntegerType(intBufferName);
        }

        public static IncI ConstructObject(int instructionIndex, string CmdU, WordList list)
        {
            return new IncI(instructionIndex, list.PopString ());
        }

        public static IncI CreateDummy()
        {
            return new IncI(0, "A");
        }

        public override string[] GetCommandNamesForMatch()
        {
            return new [] { "INCI", "INC-INT", "INC-INTEGER" };
        }

        public override bool IsOk()
        {
            return true;
        }

        public override bool Execute(GosbustProgram p)
        {
            try
            {
                // Read, increment and store happen in that order, so a buffer that cannot be read
                // is never written.
                var val = IntBuffer.RuntimeExtract(p);
                val++;
                IntBuffer.RuntimeStore(p, val);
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

        public override InstructionBase TryConstructFromShort(string cmdShort, int instructionIndex)
        {
            string bufferName;
            if (IsShort (cmdShort, out bufferName))
            {
                return new IncI(instructionIndex, bufferName);
            }

            return null;
        }

        /// <summary>
        /// Only words ending in "++" are accepted, and for "X++" the name is "X". The name counts
        /// as valid when IntegerType's constructor accepts it without throwing; any exception it
        /// throws is swallowed and gives false, which makes TryConstructFromShort return null.
        /// </summary>
        public static bool IsShort(string word, out string bufferName)
        {
            bufferName = "";

            if (!word.EndsWith("++"))
                return false;

            bufferName = word.Substring(0, word.Length - 2);

            try
            {
                new Datatypes.IntegerType(bufferName);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public override string GetCategory()
        {
            return "Integer arithmetics";
        }
    }
}
