/*
 * Writes the program's current CallstackSize into an integer buffer; only the long form is
 * recognised. IsOk rejects a constant argument. Execute stores the size through RuntimeStore and
 * turns any exception into errorMessage and a false return.
 */
using System;

namespace Gosbust
{
    class Stck : InstructionBase
    {
        public Datatypes.IntegerType IntBuffer { get; set; }

        public Stck(int instructionIndex, string intBufferName) : base(instructionIndex)
        {
            IntBuffer = new Datatypes.IntegerType(intBufferName);
        }

        public static Stck ConstructObject(int instructionIndex, string CmdU, WordList list)
        {
            return new Stck(instructionIndex, list.PopString());
        }

        public static Stck CreateDummy()
        {
            return new Stck(0, "A");
        }

        public override string[] GetCommandNamesForMatch()
        {
            return new[] { "STCK", "STACK", "STACK-SIZE" };
        }

        public override bool IsOk()
        {
            // A constant such as "STCK 5" has nowhere to receive the result, so IsOk refuses it.
            if (IntBuffer.SourceBufferType == Datatypes.BufferTypes.Constant)
            {
                errorMessage = "Output buffer can not be a constant value.";
                return false;
            }
            return true;
        }

        public override bool Execute(GosbustProgram p)
        {
            try
            {
                // The value is taken at the moment of execution, so the same STCK line can store
                // different sizes on different passes.
                IntBuffer.RuntimeStore(p, p.CallstackSize);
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
            get 
            { 
                return IntBuffer.SourceCode;
            }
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
