/*
 * Float counterpart of BitType: the operand is a numeric literal, a float variable written as a
 * letter followed by "#", or an element or range of a float array written as "A#[i]" or "A#[...]".
 * Classification happens in the DatatypeBase constructor through the SourceCheck overrides. The
 * Runtime overrides move double values in and out of the program's float storage, keyed by the
 * upper-cased letter.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Globalization;

namespace Gosbust.Datatypes
{
    public class FloatType : DatatypeBase<double>
    {
        public FloatType(string word) : base(word)
        {

        }

        public override string DatatypeName
        {
            get
            {
                return "Float";
            }
        }

        /// <summary>
        /// Runs the checks on the shared DummyFloat instance and returns null when none matches. On
        /// a match, the new instance's constructor classifies the word again.
        /// </summary>
        public static new FloatType TryCreateBuffer(string word)
        {
            double dummyValue = 0.0;
            string sourceRange = "";

            if (DatatypeBase<double>.DummyFloat.SourceCheckConstant(word, out dummyValue) ||
                 DatatypeBase<double>.DummyFloat.SourceCheckBuffer(word) ||
                 DatatypeBase<double>.DummyFloat.SourceCheckArray(word,out sourceRange))
            {
                return new FloatType(word);
            }

            return null;
        }

        protected override bool SourceCheckBuffer(string word)
        {
            return Regex.IsMatch(word.ToUpper(), @"^[A-Z]#$");
        }

        public override double[] RuntimeGetArray(GosbustProgram p)
        {
            return p.GetFloatArrayBuffer(SourceCode[0]);
        }

        protected override bool SourceCheckArray(string word, out string vector)
        {
            vector = "";

            // Example: "b#[i]" yields the index text "i", which must still pass
            // IntegerType.TryCreateBuffer.
            if (Regex.IsMatch(word.ToUpper(), @"^[A-Z]#\[([A-Z]|[0-9]+|\.\.\.)\]$"))
            {
                vector = word.Substring(word.IndexOf("[") + 1);
                vector = vector.Substring(0, vector.IndexOf("]"));

                // The index is read as an integer at run time, so it is checked as one here.
                return vector == "..." || IntegerType.TryCreateBuffer(vector) != null;
            }

            return false;
        }

        protected override bool SourceCheckConstant(string word, out double value)
        {
            // NumberStyles.Any with the invariant culture accepts more than plain decimals: "1e3"
            // and "1,000" both give 1000, and "(2)" gives -2. Integer text also passes, so the
            // type order in DatatypeBase.TryCreateBuffer decides whether "5" becomes a float.
            return double.TryParse(word, NumberStyles.Any, CultureInfo.InvariantCulture, out value);
        }        

        protected override double RuntimeExtractVectorSingleElement(GosbustProgram p)
        {
            IntegerType i = new IntegerType(VectorSource);
            int n = i.RuntimeExtract(p);

            return p.GetFloatArrayElement(SourceCode[0], n);
        }

        protected override double RuntimeExtractBuffer(GosbustProgram p)
        {
            // Reading an undeclared float throws, while RuntimeStoreBuffer writes without this
            // check.
            if (p.FloatBufferExists(SourceCode[0]))
            {
                return p.GetFloatBuffer(SourceCode[0]);
            }
            else
            {
                throw new Exception(String.Format("Undeclared float: {0}", SourceCode));
            }
        }

        protected override void RuntimeStoreBuffer(GosbustProgram p, double value)
        {
            p.SetFloatBuffer(SourceCode[0], value);
        }

        protected override void RuntimeStoreVector(GosbustProgram p, double value)
        {
            if (p.FloatArrayBufferExists(SourceCode[0]))
            {
                IntegerType i = new IntegerType(VectorSource);
                int n = i.RuntimeExtract(p);

                var array = p.GetFloatArrayBuffer(SourceCode[0]);

                // Indices from 0 to Length - 1 are written; a negative or too-large index throws
                // before the array is touched.
                if (n >= 0 && array.Length > n)
                {
                    array[n] = value;
                }
                else
                {
                    throw new Exception(String.Format("Float array index out of bounds: {0}", SourceCode));
                }
            }
            else
            {
                throw new Exception(String.Format("Float array does not exist: {0}", SourceCode));
            }
        }
    }
}
