/*
 * String counterpart of the integer operand. A word is a literal (quoted or bare), a letter
 * followed by "$" naming a string buffer, or such a name with a bracketed index naming an array
 * element. SourceCheckConstant rejects the buffer and array forms, then treats any other word as a
 * literal. Indices are evaluated as integer operands. Reads and writes go through the program's
 * string buffers, keyed by the first character of the source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Gosbust.Datatypes
{
	public struct MutableString
	{
		private string value;

		public string Value
		{
			// A default instance has a null field, which reads back as an empty string.
			get { return value ?? ""; }
			set { this.value = value; }
		}

		public override string ToString()
		{
			return Value;
		}
	}

	public class StringType : DatatypeBase<MutableString>
	{
		public StringType(string word)
			: base(word)
		{ }

		/// <summary>
		/// Wraps an empty source word.
		/// </summary>
		public StringType()
			: this("")
		{ }

		public override string DatatypeName
		{
			get { return "String"; }
		}

		public static StringType TryCreateBuffer(string word)
		{
			MutableString dummyValue = new MutableString();
			string dummyVector = "";

			// Because SourceCheckConstant accepts every word that is not a buffer or array form,
			// one of these checks succeeds for any non-null word, so a StringType is returned.
			if (DummyString.SourceCheckConstant(word, out dummyValue)
				|| DummyString.SourceCheckBuffer(word)
				|| DummyString.SourceCheckArray(word, out dummyVector))
			{
				return new StringType(word);
			}
			return null;
		}

		public override MutableString[] RuntimeGetArray(GosbustProgram p)
		{
			string[] stringArray = p.GetStringArrayBuffer(this.SourceCode[0]);
			List<MutableString> mstrings = new List<MutableString>();
			// Each element is wrapped in a new MutableString and collected into a new array, so
			// writing to the result does not change the program's array.
			stringArray.ToList().ForEach(x => mstrings.Add(new MutableString { Value = x }));
			return mstrings.ToArray();
		}

		/// <summary>
		/// The text is taken as source, not as a value: "A$" becomes a buffer reference, while "hi"
		/// becomes a literal.
		/// </summary>
		public static implicit operator StringType(string x)
		{
			return new StringType(x);
		}

		protected override bool SourceCheckBuffer(string word)
		{
			// One letter then a dollar sign, in any case: "a$" passes, "A" and "AB$" do not.
			return Regex.IsMatch(word.ToUpper(), @"^[A-Z]\$$");
		}

		protected override bool SourceCheckArray(string word, out string vector)
		{
			vector = "";
			// For "A$[I]" the two Substring calls leave vector as "I".
			if (Regex.IsMatch(word.ToUpper(), @"^[A-Z]\$\[([A-Z]|[0-9]+|\.\.\.)\]$"))
			{
				vector = word.Substring(word.IndexOf("[") + 1);
				vector = vector.Substring(0, vector.IndexOf("]"));

				MutableString dummyValue = new MutableString();
				return vector == "..." || SourceCheckBuffer(vector) || SourceCheckConstant(vector, out dummyValue);
			}
			return false;
		}

		protected override bool SourceCheckConstant(string word, out MutableString value)
		{
			// Buffer and array forms are ruled out first, because any remaining word counts as a
			// literal.
			if (SourceCheckBuffer(word))
			{
				value = new MutableString();
				return false;
			}

			string vector = "";
			if (SourceCheckArray(word, out vector))
			{
				value = new MutableString();
				return false;
			}

			value = new MutableString();

			// Surrounding double quotes are stripped, so "\"hi\"" gives hi; an unquoted word such
			// as hello is kept unchanged.
			if (word.StartsWith("\"") && word.EndsWith("\""))
				value.Value = word.Substring(1, word.Length - 2);
			else
				value.Value = word; 

			return true;
		}

		protected override MutableString RuntimeExtractVectorSingleElement(GosbustProgram p)
		{
			IntegerType iType = new IntegerType(VectorSource);
			// The index word, for example "2" or "I", is read as an integer operand.
			int index = iType.RuntimeExtract(p);

			return new MutableString { Value = p.GetStringArrayElement(SourceCode[0], index) };
		}

		protected override MutableString RuntimeExtractBuffer(GosbustProgram p)
		{
			if (p.StringBufferExists(SourceCode[0]))
				return new MutableString { Value = p.GetStringBuffer(SourceCode[0]) };
			else
				throw new Exception(string.Format("Undeclared string: {0}", this.SourceCode));
		}

		protected override void RuntimeStoreBuffer(GosbustProgram p, MutableString value)
		{
			// Only the first character names the buffer, so "A$" stores into buffer A.
			p.SetStringBuffer(this.SourceCode[0], value.Value);
		}

		protected override void RuntimeStoreVector(GosbustProgram p, MutableString value)
		{
			if (p.StringArrayBufferExists(this.SourceCode[0]))
			{
				IntegerType iType = new IntegerType(VectorSource);
				// The index is evaluated before the array is fetched, so a missing index buffer
				// throws first.
				int index = iType.RuntimeExtract(p);

				string[] stringArray = p.GetStringArrayBuffer(this.SourceCode[0]);

				// A negative index, or one at or past the length, is reported as out of range.
				if (index >= 0 && stringArray.Length > index)
					stringArray[index] = value.Value;
				else
					throw new Exception(string.Format("String array index out of bounds: {0}", this.SourceCode));
			}
			else
				throw new Exception(string.Format("String array does not exist: {0}", this.SourceCode));
		}
	}
}
