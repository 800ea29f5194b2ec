/*
 * Defines an integer addition instruction that reads two integer operands, adds them and stores
 * the sum in a third integer operand. An instance can be built from the long form through
 * ConstructObject, from the short form "A + B >> C" through TryConstructFromShort, or with
 * placeholder operands through CreateDummy. Execute reports any failure by setting errorMessage
 * and returning false instead of letting the exception escape.
 */
using Gosbust.Datatypes;

namespace Gosbust
{
    class AddI : InstructionBase
    {
        public IntegerType SourceIntBuffer1 { get; set; }
        public IntegerType SourceIntBuffer2 { get; set; }
        public IntegerType ResultIntBuffer { get; set; }

        public AddI(int instructionIndex, string sourceIntBuffer1, string sourceIntBuffer2, string resultIntBuffer)
            : base(instructionIndex)
        {
            SourceIntBuffer1 = new IntegerType(sourceIntBuffer1);
            SourceIntBuffer2 = new IntegerType(sourceIntBuffer2);
            ResultIntBuffer = new IntegerType(resultIntBuffer);
        }
        /// <summary>
        /// Takes operands that are already parsed, so TryConstructFromShort can pass the
        /// IntegerType objects it has just checked.
        /// </summary>
        private AddI(int instructionIndex,
            IntegerType sourceIntBuffer1, IntegerType sourceIntBuffer2, IntegerType resultIntBuffer)
            : base(instructionIndex)
        {
            SourceIntBuffer1 = sourceIntBuffer1;
            SourceIntBuffer2 = sourceIntBuffer2;
            ResultIntBuffer = resultIntBuffer;
        }

        public static AddI ConstructObject(int instructionIndex, string CmdU, WordList list)
        {
            // Arguments are evaluated left to right, so for "ADDI A B C" the first popped word is
            // the first source, the second is the second source and the third is the result.
            return new AddI(instructionIndex, list.PopString(), list.PopString(), list.PopString());
        }

        public static AddI CreateDummy()
        {
            return new AddI(0, "A", "A", "A");
        }

        public override string[] GetCommandNamesForMatch()
        {
            return new string[] { "ADDI", "ADD-INT", "ADD-INTEGER" };
        }
        /// <summary>
        /// No checks are made here. Only the short form rejects a constant or unknown result.
        /// </summary>
        public override bool IsOk()
        {
            return true;
        }

        public override bool Execute(GosbustProgram p)
        {
            try
            {
                // Both sources are read before the result is written, so "A + A >> A" doubles A.
                this.ResultIntBuffer.RuntimeStore(p, 
                    SourceIntBuffer1.RuntimeExtract(p) + SourceIntBuffer2.RuntimeExtract(p)
                    );
                return true;
            }
            catch (System.Exception e)
            {
                // The message names the command, all three operands and the exception's own
                // message.
                errorMessage = string.Format("Failed to execute: {0} {1} {2} {3} - {4}", CommandName,
                    SourceIntBuffer1, SourceIntBuffer2, ResultIntBuffer, e.Message);
                return false;
            }
        }

        public override string Arguments
        {
            get { return string.Format("{0} {1} {2}", SourceIntBuffer1, SourceIntBuffer2, ResultIntBuffer); }
        }

        /// <summary>
        /// For example, "A + B &gt;&gt; C" is split on "+" into "A" and "B &gt;&gt; C". The second
        /// piece is then split on "&gt;&gt;" into "B" and "C".
        /// </summary>
        public override InstructionBase TryConstructFromShort(string cmdShort, int instructionIndex)
        {
            // A + B >> C
            WordList parts = WordList.Create(cmdShort, "+", new string[] { });
            // Any other count, such as no "+" or two of them, means the text is not this
            // instruction, and null signals no match.
            if (parts.Count != 2) return null;

            WordList partsResult = WordList.Create(parts[1], ">>", new string[] { });
            if (partsResult.Count != 2) return null;

            IntegerType buffer1 = IntegerType.TryCreateBuffer(parts[0]);
            IntegerType buffer2 = IntegerType.TryCreateBuffer(partsResult[0]);
            IntegerType result = IntegerType.TryCreateBuffer(partsResult[1]);
            // TryCreateBuffer gives null for text it cannot read as a buffer. Any such operand
            // rejects the whole line.
            if (buffer1 == null || buffer2 == null || result == null) return null;

            // The target must be writable, so a constant or an unknown kind of buffer cannot
            // receive the sum.
            if (result.SourceBufferType == BufferTypes.Constant || result.SourceBufferType == BufferTypes.Unknown) return null;
            
            return new AddI(instructionIndex, buffer1, buffer2, result);
        }

        public override string GetCategory()
        {
            return "Integer arithmetics";
        }
    }
}
