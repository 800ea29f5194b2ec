/*
 * Defines the contract every instruction implements: parse-time checking, run-time execution
 * against a GosbustProgram, a keyword list, a category and compact-form parsing. It also provides
 * shared helpers that check buffer names and constants and read bit buffers. errorMessage is set
 * by IsOk, Execute or the helpers, and is read back through GetErrorMessage after one of them
 * returns false.
 */
namespace Gosbust {
	using System;
	using System.Linq;
	using System.Globalization;
	using Gosbust.Datatypes;

	public abstract class InstructionBase {
		public abstract bool IsOk();

		public abstract bool Execute(GosbustProgram p);

		public abstract string Arguments {
			get;
		}

		public abstract string[] GetCommandNamesForMatch();

		public abstract string GetCategory();

		public abstract InstructionBase TryConstructFromShort(string cmdShort, int instructionIndex);

		/// <summary>
		/// Starts empty in the constructor. Subclasses overwrite it whenever they return false.
		/// </summary>
		protected string errorMessage { get; set; }

		public int InstructionIndex { get; private set; }

		public virtual string GetDoc() {
			return string.Format("No documentation is available for {0}.", this.CommandName);
		}

		public InstructionBase(int instructionIndex) {
			this.errorMessage = "";
			this.InstructionIndex = instructionIndex;
		}

		public string GetErrorMessage() {
			return this.errorMessage;
		}

		/// <summary>
		/// Used as a lookup table: a name passes when its upper-cased first character has an index
		/// in this string.
		/// </summary>
		protected static string AllCaps {
			get {
				return "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
			}
		}

		/// <summary>
		/// Gets the name of the comand.
		/// </summary>
		public string CommandName {
			get {
				// The first keyword is the canonical name used in messages and ToString.
				return this.GetCommandNamesForMatch()[0];
			}
		}

		internal static bool CheckStringBufferName(string name) {
			if (string.IsNullOrEmpty(name)) {
				return false;
			}

			// Exactly two characters: a letter in either case followed by "$". For example "b$"
			// passes, while "B" and "B$x" fail.
			if (name.Length == 2 && AllCaps.IndexOf(name.ToUpper().Substring(0, 1)) > -1 && name.Substring(1, 1) == "$") {
				return true;
			}

			return false;
		}

		internal static bool CheckBitBufferName(string name) {
			if (string.IsNullOrEmpty(name)) {
				return false;
			}

			if (name.Length == 2 && AllCaps.IndexOf(name.ToUpper().Substring(0, 1)) > -1 && name.Substring(1, 1) == "?") {
				return true;
			}

			return false;
		}

		internal static bool CheckFloatBufferName(string name) {
			if (string.IsNullOrEmpty(name)) {
				return false;
			}

			if (name.Length == 2 && AllCaps.IndexOf(name.ToUpper().Substring(0, 1)) > -1 && name.Substring(1, 1) == "#") {
				return true;
			}

			return false;
		}

		protected bool CheckIntValue(string value, out int result) {
			// Uses the current culture and default styles, unlike CheckFloatValue, which uses the
			// invariant culture.
			if (int.TryParse(value, out result)) {
				return true;
			}

			result = 0;

			return false;
		}

		protected bool CheckFloatValue(string value, out double result) {
			if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out result)) {
				return true;
			}

			result = 0.0;

			return false;
		}

		protected bool CheckBitValue(string value) {
			if (string.IsNullOrEmpty(value)) {
				return false;
			}

			// Only the exact strings "0" and "1" count, so "01" or "true" are rejected.
			return value == "0" || value == "1";
		}

		protected bool ExtractBitValueFromBitBuffer(GosbustProgram p, char BitBufferName, out bool Value) {
			Value = false;

			// A missing buffer produces a message that carries the instruction index, so the
			// failing line can be located.
			if (p.BitBufferExists(BitBufferName)) {
				try {
					Value = p.GetBitBuffer(BitBufferName);
					return true;
				}
				catch (Exception e) {
					errorMessage = string.Format("Failed to execute: {0} because of bit buffer {1} - {2}", CommandName, new string(new char[] { BitBufferName, '?' }), e.Message);
					return false;
				}
			} else {
				errorMessage = string.Format("Failed to execute instruction with index {0}: {1} because of bit buffer {2} - Bit buffer is read before assigned.", InstructionIndex, CommandName, new string(new char[] { BitBufferName, '?' }));
				return false;
			}
		}

		protected bool ExtractBitValueFromBitBufferOrConstant(GosbustProgram p, char BitBufferName, out bool Value) {
			// The characters '0' and '1' are treated as constants. Any other character is taken as
			// a bit buffer letter.
			if (BitBufferName == '0') {
				Value = false;
				return true;
			} else if (BitBufferName == '1') {
				Value = true;
				return true;
			} else {
				return ExtractBitValueFromBitBuffer(p, BitBufferName, out Value);
			}
		}

		protected string AddQuotesIfNeeded(string s) {
			if (string.IsNullOrEmpty(s)) {
				return "";
			}

			// Text with spaces that already starts with a quote is returned as is. Otherwise text
			// with spaces is wrapped, so "a b" becomes "\"a b\"".
			if (s.IndexOf(' ') > -1 && s.StartsWith("\"")) {
				return s;
			}

			if (s.IndexOf(' ') < 0) {
				return s;
			}

			return string.Format("\"{0}\"", s);
		}

		protected string RemoveQuotesIfNeeded(string s) {
			if (string.IsNullOrEmpty(s)) {
				return "";
			}

			if (s.StartsWith("\"") && s.EndsWith("\"")) {
				// Strips one pair of surrounding quotes, so "\"x\"" becomes "x".
				return s.Substring(1, s.Length - 2);
			}

			return s;
		}

		internal string GosbustName {
			get {
				return "[A-Z_][A-Z0-9_]*";
			}
		}

		public override string ToString() {
			// Trim drops the trailing space when Arguments is empty.
			return string.Format("{0} {1}", this.CommandName, this.Arguments).Trim();
		}
	}
}
