/*
 * Implements output instructions that print one buffer, or every element of a ranged buffer, to
 * the console. The Getter base decides between the two cases in Execute. A ranged operand is
 * printed element by element with default formatting. A single value is passed to the subclass's
 * WriteValue, which formats it for its type. The subclasses cover bits, floats, integers and
 * strings. Each has its own command names and a dummy built from that type's buffer notation. The
 * short form "<<X" is parsed in the base, and the datatype of X picks which subclass to create.
 */
using System;
using System.Globalization;
using Gosbust.Datatypes;

namespace Gosbust
{
    public abstract class Getter<T, DT> : InstructionBase
        where T : struct
        where DT : DatatypeBase<T>
    {
        /// <summary>
        /// Subclasses print a single, non-ranged value here in their own format.
        /// </summary>
        public abstract void WriteValue(GosbustProgram p);
        protected abstract Datatypes.Datatypes Datatype { get;}
        
        public DT Buffer { get; set; }

        public Getter(int instructionIndex)
            : base(instructionIndex)
        {
        }
        public override bool IsOk()
        {
            return true;
        }

        public override string Arguments
        {
            get
            {
                return Buffer.SourceCode;
            }
        }

        public override string GetCategory()
        {
            return "User interaction";
        }

        public override bool Execute(GosbustProgram p)
        {
            try
            {
                // Any failure while fetching or printing the array is reported as "Array does not
                // exist.", whatever its real cause.
                if (Buffer.IsRange)
                {
                    try
                    {
                        T[] array = Buffer.RuntimeGetArray(p);
                        // An empty array prints nothing and still counts as success.
                        if (array.Length > 0)
                        {
                            for (int i = 0; i < array.Length; i++)
                            {
                                // Elements go through default ToString formatting. Bit elements
                                // therefore print as True/False rather than 1/0, and float
                                // elements are not formatted with "n2".
                                Console.WriteLine(array[i]);
                            }
                        }
                    }
                    catch
                    {
                        this.errorMessage = "Array does not exist.";
                        return false;
                    }
                }
                else
                {
                    WriteValue(p);
                }
                return true;

            }
            catch (Exception e)
            {
                this.errorMessage = e.Message;
                return false;
            }
        }

        /// <summary>
        /// The short form is "&lt;&lt;" followed by a buffer, such as "&lt;&lt;A$" or "&lt;&lt;B#".
        /// </summary>
        public override InstructionBase TryConstructFromShort(string cmdShort, int instructionIndex)
        {
            // Check if the command starts with <<. If not, we are sure it is not a GET command.
            if (!cmdShort.StartsWith("<<"))
            {
                return null;
            }
            // For example, "<<A#" becomes "A#". That is classified as Float and produces a GetF.
            cmdShort = cmdShort.Substring(2);

            // It could be a GET command. Find out what datatype it is and create the appropriate type.
            switch (DatatypeBase<int>.TryCreateBuffer(cmdShort).SourceDatatype)
            {
                // DatatypeBase<int>.TryCreateBuffer is used here only to learn the datatype from
                // the buffer's notation.
                case Datatypes.Datatypes.Bit:
                    return new GetB(instructionIndex, cmdShort);
                case Datatypes.Datatypes.Float:
                    return new GetF(instructionIndex, cmdShort);
                case Datatypes.Datatypes.Integer:
                    return new GetI(instructionIndex, cmdShort);
                case Datatypes.Datatypes.String:
                    return new GetS(instructionIndex, cmdShort);
                default:
                    // Unlike the no-match return above, a datatype outside these four throws
                    // instead of returning null.
                    throw new Exception("Va?");
            }
        }
    }

    /// <summary>
    /// Prints a bit buffer as the digit 1 or 0.
    /// </summary>
    public class GetB : Getter<bool, BitType>
    {
        public GetB(int instructionIndex, string buffer) : base(instructionIndex)
        {
            Buffer = new BitType(buffer);
        }

        public static GetB ConstructObject(int instructionIndex, string CmdU, WordList list)
        {
            return new GetB(instructionIndex, list.PopString());
        }

        public override string[] GetCommandNamesForMatch()
        {
            return new string[] { "GETB", "GET-BIT" };
        }


        protected override Datatypes.Datatypes Datatype
        {
            get { return Datatypes.Datatypes.Bit; }
        }

        public override void WriteValue(GosbustProgram p)
    	{
            // The value prints as "1" for true and "0" for false rather than as True/False.
            if (Buffer.RuntimeExtract(p))
            {
                Console.WriteLine("1");
            }
            else
            {
                Console.WriteLine("0");
            }
    	}

        public static GetB CreateDummy()
        {
            return new GetB(0, "A?");
        }
    }

    /// <summary>
    /// Prints a float buffer with two decimals.
    /// </summary>
    public class GetF : Getter<double, FloatType>
    {
        public GetF(int instructionIndex, string buffer) : base(instructionIndex)
        {
            Buffer = new FloatType(buffer);
        }

        public static GetF ConstructObject(int instructionIndex, string CmdU, WordList list)
        {
            return new GetF(instructionIndex, list.PopString());
        }
        public override string[] GetCommandNamesForMatch()
        {
            return new string[] { "GETF", "GET-FLOAT" };
        }


        protected override Datatypes.Datatypes Datatype
        {
            get { return Datatypes.Datatypes.Float; }
        }

        public override void WriteValue(GosbustProgram p)
    	{
            // "n2" with the invariant culture adds group separators and two decimals. For example,
            // 1234.5 prints as "1,234.50" and 0.125 prints as "0.13".
            Console.WriteLine(Buffer.RuntimeExtract(p).ToString("n2", CultureInfo.InvariantCulture));
        }
        public static GetF CreateDummy()
        {
            return new GetF(0, "A#");
        }
    }

    /// <summary>
    /// Prints an integer buffer with default formatting.
    /// </summary>
    public class GetI : Getter<int, IntegerType>
    {
        public GetI(int instructionIndex, string buffer) : base(instructionIndex)
        {
            Buffer = new IntegerType(buffer);
        }

        public static GetI ConstructObject(int instructionIndex, string CmdU, WordList list)
        {
            return new GetI(instructionIndex, list.PopString());
        }
        public override string[] GetCommandNamesForMatch()
        {
            return new string[] { "GETI", "GET-INT", "GET-INTEGER" };
        }


        protected override Datatypes.Datatypes Datatype
        {
            get { return Datatypes.Datatypes.Integer; }
        }

        public override void WriteValue(GosbustProgram p)
    	{
            Console.WriteLine(Buffer.RuntimeExtract(p));
        }
        public static GetI CreateDummy()
        {
            return new GetI(0, "A");
        }
    }

    /// <summary>
    /// Prints the text held in a string buffer's MutableString.
    /// </summary>
    public class GetS : Getter<MutableString, StringType>
    {
        public GetS(int instructionIndex, string buffer) : base(instructionIndex)
        {
            Buffer = new StringType(buffer);
        }

        public static GetS ConstructObject(int instructionIndex, string CmdU, WordList list)
        {
            return new GetS(instructionIndex, list.PopString());
        }
        public override string[] GetCommandNamesForMatch()
        {
            return new string[] { "GETS", "GET-STRING" };
        }


        protected override Datatypes.Datatypes Datatype
        {
            get { return Datatypes.Datatypes.String; }
        }

        public override void WriteValue(GosbustProgram p)
    	{
            // The text inside the MutableString is printed, not the wrapper object.
            Console.WriteLine(Buffer.RuntimeExtract(p).Value);
        }
        public static GetS CreateDummy()
        {
            return new GetS(0, "A$");
        }
    }
}
