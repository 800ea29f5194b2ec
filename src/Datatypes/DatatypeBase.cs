/*
 * Common base for the typed operands, parameterised by the value type each operand yields. The
 * constructor fixes which kind of storage a source word refers to. RuntimeExtract and RuntimeStore
 * then dispatch on that kind to the abstract hooks each subclass supplies. The static
 * TryCreateBuffer probes the concrete types in a fixed order and returns the first that accepts a
 * word, or null.
 */
using System;

namespace Gosbust.Datatypes
{
    public abstract class DatatypeBase<T> : IDatatype where T : struct
    {
        /// <summary>
        /// Shared placeholder instances, each built from a fixed sample word when the type is
        /// initialised. They let each subclass's static TryCreateBuffer call the protected instance
        /// checks before any real operand exists.
        /// </summary>
        internal static IntegerType DummyInt = new IntegerType("A");
        internal static FloatType DummyFloat = new FloatType("A#");
        internal static BitType DummyBit = new BitType("A?");
        internal static StringType DummyString = new StringType("A$");

        /// <summary>
        /// The SourceCheck overrides are virtual calls made from this constructor, before the
        /// subclass's own constructor body runs. A word that passes none of them throws, so every
        /// instance holds a classified word.
        /// </summary>
        public DatatypeBase(string word)
        {
            if (typeof(T) == typeof(int))
            {
                SourceDatatype = Datatypes.Integer;
            }
            else if (typeof(T) == typeof(double))
            {
                SourceDatatype = Datatypes.Float;
            }
            else if (typeof(T) == typeof(string) || typeof(T) == typeof(MutableString))
            {
                SourceDatatype = Datatypes.String;
            }
            else if (typeof(T) == typeof(bool))
            {
                SourceDatatype = Datatypes.Bit;
            }
            else
            {
                throw new Exception("Datatype not implemented.");
            }

            T value;
            string sourceRange = "";

            // Constant is tested before buffer and array, so a word accepted as a constant is
            // never treated as a variable. Constants keep their original text, while variable
            // forms are upper-cased, which is why subclasses can key storage on SourceCode[0].
            if (SourceCheckConstant(word, out value))
            {
                SourceCode = word;
                Value = value;
                SourceBufferType = BufferTypes.Constant;
                VectorSource = "";
            }
            else if (SourceCheckBuffer(word))
            {                
                SourceCode = word.ToUpper();
                SourceBufferType = BufferTypes.Buffer;
                VectorSource = "";
            }
            else if (SourceCheckArray(word, out sourceRange))
            {
                SourceCode = word.ToUpper();
                VectorSource = sourceRange;

                // Example: "a#[...]" becomes VectorAllElements with VectorSource "...", and
                // "a#[2]" becomes VectorSingleElement with VectorSource "2".
                if (sourceRange == "...")
                {
                    SourceBufferType = BufferTypes.VectorAllElements;
                }
                else
                {
                    SourceBufferType = BufferTypes.VectorSingleElement;                    
                }
            }
            else
            {
                throw new Exception(String.Format("Failed to evaluate {0} expression: {1}",DatatypeName, word));
            }
        }

        public string SourceCode { get; protected set; }

        public Datatypes SourceDatatype { get; protected set; }

        public BufferTypes SourceBufferType { get; protected set; }

        public T Value { get; protected set; }

        public string VectorSource { get; protected set; }

        public bool IsRange { get { return VectorSource == "..."; } }

        /// <summary>
        /// Order decides ties: "1" passes both the bit and the float constant checks, so it becomes
        /// a BitType unless IntegerType accepts it first.
        /// </summary>
        public static IDatatype TryCreateBuffer(string word)
        {
            // *** Try one type at a time ***
            var i = IntegerType.TryCreateBuffer(word);
            if (i != null)
                return i;

            var b = BitType.TryCreateBuffer(word);
            if (b != null)
                return b;

            var f = FloatType.TryCreateBuffer(word);
            if (f != null)
                return f;

            var s = StringType.TryCreateBuffer(word);
            if (s != null)
                return s;

            return null;
        }

        public bool RuntimeExists(GosbustProgram p)
        {
            // Constants never count as existing variables. For the other kinds, existence means a
            // read succeeds; any exception gives false, including the one every VectorAllElements
            // read throws.
            if (SourceBufferType == BufferTypes.Constant || SourceBufferType == BufferTypes.Unknown)
            {
                return false;
            }

            try
            {
                RuntimeExtract(p);
                return true;
            }
            catch
            {
                return false;
            }
        }        

        public T RuntimeExtract(GosbustProgram p)
        {
            switch (SourceBufferType)
            {
                case BufferTypes.Buffer:
                    return RuntimeExtractBuffer(p);
                case BufferTypes.Constant:
                    return Value;
                case BufferTypes.VectorAllElements:
                    throw new Exception(String.Format("All elements not implemented in current command: {0}", SourceCode));
                case BufferTypes.VectorSingleElement:
                    return RuntimeExtractVectorSingleElement(p);
                default:
                    throw new Exception(String.Format("Runtime data extraction failed: {0}", SourceCode));
            }
        }

        public void RuntimeStore(GosbustProgram p, T value)
        {
            switch (SourceBufferType)
            {
                case BufferTypes.Buffer:
                    RuntimeStoreBuffer(p, value);
                    break;
                case BufferTypes.Constant:
                    // Writes to a literal operand are refused rather than changing Value.
                    throw new Exception(String.Format("Cannot write to constant: {0}", SourceCode));
                case BufferTypes.VectorAllElements:
                    throw new Exception(String.Format("All elements not implemented in current command: {0}", SourceCode));
                case BufferTypes.VectorSingleElement:
                    RuntimeStoreVector(p, value);
                    break;
                default:
                    throw new Exception(String.Format("Runtime data extraction failed: {0}", SourceCode));
            }
        }

        public override string ToString()
        {
            return SourceCode;
        }

        protected abstract bool SourceCheckConstant(string word,out T value);

        protected abstract bool SourceCheckBuffer(string word);

        protected abstract bool SourceCheckArray(string word, out string vector);

        protected abstract T RuntimeExtractVectorSingleElement(GosbustProgram p);

        protected abstract T RuntimeExtractBuffer(GosbustProgram p);

        protected abstract void RuntimeStoreBuffer(GosbustProgram p, T value);

        protected abstract void RuntimeStoreVector(GosbustProgram p, T value);

        public abstract string DatatypeName
        {
            get;
        }

        public abstract T[] RuntimeGetArray(GosbustProgram p);
    }
}
