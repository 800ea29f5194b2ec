/*
 * Implements the PUT instructions, which copy a value into a buffer of one datatype; PutB, PutF,
 * PutI and PutS bind the generic base to bits, floats, integers and strings. Execute reads Value
 * from the running program and passes it to the subclass's StoreValue, which writes it into
 * Buffer. The short form "source>>dest" is parsed in the base. The destination decides which
 * datatype the source is parsed as, and a concrete Put instruction comes back only when both sides
 * match this instance's Datatype and the destination is a writable buffer.
 */
using System;

namespace Gosbust
{
    /// <summary>
    /// T is the runtime value type and DT is the buffer wrapper that extracts and stores it; Value
    /// is the source and Buffer the destination.
    /// </summary>
    public abstract class Putter<T, DT> : InstructionBase where DT : Datatypes.DatatypeBase<T> where T : struct
    {
        public DT Value { get; set; }
        public DT Buffer { get; set; }

        public Putter(int instructionIndex) : base(instructionIndex)
        {
        }

        /// <summary>
        /// IsOk accepts every argument combination; the checks against constant and unknown
        /// destinations exist only in the short-form parser below.
        /// </summary>
        public override bool IsOk()
        {
            return true;
        }

        public abstract void StoreValue(GosbustProgram p, T value);

        public override string Arguments
        {
            get { return string.Format("{0} {1}", Value.SourceCode, Buffer.SourceCode); }
        }

        public override string GetCategory()
        {
            return "Memory storage";
        }

        public override bool Execute(GosbustProgram p)
        {
            try
            {
                // Value is extracted before StoreValue runs, so a source that cannot be read
                // leaves the destination untouched; the exception's own message becomes
                // errorMessage.
                var val = Value.RuntimeExtract(p);
                StoreValue(p, val);

                return true;
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                return false;
            }
        }

        public override InstructionBase TryConstructFromShort(string cmdShort, int instructionIndex)
        {
            // For example, "5>>A" splits into "5" and "A"; a word that does not split into exactly
            // two pieces returns null.
            var split = WordList.Create(cmdShort, ">>");
            if (split.Count != 2)
                return null;

            // The destination is parsed through the integer base only to learn its datatype and
            // buffer kind. The switch below uses that datatype to choose the parser for the
            // source.
            var dest = Datatypes.DatatypeBase<int>.TryCreateBuffer(split[1]);

            if (dest == null)
            {
                // This is the only rejection that sets errorMessage; the later checks return null
                // without a message.
                errorMessage = "Destination is not a buffer.";
                return null;
            }

            Datatypes.IDatatype val = null;

            switch (dest.SourceDatatype)
            {
                case Datatypes.Datatypes.Bit:
                    val = Datatypes.BitType.TryCreateBuffer(split[0]);
                    break;
                case Datatypes.Datatypes.Float:
                    val = Datatypes.FloatType.TryCreateBuffer(split[0]);
                    break;
                case Datatypes.Datatypes.Integer:
                    val = Datatypes.IntegerType.TryCreateBuffer(split[0]);
                    break;
                case Datatypes.Datatypes.String:
                    val = Datatypes.StringType.TryCreateBuffer(split[0]);
                    break;
                default:
                    throw new Exception("Va?");
            }

            if (val == null)
                return null;

            // These two tests tie the result to this instance's Datatype, so for "A#>>B#" a PutF
            // returns an instruction while a PutI returns null.
            if (val.SourceDatatype != Datatype)
                return null;

            if (dest.SourceDatatype != Datatype)
                return null;

            // A destination of kind Constant or Unknown is refused, so the short form only builds
            // an instruction that writes to a variable buffer.
            if (dest.SourceBufferType == Datatypes.BufferTypes.Unknown || dest.SourceBufferType == Datatypes.BufferTypes.Constant)
                return null;

            // The new instruction is built from the original text pieces, so the subclass
            // constructor parses its Value and Buffer again.
            switch (dest.SourceDatatype)
            {
                case Datatypes.Datatypes.Bit:
                    return new PutB(instructionIndex, split[0], split[1]);
                case Datatypes.Datatypes.Float:
                    return new PutF(instructionIndex, split[0], split[1]);
                case Datatypes.Datatypes.Integer:
                    return new PutI(instructionIndex, split[0], split[1]);
                case Datatypes.Datatypes.String:
                    return new PutS(instructionIndex, split[0], split[1]);
                default:
                    throw new Exception("Va?");
            }
        }

        protected abstract Datatypes.Datatypes Datatype { get; }
    }

    public class PutB : Putter<bool, Datatypes.BitType>
    {
        public PutB(int instructionIndex, string value, string buffer) : base(instructionIndex)
        {
            this.Value = new Datatypes.BitType(value);
            this.Buffer = new Datatypes.BitType(buffer);
        }
        
        /// <summary>
        /// Source is popped before destination, so "PUTB A? B?" copies A? into B?.
        /// </summary>
        public static PutB ConstructObject(int instructionIndex, string CmdU, WordList list)
        {
            return new PutB (instructionIndex, list.PopString (), list.PopString ());
        }
        
        protected override Datatypes.Datatypes Datatype
        {
            get { return Datatypes.Datatypes.Bit; }
        }
        
        public override string[] GetCommandNamesForMatch()
        {
            return new [] { "PUTB", "PUT-BIT" };
        }

        public override void StoreValue(GosbustProgram p, bool value)
        {
            Buffer.RuntimeStore(p, value);
        }

        public static PutB CreateDummy()
        {
            return new PutB(0, "A?", "A?");
        }
    }

    public class PutF : Putter<double, Datatypes.FloatType>
    {
        public PutF(int instructionIndex, string value, string buffer) : base(instructionIndex)
        {
            this.Value = new Datatypes.FloatType(value);
            this.Buffer = new Datatypes.FloatType(buffer);
        }
        
        public static PutF ConstructObject(int instructionIndex, string CmdU, WordList list)
        {
            return new PutF (instructionIndex, list.PopString (), list.PopString ());
        }

        protected override Datatypes.Datatypes Datatype
        {
            get { return Datatypes.Datatypes.Float; }
        }
        
        public override string[] GetCommandNamesForMatch()
        {
            return new [] { "PUTF", "PUT-FLOAT" };
        }

        public override void StoreValue(GosbustProgram p, double value)
        {
            Buffer.RuntimeStore(p, value);
        }

        public static PutF CreateDummy()
        {
            return new PutF(0, "A#", "A#");
        }
    }

    public class PutI : Putter<int, Datatypes.IntegerType>
    {
        public PutI(int instructionIndex, string value, string buffer) : base(instructionIndex)
        {
            this.Value = new Datatypes.IntegerType(value);
            this.Buffer = new Datatypes.IntegerType(buffer);
        }
        
        public static PutI ConstructObject(int instructionIndex, string CmdU, WordList list)
        {
            // The long and short forms use the same order, so "PUTI 5 A" and "5>>A" describe the
            // same copy.
            return new PutI (instructionIndex, list.PopString (), list.PopString ());
        }

        protected override Datatypes.Datatypes Datatype
        {
            get { return Datatypes.Datatypes.Integer; }
        }
        
        public override string[] GetCommandNamesForMatch()
        {
            return new [] { "PUTI", "PUT-INT", "PUT-INTEGER" };
        }

        public override void StoreValue(GosbustProgram p, int value)
        {
            Buffer.RuntimeStore(p, value);
        }

        public static PutI CreateDummy()
        {
            return new PutI(0, "A", "A");
        }
    }

    public class PutS : Putter<Datatypes.MutableString, Datatypes.StringType>
    {
        public PutS(int instructionIndex, string value, string buffer) : base(instructionIndex)
        {
            this.Value = new Datatypes.StringType(value);
            this.Buffer = new Datatypes.StringType(buffer);
        }
        
        public static PutS ConstructObject(int instructionIndex, string CmdU, WordList list)
        {
            return new PutS (instructionIndex, list.PopString (), list.PopString ());
        }

        protected override Datatypes.Datatypes Datatype
        {
            get { return Datatypes.Datatypes.String; }
        }
        
        public override string[] GetCommandNamesForMatch()
        {
            return new [] { "PUTS", "PUT-STRING" };
        }

        public override void StoreValue(GosbustProgram p, Datatypes.MutableString value)
        {
            Buffer.RuntimeStore(p, value);
        }

        public static PutS CreateDummy()
        {
            return new PutS(0, "A$", "A$");
        }
    }
}
