/*
 * Parses and evaluates integer operands written in program source. An operand is a number literal,
 * a single letter naming an integer buffer, or such a letter with a bracketed index naming an
 * array element. TryCreateBuffer wraps a word when any of the three source checks accepts it. At
 * run time, reads and writes go through the GosbustProgram's integer buffers, keyed by the first
 * character of the source text. An index is evaluated as an IntegerType of its own, so for "A[B]"
 * buffer B is read first.
 */
using System;
using System.Text.RegularExpressions;

namespace Gosbust.Datatypes
{
	public class IntegerType : DatatypeBase<int>
	{
		public IntegerType(string word)
			: base(word)
		{ }

		public override string DatatypeName
		{
			get { return "Integer"; }
		}

		public static IntegerType TryCreateBuffer(string word)
		{
			int dummyValue = 0;
			string dummyVector = "";

			// A word passing any one check is accepted: "7", "x" and "A[3]" all pass.
			if (DummyInt.SourceCheckConstant(word, out dummyValue) 
				|| DummyInt.SourceCheckBuffer(word)
				|| DummyInt.SourceCheckArray(word, out dummyVector))
			{
				return new IntegerType(word);
			}
			return null;
		}

		protected override bool SourceCheckBuffer(string word)
		{
			// Case is ignored and exactly one letter is allowed, so "a" passes but "AB" and "A1"
			// do not.
			return Regex.IsMatch(word.ToUpper(), @"^[A-Z]$");
		}

		public override int[] RuntimeGetArray(GosbustProgram p)
		{
			// Only the first character names the array, so "A[2]" addresses array A.
			return p.GetIntArrayBuffer(SourceCode[0]);
		}

		protected override bool SourceCheckArray(string word, out string vector)
		{
			vector = "";
			// The index may be a letter, digits or "..."; for "a[i]" the two Substring calls leave
			// vector as "i".
			if (Regex.IsMatch(word.ToUpper(), @"^[A-Z]\[([A-Z]|[0-9]+|\.\.\.)\]$"))
			{
				vector = word.Substring(word.IndexOf("[") + 1);
				vector = vector.Substring(0, vector.IndexOf("]"));

				int dummyValue = 0;
				return vector == "..." || SourceCheckBuffer(vector) || SourceCheckConstant(vector, out dummyValue);
			}
			return false;
		}

		protected override bool SourceCheckConstant(string word, out int value)
		{
			// Any text int.TryParse accepts counts, including a leading minus sign; values outside
			// the int range fail.
			return int.TryParse(word, out value);
		}

		protected override int RuntimeExtractVectorSingleElement(GosbustProgram p)
		{
			IntegerType iType = new IntegerType(VectorSource);
			// The index word, such as "3" or "B", is evaluated as an integer operand in its own
			// right.
			int index = iType.RuntimeExtract(p);

			return p.GetIntArrayElement(SourceCode[0], index);
		}

		protected override int RuntimeExtractBuffer(GosbustProgram p)
		{
			if (p.IntBufferExists(SourceCode[0]))
				return p.GetIntBuffer(SourceCode[0]);
			else
				throw new Exception(string.Format("Undeclared integer: {0}", this.SourceCode));
		}

		protected override void RuntimeStoreBuffer(GosbustProgram p, int value)
		{
			p.SetIntBuffer(this.SourceCode[0], value);
		}

		protected override void RuntimeStoreVector(GosbustProgram p, int value)
		{
			if (p.IntArrayBufferExists(this.SourceCode[0]))
			{
				IntegerType iType = new IntegerType(VectorSource);
				// The index is evaluated before the array is fetched, so an undeclared index
				// buffer throws first.
				int index = iType.RuntimeExtract(p);

				int[] intArray = p.GetIntArrayBuffer(this.SourceCode[0]);

				// A negative index, or one equal to or past the length, is reported as out of range.
				if (index >= 0 && intArray.Length > index)
					intArray[index] = value;
				else
					throw new Exception(string.Format("Integer array index out of bounds: {0}", this.SourceCode));
			}
			else
				throw new Exception(string.Format("Integer array does not exist: {0}", this.SourceCode));
		}
	}
}
