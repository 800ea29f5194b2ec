/*
 * Provides a generic base for instructions that compare two operands of value type T and write the
 * boolean outcome to a bit buffer. A subclass supplies the operator text, the Compare rule and the
 * two operand buffers. The base handles result checking, execution and the short-form parser.
 * Execute extracts both values, calls Compare and stores the result, and turns any exception into
 * errorMessage. The short-form parser chooses which integer comparison class to build from the
 * Operator of the instance it is called on.
 */
using System;
using Gosbust.Datatypes;

namespace Gosbust
{
    public abstract class ComparisonOperator<T, DT> : InstructionBase
        where T : struct
        where DT : DatatypeBase<T>
    {
        protected abstract bool Compare(T v1, T v2);
        public abstract string Operator { get; }
        

        public DT Buffer1 { get; set; }
        public DT Buffer2 { get; set; }
        public BitType ResultBuffer { get; set; }

        /// <summary>
        /// Only ResultBuffer is set here. Subclass constructors must assign Buffer1 and Buffer2, or
        /// Arguments and Execute will dereference null.
        /// </summary>
        public ComparisonOperator(int instructionIndex, string resultbuffer)
            : base(instructionIndex)
	    {
            ResultBuffer = new BitType(resultbuffer);
	    }

        public override bool IsOk()
        {
            // The result must be a variable bit buffer, because a constant or unknown target
            // cannot receive the outcome.
            if (ResultBuffer.SourceBufferType == BufferTypes.Constant || ResultBuffer.SourceBufferType == BufferTypes.Unknown)
            {
                errorMessage = "Result buffer must be variable.";
                return false;
            }
            return true;
        }

        public override string Arguments
        {
            get { return string.Format("{0} {1} {2}", Buffer1.SourceCode, Buffer2.SourceCode, ResultBuffer.SourceCode); }
        }

        public override string GetCategory()
        {
            return "Comparison operators";
        }

        public override bool Execute(GosbustProgram p)
        {
            try
            {
                T v1 = Buffer1.RuntimeExtract(p);
                T v2 = Buffer2.RuntimeExtract(p);

                this.ResultBuffer.RuntimeStore(p, this.Compare(v1, v2));

                return true;
            }
            catch (Exception e)
            {
                // Only the exception text is kept, with no command name or operands.
                this.errorMessage = e.Message;
                return false;
            }
        }

        /// <summary>
        /// The text is split first on this instance's Operator and then on "&gt;&gt;". Both splits
        /// must give exactly two pieces, or the method returns null.
        /// </summary>
        public override InstructionBase TryConstructFromShort(string cmdShort, int instructionIndex)
        {
            // A = B >> C
            WordList operatorParts = WordList.Create(cmdShort, Operator,
                new[] { ">>", "<<", "!=" });
            if (operatorParts.Count != 2) return null;

            WordList parts = WordList.Create(operatorParts[1], ">>", new string[] { });
            if (parts.Count != 2) return null;

            // Operator is = for IntegerTypes
            switch (Operator)
            {

                // In each case the text before the operator becomes the first operand, the text
                // between the operator and ">>" becomes the second, and the text after ">>"
                // becomes the result.
                case "=":
                    return new EquI(instructionIndex,
                        operatorParts[0], 
                        parts[0], parts[1]);

                case "!=":
                    return new NeqI(instructionIndex,
                        operatorParts[0],
                        parts[0], parts[1]);

                case "<":
                    return new LetI(instructionIndex,
                        operatorParts[0],
                        parts[0], parts[1]);

                // For example, "A > B >> C?" gives GrtI(A, B, C?), so C? becomes whether A is
                // greater than B.
                case ">":
                    return new GrtI(instructionIndex,
                        operatorParts[0],
                        parts[0], parts[1]);

                // Any other operator text has no matching class, and null means no match.
                default:
                    return null;
            }
        }
    }

    /// <summary>
    /// Sets the result bit only when the first integer is strictly greater than the second. For
    /// example, 3 and 3 give false, and 4 and 3 give true.
    /// </summary>
    public class GrtI : ComparisonOperator<int, IntegerType>
    {
        public GrtI(int instructionIndex, string buffer1, string buffer2, string resultbuffer)
            : base(instructionIndex, resultbuffer)
        {
            Buffer1 = new IntegerType(buffer1);
            Buffer2 = new IntegerType(buffer2);
        }

        public static GrtI ConstructObject(int instructionIndex, string CmdU, WordList list)
        {
            return new GrtI(instructionIndex, list.PopString(), list.PopString(), list.PopString());
        }

        public override string Operator
        {
            get { return ">"; }
        }

        protected override bool Compare(int v1, int v2)
        {
            return v1 > v2;
        }

        public override string[] GetCommandNamesForMatch()
        {
            return new string[] { "GRTI" };
        }

        public static GrtI CreateDummy()
        {
            // The result is "A?" because IsOk requires a variable bit buffer. The operands are
            // integer buffers.
            return new GrtI(0, "A", "A", "A?");
        }
    }
}
