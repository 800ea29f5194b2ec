/*
 * Implements the SWP instructions, which exchange the contents of two buffers of the same
 * datatype; SwpB, SwpF, SwpI and SwpS bind the generic base to bits, floats, integers and strings.
 * IsOk requires both arguments to be variable buffers, and Execute exchanges them through one
 * temporary value. The short form "X<>Y" is parsed in the base, which picks the subclass from the
 * buffers' datatype.
 */
using System;

namespace Gosbust
{
    /// <summary>
    /// The subclasses type DT as DatatypeBase of their value type, and assign concrete BitType,
    /// FloatType, IntegerType or StringType objects to Buffer1 and Buffer2.
    /// </summary>
    public abstract class Swapper<T, DT> : InstructionBase where DT : Datatypes.DatatypeBase<T> where T : struct
    {
        public DT Buffer1 { get; set; }
        public DT Buffer2 { get; set; }

        public Swapper(int instructionIndex) : base(instructionIndex)
        {
        }

        public override bool IsOk()
        {
            // Constant and Unknown are both refused because Execute must write to each buffer; the
            // first buffer that fails decides the message.
            if (Buffer1.SourceBufferType == Datatypes.BufferTypes.Constant || Buffer1.SourceBufferType == Datatypes.BufferTypes.Unknown)
            {
                errorMessage = "First buffer must be variable.";
                return false;
            }

            if (Buffer2.SourceBufferType == Datatypes.BufferTypes.Constant || Buffer2.SourceBufferType == Datatypes.BufferTypes.Unknown)
            {
                errorMessage = "Second buffer must be variable.";
                return false;
            }

            return true;
        }

        public override bool Execute(GosbustProgram p)
        {
            try
            {
                // The order matters. With X=1 and Y=2, val keeps 1, X receives 2, then Y receives
                // 1; storing into Buffer1 before saving it would lose its value.
                var val = Buffer1.RuntimeExtract(p);
                Buffer1.RuntimeStore(p, Buffer2.RuntimeExtract(p));
                Buffer2.RuntimeStore(p, val);
                return true;
            }
            catch (Exception e)
            {
                // Only the exception's message is kept, without the command name that other
                // instructions add.
                errorMessage = e.Message;
                return false;
            }
        }

        public override InstructionBase TryConstructFromShort(string cmdShort, int instructionIndex)
        {
            // "A<>B" splits into "A" and "B"; any other number of pieces returns null.
            var split = WordList.Create(cmdShort, "<>");
            if (split.Count != 2)
                return null;

            // Both sides are parsed through the integer base only to read their buffer kind and
            // datatype. The instruction itself is rebuilt from the text by a subclass constructor
            // below.
            var b1 = Datatypes.DatatypeBase<int>.TryCreateBuffer(split[0]);
            var b2 = Datatypes.DatatypeBase<int>.TryCreateBuffer(split[1]);

            if (b1 == null || b2 == null)
                return null;
            if (b1.SourceBufferType == Datatypes.BufferTypes.Constant || b1.SourceBufferType == Datatypes.BufferTypes.Unknown)
                return null;
            if (b2.SourceBufferType == Datatypes.BufferTypes.Constant || b2.SourceBufferType == Datatypes.BufferTypes.Unknown)
                return null;
            // Mixed types such as "A<>B#" are refused, so the switch can dispatch on b2 alone.
            if (b1.SourceDatatype != b2.SourceDatatype)
                return null;

            // Unlike Putter's short form, this does not compare against the instance's own type,
            // so any Swapper instance turns "A?<>B?" into an SwpB.
            switch (b2.SourceDatatype)
            {
                case Datatypes.Datatypes.Bit:
                    return new SwpB(instructionIndex, split[0], split[1]);
                case Datatypes.Datatypes.Float:
                    return new SwpF(instructionIndex, split[0], split[1]);
                case Datatypes.Datatypes.Integer:
                    return new SwpI(instructionIndex, split[0], split[1]);
                case Datatypes.Datatypes.String:
                    return new SwpS(instructionIndex, split[0], split[1]);
                default:
                    throw new Exception("Va?");
            }
        }

        public override string Arguments
        {
            get { return string.Format("{0} {1}", Buffer1.SourceCode, Buffer2.SourceCode); }
        }

        public override string GetCategory()
        {
            return "Memory manipulation";
        }
    }

    public class SwpB : Swapper<bool, Datatypes.DatatypeBase<bool>>
    {
        public SwpB(int instructionIndex, string buffer1, string buffer2) : base(instructionIndex)
        {
            Buffer1 = new Datatypes.BitType(buffer1);
            Buffer2 = new Datatypes.BitType(buffer2);
        }

        /// <summary>
        /// Arguments are popped in order, so "SWPB A? B?" and "A?&lt;&gt;B?" build the same
        /// instruction.
        /// </summary>
        public static SwpB ConstructObject(int instructionIndex, string CmdU, WordList list)
        {
            return new SwpB(instructionIndex, list.PopString(), list.PopString());
        }

        public override string GetDoc()
        {
            return "SWPB X? Y?\r\nPuts the value of the first bit buffer in the second, and vice versa.\r\n - The first argument must be an initialized bit buffer.\r\n - The second argument must be an initialized bit buffer.\r\nShort version: X?<>Y?";
        }

        public override string[] GetCommandNamesForMatch()
        {
            return new[] { "SWPB", "SWAP-BITS" };
        }

        public static SwpB CreateDummy()
        {
            // The dummy names one buffer twice. Swapping a buffer with itself leaves its value
            // unchanged, since val is written back last.
            return new SwpB(0, "A?", "A?");
        }
    }

    public class SwpF : Swapper<double, Datatypes.DatatypeBase<double>>
    {
        public SwpF(int instructionIndex, string buffer1, string buffer2)
            : base(instructionIndex)
        {
            Buffer1 = new Datatypes.FloatType(buffer1);
            Buffer2 = new Datatypes.FloatType(buffer2);
        }

        public static SwpF ConstructObject(int instructionIndex, string CmdU, WordList list)
        {
            return new SwpF(instructionIndex, list.PopString(), list.PopString());
        }

        public override string GetDoc()
        {
            return "SWPF X# Y#\r\nPuts the value of the first float buffer in the second, and vice versa.\r\n - The first argument must be an initialized float buffer.\r\n - The second argument must be an initialized float buffer.\r\nShort version: X#<>Y#";
        }

        public override string[] GetCommandNamesForMatch()
        {
            return new[] { "SWPF", "SWAP-FLOATS" };
        }

        public static SwpF CreateDummy()
        {
            return new SwpF(0, "A#", "A#");
        }
    }

    public class SwpI : Swapper<int, Datatypes.DatatypeBase<int>>
    {
        public SwpI(int instructionIndex, string buffer1, string buffer2)
            : base(instructionIndex)
        {
            Buffer1 = new Datatypes.IntegerType(buffer1);
            // SwpI assigns IntegerType objects, so RuntimeExtract and RuntimeStore in Execute work
            // on int values.
            Buffer2 = new Datatypes.IntegerType(buffer2);
        }

        public static SwpI ConstructObject(int instructionIndex, string CmdU, WordList list)
        {
            return new SwpI(instructionIndex, list.PopString(), list.PopString());
        }

        public override string GetDoc()
        {
            return "SWPI X Y\r\nPuts the value of the first integer buffer in the second, and vice versa.\r\n - The first argument must be an initialized integer buffer.\r\n - The second argument must be an initialized integer buffer.\r\nShort version: X<>Y";
        }

        public override string[] GetCommandNamesForMatch()
        {
            return new[] { "SWPI", "SWAP-INTEGERS" };
        }

        public static SwpI CreateDummy()
        {
            return new SwpI(0, "A", "A");
        }
    }

    public class SwpS : Swapper<Datatypes.MutableString, Datatypes.DatatypeBase<Datatypes.MutableString>>
    {
        public SwpS(int instructionIndex, string buffer1, string buffer2)
            : base(instructionIndex)
        {
            Buffer1 = new Datatypes.StringType(buffer1);
            Buffer2 = new Datatypes.StringType(buffer2);
        }

        public static SwpS ConstructObject(int instructionIndex, string CmdU, WordList list)
        {
            return new SwpS(instructionIndex, list.PopString(), list.PopString());
        }

        public override string GetDoc()
        {
            return "SWPS X$ Y$\r\nPuts the value of the first string buffer in the second, and vice versa.\r\n - The first argument must be an initialized string buffer.\r\n - The second argument must be an initialized string buffer.\r\nShort version: X$<>Y$";
        }

        public override string[] GetCommandNamesForMatch()
        {
            return new[] { "SWPS", "SWAP-STRINGS" };
        }

        public static SwpS CreateDummy()
        {
            return new SwpS(0, "A$", "A$");
        }
    }
}
