/*
 * Computes an integer remainder and stores it in a third buffer, parsed from "MODU A B C" or the
 * short form "A%B>>C". IsOk forbids a constant destination. Execute reads both operands from the
 * running program before it writes the result, and any runtime error becomes errorMessage with a
 * false return.
 */
using System;

namespace Gosbust
{
    class Modu : InstructionBase
    {
        public Datatypes.IntegerType IntBuffer1 { get; set; }
        public Datatypes.IntegerType IntBuffer2 { get; set; }
        public Datatypes.IntegerType IntBuffer3 { get; set; }

        public Modu(int instructionIndex, string intBuffer1, string intBuffer2, string intBuffer3) : base(instructionIndex)
        {
            IntBuffer1 = new Datatypes.IntegerType(intBuffer1);
            IntBuffer2 = new Datatypes.IntegerType(intBuffer2);
            IntBuffer3 = new Datatypes.IntegerType(intBuffer3);
        }

        public static Modu ConstructObject(int instructionIndex, string CmdU, WordList list)
        {
            return new Modu(instructionIndex, list.PopString(), list.PopString(), list.PopString());
        }

        public static Modu CreateDummy()
        {
            return new Modu(0, "A", "A", "A");
        }

        public override string[] GetCommandNamesForMatch()
        {
            return new[] { "MODU", "MODULUS" };
        }

        public override bool IsOk()
        {
            // Only the destination is checked here; this method places no limit on the two
            // operands.
            if (IntBuffer3.SourceBufferType == Datatypes.BufferTypes.Constant)
            {
                errorMessage = "Output buffer (argument 3) can not be a constant value.";
                return false;
            }
            return true;
        }

        public override bool Execute(GosbustProgram p)
        {
            try
            {
                var val1 = IntBuffer1.RuntimeExtract(p);
                var val2 = IntBuffer2.RuntimeExtract(p);

                // C#'s % keeps the sign of the dividend, so 17 % 5 is 2 and -17 % 5 is -2. A zero
                // divisor throws DivideByZeroException, which the catch below reports as a failed
                // execution.
                IntBuffer3.RuntimeStore(p, val1 % val2);
                return true;
            }
            catch (Exception e)
            {
                errorMessage = string.Format("Failed to execute: {0} - {1}", CommandName, e.Message);
                return false;
            }
        }

        public override string Arguments
        {
            get
            {
                return string.Format("{0} {1} {2}", IntBuffer1, IntBuffer2, IntBuffer3);
            }
        }

        public override InstructionBase TryConstructFromShort(string cmdShort, int instructionIndex)
        {
            // MODU: <IntBuffer1>%<IntBuffer2>>><IntBuffer3>
            var split = WordList.Create(cmdShort, "%");
            // The word must split into exactly two pieces on "%", so "A%B>>C" gives "A" and
            // "B>>C". The second piece must then split into exactly two on ">>", giving "B" and
            // "C". Anything else returns null.
            if (split.Count != 2)
                return null;

            var secondPart = WordList.Create(split[1], ">>");
            if (secondPart.Count != 2)
                return null;

            return new Modu(instructionIndex, split[0], secondPart[0], secondPart[1]);
        }

        public override string GetCategory()
        {
            return "Integer arithmetics";
        }

        public override string GetDoc()
        {
            return "MODU A B C\r\nCalculates A modulus B and stores the result in C.\r\n - A and C must be integer buffers.\r\n - B can be an integer buffer or an integer constant.\r\nShort version: A%B>>C";
        }
    }
}
