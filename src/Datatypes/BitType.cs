/*
 * Wraps one bit operand of the language: the constant 0 or 1, a bit variable written as a letter
 * followed by "?", or an element or range of a bit array written as "A?[i]" or "A?[...]". The
 * DatatypeBase constructor classifies the word by calling the three SourceCheck overrides here.
 * The Runtime overrides then read or write the program's bit storage, keyed by the upper-cased
 * first letter of the source.
 */
using System;
using System.Text.RegularExpressions;

namespace Gosbust.Datatypes
{
    public class BitType : DatatypeBase<bool>
    {
        public BitType(string word) : base(word)
        {

        }

        public override string DatatypeName
        {
            get
            {
                return "Bit";
            }
        }

        /// <summary>
        /// Hides the base's static factory. The checks are instance methods, so they run on the
        /// shared DummyBit instance. A null result means the word is no bit form; on a match, the
        /// new instance's constructor classifies the word again.
        /// </summary>
        public static new BitType TryCreateBuffer(string word)
        {
            bool dummyValue = false;
            string sourceRange = "";

            if (DatatypeBase<bool>.DummyBit.SourceCheckConstant(word, out dummyValue) ||
                 DatatypeBase<bool>.DummyBit.SourceCheckBuffer(word) ||
                 DatatypeBase<bool>.DummyBit.SourceCheckArray(word,out sourceRange))
            {
                return new BitType(word);
            }

            return null;
        }

        protected override bool SourceCheckBuffer(string word)
        {
            // The word is upper-cased first, so "a?" and "A?" both pass, while "AB?" and "A" do
            // not.
            return Regex.IsMatch(word.ToUpper(), @"^[A-Z]\?$");
        }

        public override bool[] RuntimeGetArray(GosbustProgram p)
        {
            return p.GetBitArrayBuffer(SourceCode[0]);
        }

        protected override bool SourceCheckArray(string word, out string vector)
        {
            vector = "";

            // Example: "x?[3]" matches, and the two Substring calls below cut out "3"; "x?[3+1]"
            // does not match.
            if (Regex.IsMatch(word.ToUpper(), @"^[A-Z]\?\[([A-Z]|[0-9]+|\.\.\.)\]$"))
            {
                vector = word.Substring(word.IndexOf("[") + 1);
                vector = vector.Substring(0, vector.IndexOf("]"));

                // The index is read as an integer at run time, so it is checked as one here.
                return vector == "..." || IntegerType.TryCreateBuffer(vector) != null;
            }

            return false;
        }

        protected override bool SourceCheckConstant(string word, out bool value)
        {
            // Only the exact strings "0" and "1" count, so " 1" and "true" are rejected.
            if (word == "0")
            {
                value = false;
                return true;
            }

            if (word == "1")
            {
                value = true;
                return true;
            }

            value = false;
            return false;
        }

        public static string RegexNoRange
        {
            get
            {
                // Unlike the source checks, this pattern has no anchors, accepts upper-case
                // letters only and leaves out the "..." range.
                return @"([A-Z]\?\[([A-Z]|[0-9]+)\])|([A-Z]\?)|([0-1])";
            }
        }

        protected override bool RuntimeExtractVectorSingleElement(GosbustProgram p)
        {
            // The index text is wrapped as an integer operand, so it is resolved through that
            // type's own extraction at run time.
            IntegerType i = new IntegerType(VectorSource);
            int n = i.RuntimeExtract(p);

            return p.GetBitArrayElement(SourceCode[0], n);
        }

        protected override bool RuntimeExtractBuffer(GosbustProgram p)
        {
            // Reading an undeclared bit throws, while RuntimeStoreBuffer writes without this
            // check.
            if (p.BitBufferExists(SourceCode[0]))
            {
                return p.GetBitBuffer(SourceCode[0]);
            }
            else
            {
                throw new Exception(String.Format("Undeclared bit: {0}", SourceCode));
            }
        }

        protected override void RuntimeStoreBuffer(GosbustProgram p, bool value)
        {
            p.SetBitBuffer(SourceCode[0], value);
        }

        protected override void RuntimeStoreVector(GosbustProgram p, bool value)
        {
            if (p.BitArrayBufferExists(SourceCode[0]))
            {
                IntegerType i = new IntegerType(VectorSource);
                int n = i.RuntimeExtract(p);

                var array = p.GetBitArrayBuffer(SourceCode[0]);

                // Example: for a five-element array an index of 4 is written, while 5 or -1
                // throws.
                if (n >= 0 && array.Length > n)
                {
                    array[n] = value;
                }
                else
                {
                    throw new Exception(String.Format("Bit array index out of bounds: {0}", SourceCode));
                }
            }
            else
            {
                throw new Exception(String.Format("Bit array does not exist: {0}", SourceCode));
            }
        }
    }
}
