/*
 * Discovers every concrete InstructionBase subclass in the running assembly by reflection and
 * keeps one placeholder instance of each. Those placeholders map source keywords, or compact
 * operator forms, to instructions. Each instruction class pairs a static ConstructObject, which
 * pops its operands from a WordList, with a static CreateDummy that is used only for matching.
 * IsOk checks operand shapes at parse time. Execute reads and writes the GosbustProgram buffers at
 * run time. AndB combines two bits into a third bit buffer, Arry allocates a typed array buffer,
 * and Conv moves a value between datatypes and reports success through a result bit.
 */
namespace Gosbust {
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Reflection;
	using System.Text.RegularExpressions;
	using Gosbust.Datatypes;
	using System.Text;

	/// <summary>
	///     Contains all instructions and their signatures.
	///     Factory creation of commands.
	/// </summary>
	class CommandFactory {
		/// <summary>
		/// Filled once by the static constructor, with one instance per instruction type in the
		/// order reflection returns the types. The lookups below scan it in that order, so the
		/// first match wins when keywords or short patterns overlap.
		/// </summary>
		private static List<InstructionBase> instruction_dummies;

		/// <summary>
		/// Fail-fast check of configuration.
		/// Reports MissingMethodException or InvalidCastException on the console.
		/// </summary>
		static CommandFactory() {
			// Holds the type currently being instantiated so the catch-all handler can name it. It
			// stays null during the first signature pass, so a failure there prints "[unknown]".
			Type t = null;
			try {
				instruction_dummies = new List<InstructionBase>();

				// Check programming errors in the instructions.
				var instructionTypes = Assembly.GetExecutingAssembly().GetTypes().Where(t2 => !t2.IsAbstract && t2.IsSubclassOf(typeof(InstructionBase))).ToArray();
				// The first pass checks that every type has a public CreateDummy returning exactly
				// that type before any instance is created. A single bad signature therefore stops
				// the whole setup with the dummy list still empty.
				foreach (var instructionType in instructionTypes) {
					var method = instructionType.GetMethod("CreateDummy");
					if (method == null) {
						// GetMethod without binding flags finds only public members, so a private
						// or internal CreateDummy counts as missing here.
						throw new MissingMethodException(string.Format("Missing implementation of CreateDummy in {0}.", instructionType.Name));
					}
					if (method.ReturnType != instructionType) {
						throw new MissingMethodException(string.Format("Erroneous implementation of CreateDummy in {0}.", instructionType.Name));
					}
				}

				// Create all instruction dummies.
				foreach (var instructionType in instructionTypes) {
					t = instructionType;
					// Called as a static method with no target and no arguments. An exception
					// thrown inside CreateDummy arrives wrapped in a TargetInvocationException and
					// is handled by the last catch, which names the type held in t.
					instruction_dummies.Add((InstructionBase)(instructionType.InvokeMember("CreateDummy", BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod, null, null, null)));

					// Check serialization support.
					var method = instructionType.GetMethod("ConstructObject");
					// The parser later invokes ConstructObject with (index, keyword, WordList).
					// Only its presence and its exact return type are checked here, not its
					// parameter list.
					if (method == null) {
						throw new MissingMethodException(string.Format("Type {0}: Missing ConstructObject.", instructionType.Name));
					}
					if (method.ReturnType != instructionType) {
						throw new InvalidCastException(string.Format("Type {0}: ConstructObject fails to create.", instructionType.Name));
					}
				}
			}
			catch (MissingMethodException mme) {
				// Errors are printed in red and not rethrown, so the program keeps running. The
				// dummy list keeps only the instances added before the failure, and later lookups
				// see only those.
				var oFC = Console.ForegroundColor;
				Console.ForegroundColor = ConsoleColor.Red;
				Console.WriteLine(mme.Message);
				// Restores the caller's colour so later console output is not left red.
				Console.ForegroundColor = oFC;
			}
			catch (InvalidCastException ice) {
				var oFC = Console.ForegroundColor;
				Console.ForegroundColor = ConsoleColor.Red;
				Console.WriteLine(ice.Message);
				Console.ForegroundColor = oFC;
			}
			catch {
				var oFC = Console.ForegroundColor;
				Console.ForegroundColor = ConsoleColor.Red;
				Console.WriteLine(string.Format("Erroneous implementation in {0}: CreateDummy", t == null ? "[unknown]" : t.Name));
				Console.ForegroundColor = oFC;
			}
		}

		/// <summary>
		/// All instructions are available for query.
		/// </summary>
		public static List<InstructionBase> InstructionDummies { get { return instruction_dummies; } }

		/// <summary>
		/// Gets a command type from a keyword match.
		/// </summary>
		public static Type GetCommandTypeFromKeywordMatch(string Cmd) {
			// The comparison ignores case, so "andb" and "ANDB" both match. The runtime type is
			// returned so the parser can reflect on its static ConstructObject. The result is null
			// when no dummy claims the word.
			foreach (var ic in instruction_dummies) {
				foreach (var text in ic.GetCommandNamesForMatch()) {
					if (string.Compare(text, Cmd, true) == 0) {
						return ic.GetType();
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Gets a command from a keyword match.
		/// </summary>
		public static InstructionBase GetCommandFromKeywordMatch(string Cmd) {
			// Same scan as above, but it returns the shared dummy itself, not a new instance. Any
			// change made to the returned object is seen by every later lookup.
			foreach (var ic in instruction_dummies) {
				foreach (var text in ic.GetCommandNamesForMatch()) {
					if (string.Compare(text, Cmd, true) == 0) {
						return ic;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns command from shortname if the command contains multiple tokens. Otherwise returns null.
		/// </summary>
		public static InstructionBase GetCommandFromShort(string CmdShort, int instructionIndex) {
			// Each dummy tries to read the whole word as its compact form. The first non-null
			// result is a new instance carrying the given index. Types whose TryConstructFromShort
			// always returns null, such as Arry, never match here.
			foreach (var ic in instruction_dummies) {
				var instruction = ic.TryConstructFromShort(CmdShort, instructionIndex);
				if (instruction != null) {
					return instruction;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Perform a bit AND.
	/// </summary>
	class AndB : InstructionBase {
		/// <summary>
		/// Name of the first bit buffer.
		/// </summary>
		public string BitBuffer1 { get; set; }

		/// <summary>
		/// Name of the second bit buffer.
		/// </summary>
		public string BitBuffer2 { get; set; }

		/// <summary>
		/// Name of the third bit buffer.
		/// </summary>
		public string BitBuffer3 { get; set; }

		/// <summary>
		/// Operands are stored as raw text. They are checked only when IsOk runs, so construction
		/// itself never fails on bad names.
		/// </summary>
		public AndB(int instructionIndex, string bitBuffer1, string bitBuffer2, string bitBuffer3)
			: base(instructionIndex) {
			BitBuffer1 = bitBuffer1;
			BitBuffer2 = bitBuffer2;
			BitBuffer3 = bitBuffer3;
		}

		/// <summary>
		/// Pops three words in order: the first bit buffer, then the second bit buffer or constant,
		/// then the target. Because these words are consumed here, the parser never treats them as
		/// commands.
		/// </summary>
		public static AndB ConstructObject(int instructionIndex, string CmdU, WordList list) {
			return new AndB(instructionIndex, list.PopString(), list.PopString(), list.PopString());
		}

		/// <summary>
		/// Returns an instance of an AndB object that allows 
		/// for pattern matching and parameter checking.
		/// </summary>
		public static AndB CreateDummy() {
			// Empty operands make this instance fail IsOk, so it serves only for keyword and
			// short-form matching.
			return new AndB(0, "", "", "");
		}

		/// <summary>
		/// Gets a list of keywords that trigger this instruction from parsing.
		/// </summary>
		public override string[] GetCommandNamesForMatch() {
			// The single keyword also serves as CommandName, and therefore as the first word of
			// ToString.
			return new[] { "ANDB" };
		}

		/// <summary>
		/// Check whether instruction is okay. If it is not, a 
		/// precise error message can be obtained.
		/// </summary>
		public override bool IsOk() {
			// The first operand must be exactly a letter followed by "?", such as "A?". A constant
			// is rejected in this position.
			if (!CheckBitBufferName(this.BitBuffer1)) {
				errorMessage = "Bit buffer names are A? to Z?. Check first argument.";
				return false;
			}

			// The second operand may also be a bit constant, but CheckBitValue accepts only the
			// exact strings "0" and "1".
			if (!CheckBitBufferName(this.BitBuffer2) && !CheckBitValue(this.BitBuffer2)) {
				errorMessage = "Bit buffer names are A? to Z?. Check second argument.";
				return false;
			}

			// The third operand is written, so it must be a buffer name. A constant is not allowed
			// here.
			if (!CheckBitBufferName(this.BitBuffer3)) {
				errorMessage = "Bit buffer names are A? to Z?. Check third argument.";
				return false;
			}

			return true;
		}

		public override bool Execute(GosbustProgram p) {
			// Only the first operand is checked up front. The second is checked inside
			// ExtractBitValueFromBitBufferOrConstant, and the target is only written, so it need
			// not exist yet.
			if (!p.BitBufferExists(this.BitBuffer1[0])) {
				errorMessage = string.Format("Failed to execute instruction with index {0}: {1} {2} - Bit buffer is read before assigned.", InstructionIndex, CommandName, BitBuffer1);
				return false;
			}

			// Repeats the parse-time rule for the second operand at run time.
			if (!CheckBitBufferName(this.BitBuffer2) && !CheckBitValue(this.BitBuffer2)) {
				errorMessage = "Bit buffer names are A? to Z?.";
				return false;
			}

			try {
				var b1 = false;
				// Only the first character of each operand is passed on, so "A?" becomes 'A'.
				var ok1 = ExtractBitValueFromBitBuffer(p, BitBuffer1[0], out b1);

				var b2 = false;
				// For a constant, the character '0' or '1' yields the value directly. Example:
				// with operands "A?", "1", "C?" and A holding true, b1 = true and b2 = true, so
				// true is stored in C.
				var ok2 = ExtractBitValueFromBitBufferOrConstant(p, BitBuffer2[0], out b2);

				// Both extractions have already run by this point. If either fails, the message it
				// set is replaced by the generic one below.
				if (ok1 & ok2) {
					p.SetBitBuffer(this.BitBuffer3[0], b1 & b2);
					return true;
				}

				errorMessage = string.Format("Failed to execute: {0}", this.CommandName);
				return false;
			}
			catch (Exception e) {
				errorMessage = string.Format("Failed to execute: {0} - {1}", this.CommandName, e.Message);
				return false;
			}
		}

		/// <summary>
		/// Attempts to return arguments as string. If instruction is invalid, an empty string is returned instead.
		/// </summary>
		public override string Arguments {
			get {
				// Space-separated in the same order that ConstructObject pops, so ToString gives
				// text like "ANDB A? B? C?".
				return string.Format("{0} {1} {2}", BitBuffer1, BitBuffer2, BitBuffer3);
			}
		}

		/// <summary>
		/// Tries to construct a complete instruction from a string.
		/// Returns a instruction if successful, otherwise null.
		/// </summary>
		public override InstructionBase TryConstructFromShort(string cmdShort, int instructionIndex) {
			string cmdBitBuffer1;
			string cmdBitBuffer2;
			string cmdBitBuffer3;

			// The index is passed straight to the new instance. The dummy's own operands play no
			// part.
			if (IsShort(cmdShort, out cmdBitBuffer1, out cmdBitBuffer2, out cmdBitBuffer3)) {
				return new AndB(instructionIndex, cmdBitBuffer1, cmdBitBuffer2, cmdBitBuffer3);
			}
			return null;
		}

		/// <summary>
		/// Reads the compact form, for example "a?&amp;1&gt;&gt;c?". The target becomes "c?" (text
		/// after "&gt;&gt;"), the remaining "a?&amp;1" gives the first operand "a?" (first two
		/// characters) and the second operand "1" (text after "&amp;"). Matching ignores case, and
		/// the letters keep their original case in the outputs.
		/// </summary>
		public static bool IsShort(string word, out string bitBuffer1, out string bitBuffer2, out string bitBuffer3) {
			bitBuffer1 = "";
			bitBuffer2 = "";
			bitBuffer3 = "";

			string pattern = "^[A-Z]\\?\\&([A-Z]\\?|[0|1]+)>>[A-Z]\\?";

			if (Regex.IsMatch(word, pattern, RegexOptions.IgnoreCase)) {
				// The target is everything after the first ">>". Whether it is a valid name is
				// left to IsOk, which requires exactly two characters.
				bitBuffer3 = word.Substring(word.IndexOf(">>") + 2);
				word = word.Substring(0, word.IndexOf(">>"));

				// The first operand is always two characters; the pattern's start guarantees a
				// letter followed by "?".
				bitBuffer1 = word.Substring(0, 2);

				// The second operand is the text between "&" and ">>", either a bit buffer name or
				// a run of digits.
				bitBuffer2 = word.Substring(word.IndexOf("&") + 1);

				return true;
			}

			return false;
		}

		public override string GetCategory() {
			return "Logical operators";
		}
	}

	/// <summary>
	/// Prepare array(s)
	/// </summary>
	class Arry : InstructionBase {
		/// <summary>
		/// Built from the operand text by TryCreateBuffer. Its SourceDatatype selects which kind of
		/// array Execute allocates, and its SourceBufferType tells a named buffer from a constant.
		/// </summary>
		public IDatatype ArrayBuffer { get; set; }
		/// <summary>
		/// May be an integer constant or an integer buffer. Its value is only resolved at Execute.
		/// </summary>
		public IntegerType ArrayCountBuffer { get; set; }

		public Arry(int instructionIndex, string buffer, string count)
			: base(instructionIndex) {
			this.ArrayBuffer = DatatypeBase<int>.TryCreateBuffer(buffer);
			this.ArrayCountBuffer = new IntegerType(count);
		}

		public static Arry ConstructObject(int instructionIndex, string CmdU, WordList list) {
			return new Arry(instructionIndex, list.PopString(), list.PopString());
		}

		public static Arry CreateDummy() {
			// Placeholder operands let the constructor run without a program. The instance serves
			// only for matching.
			return new Arry(0, "A", "1");
		}

		public override bool IsOk() {
			// Only a named buffer is accepted as the first operand. A constant is rejected because
			// there would be nothing to store the array in.
			if (this.ArrayBuffer.SourceBufferType != BufferTypes.Buffer) {
				errorMessage = "First argument must be a buffer like A, A?, A# or A$.";
				return false;
			}
			return true;
		}

		public override bool Execute(GosbustProgram p) {
			try {
				// Resolved at run time, so the size may come from a buffer assigned earlier. A
				// negative count makes the array allocation throw OverflowException, which is
				// caught below.
				var count = this.ArrayCountBuffer.RuntimeExtract(p);

				var datatype = this.ArrayBuffer.SourceDatatype;
				// Each case stores a new array of count elements under the buffer's letter. The
				// elements start as false, 0.0, 0 or null respectively.
				switch (datatype) {
					case Datatypes.Datatypes.Bit:
						var bits = new bool[count];
						// Only the letter is passed on. The datatype has already chosen which Set
						// method, and therefore which array family, receives it.
						p.SetBitArrayBuffer(ArrayBuffer.SourceCode[0], bits);
						return true;
					case Datatypes.Datatypes.Float:
						var floats = new double[count];
						p.SetFloatArrayBuffer(ArrayBuffer.SourceCode[0], floats);
						return true;
					case Datatypes.Datatypes.Integer:
						var ints = new int[count];
						p.SetIntArrayBuffer(ArrayBuffer.SourceCode[0], ints);
						return true;
					case Datatypes.Datatypes.String:
						var strings = new string[count];
						p.SetStringArrayBuffer(ArrayBuffer.SourceCode[0], strings);
						return true;
					default:
						return false;
				}
			}
			catch (Exception e) {
				// ToString yields text like "ARRY A 10" for the message.
				errorMessage = string.Format("Failed to execute: {0} - {1}.", this.ToString(), e.Message);
				return false;
			}
		}

		/// <summary>
		/// Attempts to return arguments as string. If instruction is invalid, an empty string is returned instead.
		/// </summary>
		public override string Arguments {
			get {
				return string.Format("{0} {1}", this.ArrayBuffer.SourceCode, this.ArrayCountBuffer.SourceCode);
			}
		}

		/// <summary>
		/// Gets a list of keywords that trigger this instruction from parsing.
		/// </summary>
		public override string[] GetCommandNamesForMatch() {
			return new[] { "ARRY" };
		}

		public override string GetCategory() {
			return "Arrays";
		}

		public override InstructionBase TryConstructFromShort(string cmdShort, int instructionIndex) {
			// ARRY has no compact form, so it can only be written with its keyword.
			return null;
		}

		public override string GetDoc() {
			var sb = new StringBuilder(300);
			sb.Append("ARRY A 10\r\n");
			sb.Append("Creates an array.\r\n");
			sb.Append(" - A defines name (A-Z) and type. Types are $, #, ? or default (integer).\r\n");
			sb.Append(" - 10 is an integer constant or an initialized integer buffer defining the size.");
			return sb.ToString();
		}
	}

	/// <summary>
	/// Perform a data conversion.
	/// </summary>
	class Conv : InstructionBase {
		/// <summary>
		/// The value to convert. It must already be assigned when Execute runs.
		/// </summary>
		public IDatatype SourceBuffer { get; set; }
		/// <summary>
		/// Receives the converted value. IsOk rejects a constant here.
		/// </summary>
		public IDatatype TargetBuffer { get; set; }
		/// <summary>
		/// Set to true only when a conversion succeeds, and reset to false at the start of every
		/// Execute.
		/// </summary>
		public BitType ResultBitBuffer { get; set; }

		public Conv(int instructionIndex, string sourceBuffer, string targetBuffer, string resultBitBuffer)
			: base(instructionIndex) {
			this.SourceBuffer = DatatypeBase<int>.TryCreateBuffer(sourceBuffer);
			this.TargetBuffer = DatatypeBase<int>.TryCreateBuffer(targetBuffer);
			this.ResultBitBuffer = new BitType(resultBitBuffer);
		}

		public static Conv ConstructObject(int instructionIndex, string CmdU, WordList list) {
			return new Conv(instructionIndex, list.PopString(), list.PopString(), list.PopString());
		}

		public static Conv CreateDummy() {
			// Source and target share a datatype here, so this instance fails IsOk and serves only
			// for matching.
			return new Conv(0, "A", "A", "A?");
		}

		/// <summary>
		/// Gets a list of keywords that trigger this instruction from parsing.
		/// </summary>
		public override string[] GetCommandNamesForMatch() {
			// Either keyword selects Conv. CommandName and ToString use the first, "CONV".
			return new[] { "CONV", "CONVERT" };
		}

		public override bool IsOk() {
			// Same-datatype pairs are rejected at parse time. The "cannot be converted to"
			// branches in Execute repeat this rule.
			if (this.SourceBuffer.SourceDatatype == this.TargetBuffer.SourceDatatype) {
				errorMessage = "Source and target cannot be of same type.";
				return false;
			}

			if (this.TargetBuffer.SourceBufferType == BufferTypes.Constant) {
				errorMessage = "Target cannot be a constant.";
				return false;
			}

			if (this.ResultBitBuffer.SourceBufferType == BufferTypes.Constant) {
				errorMessage = "Result bit cannot be a constant.";
				return false;
			}

			return true;
		}

		public override bool Execute(GosbustProgram p) {
			// The result bit is cleared first, so any early exit, failed parse or exception leaves
			// it false.
			try {
				// Clear end result.
				this.ResultBitBuffer.RuntimeStore(p, false);

				// Get value.
				switch (this.SourceBuffer.SourceDatatype) {
					// Each source case first checks that the buffer has been assigned. An
					// unassigned source is a real error that stops execution, unlike a failed
					// conversion.
					case Datatypes.Datatypes.Bit:
						if (!this.SourceBuffer.RuntimeExists(p)) {
							errorMessage = string.Format("Failed to execute: CONV - Bit buffer {0} is read before assigned.", SourceBuffer);
							return false;
						}

						var b = (this.SourceBuffer as BitType).RuntimeExtract(p);

						// Assign value to buffer of target type.
						switch (TargetBuffer.SourceDatatype) {
							case Datatypes.Datatypes.Bit:
								errorMessage = "A bit cannot be converted to a bit.";
								return false;
							// A bit maps to 1.0 or 0.0 here, to 1 or 0 for an integer, and to "1"
							// or "0" for a string.
							case Datatypes.Datatypes.Float:
								(this.TargetBuffer as FloatType).RuntimeStore(p, b ? 1.0 : 0.0);
								this.ResultBitBuffer.RuntimeStore(p, true);
								break;
							case Datatypes.Datatypes.Integer:
								(this.TargetBuffer as IntegerType).RuntimeStore(p, b ? 1 : 0);
								this.ResultBitBuffer.RuntimeStore(p, true);
								break;
							case Datatypes.Datatypes.String:
								var ss = new MutableString();
								ss.Value = b ? "1" : "0";
								(this.TargetBuffer as StringType).RuntimeStore(p, ss);
								this.ResultBitBuffer.RuntimeStore(p, true);
								break;
						}
						break;

					case Datatypes.Datatypes.Float:
						if (!this.SourceBuffer.RuntimeExists(p)) {
							errorMessage = string.Format("Failed to execute: CONV - Float buffer {0} is read before assigned.", SourceBuffer);
							return false;
						}

						var d = (this.SourceBuffer as FloatType).RuntimeExtract(p);

						// Assign value to buffer of target type.
						switch (TargetBuffer.SourceDatatype) {
							case Datatypes.Datatypes.Bit:
								errorMessage = "A float cannot be converted to a bit.";
								return false;
							case Datatypes.Datatypes.Float:
								errorMessage = "A float cannot be converted to a float.";
								return false;
							// The cast truncates toward zero: 3.9 becomes 3 and -2.5 becomes -2.
							case Datatypes.Datatypes.Integer:
								// A value out of the integer range, or NaN, throws here and leaves
								// the result bit false.
								(this.TargetBuffer as IntegerType).RuntimeStore(p, checked((int)d));
								this.ResultBitBuffer.RuntimeStore(p, true);
								break;
							case Datatypes.Datatypes.String:
								var ss = new MutableString();
								// Invariant culture always writes "." as the decimal separator, so
								// 2.5 becomes "2.5" regardless of the machine's locale.
								ss.Value = d.ToString(CultureInfo.InvariantCulture);
								(this.TargetBuffer as StringType).RuntimeStore(p, ss);
								this.ResultBitBuffer.RuntimeStore(p, true);
								break;
						}
						break;

					case Datatypes.Datatypes.Integer:
						if (!this.SourceBuffer.RuntimeExists(p)) {
							errorMessage = string.Format("Failed to execute: CONV - Int buffer {0} is read before assigned.", SourceBuffer);
							return false;
						}

						var i = (this.SourceBuffer as IntegerType).RuntimeExtract(p);

						// Assign value to buffer of target type.
						switch (TargetBuffer.SourceDatatype) {
							// Any non-zero integer gives true: 5 and -1 become true, and 0 becomes
							// false.
							case Datatypes.Datatypes.Bit:
								(this.TargetBuffer as BitType).RuntimeStore(p, i != 0);
								this.ResultBitBuffer.RuntimeStore(p, true);
								break;
							// The int widens to double without loss, so 7 is stored as 7.0.
							case Datatypes.Datatypes.Float:
								(this.TargetBuffer as FloatType).RuntimeStore(p, i);
								this.ResultBitBuffer.RuntimeStore(p, true);
								break;
							case Datatypes.Datatypes.Integer:
								errorMessage = "An int cannot be converted to an int.";
								return false;
							case Datatypes.Datatypes.String:
								var ss = new MutableString();
								ss.Value = i.ToString(CultureInfo.InvariantCulture);
								(this.TargetBuffer as StringType).RuntimeStore(p, ss);
								this.ResultBitBuffer.RuntimeStore(p, true);
								break;
						}
						break;

					case Datatypes.Datatypes.String:
						if (!this.SourceBuffer.RuntimeExists(p)) {
							errorMessage = string.Format("Failed to execute: CONV - String buffer {0} is read before assigned.", SourceBuffer);
							return false;
						}

						var s = (this.SourceBuffer as StringType).RuntimeExtract(p);

						// Assign value to buffer of target type.
						switch (TargetBuffer.SourceDatatype) {
							case Datatypes.Datatypes.Bit:
								// The match is exact and case-sensitive. "True" or "YES" hit the
								// default case, which leaves the target untouched and the result
								// bit false.
								switch (s.Value) {
									case "true":
									case "yes":
									case "1":
										(this.TargetBuffer as BitType).RuntimeStore(p, true);
										this.ResultBitBuffer.RuntimeStore(p, true);
										break;
									case "false":
									case "no":
									case "0":
										(this.TargetBuffer as BitType).RuntimeStore(p, false);
										this.ResultBitBuffer.RuntimeStore(p, true);
										break;
									default:
										break;
								}

								break;
							case Datatypes.Datatypes.Float:
								// NumberStyles.Any with invariant culture accepts thousands
								// separators and exponents, so "1,000.5" gives 1000.5 and "1e3"
								// gives 1000. On failure the target is left untouched.
								double result = 0.0;
								if (double.TryParse(s.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out result)) {
									(this.TargetBuffer as FloatType).RuntimeStore(p, result);
									this.ResultBitBuffer.RuntimeStore(p, true);
								}
								break;
							case Datatypes.Datatypes.Integer:
								// With NumberStyles.Any, "1,000" parses to 1000 and "2.0" to 2,
								// but "2.5" fails because its fraction is not zero. On failure the
								// target is left untouched.
								int intResult = 0;
								if (int.TryParse(s.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out intResult)) {
									(this.TargetBuffer as IntegerType).RuntimeStore(p, intResult);
									this.ResultBitBuffer.RuntimeStore(p, true);
								}
								break;
							case Datatypes.Datatypes.String:
								errorMessage = "A string cannot be converted to a string.";
								return false;
						}
						break;
				}
			}
			catch {
				// Conversion failure is not an exception/error. No error message.
			}
			// Failed parses and exceptions still return true, so the program continues and the
			// script must test the result bit. Only an unassigned source or a same-type pair stops
			// execution.
			return true;
		}

		/// <summary>
		/// Attempts to return arguments as string. If instruction is invalid, an empty string is returned instead.
		/// </summary>
		public override string Arguments {
			get {
				// The operand order matches the order in which ConstructObject pops them.
				return string.Format("{0} {1} {2}", this.SourceBuffer.SourceCode, this.TargetBuffer.SourceCode, this.ResultBitBuffer.SourceCode);
			}
		}

		/// <summary>
		/// Tries to construct a complete instruction from a string.
		/// Returns a instruction if successful, otherwise null.
		/// </summary>
		public override InstructionBase TryConstructFromShort(string cmdShort, int instructionIndex) {
			string cmdSourceBuffer;
			string cmdTargetBuffer;
			string cmdResultBuffer;

			if (IsShort(cmdShort, out cmdSourceBuffer, out cmdTargetBuffer, out cmdResultBuffer)) {
				return new Conv(instructionIndex, cmdSourceBuffer, cmdTargetBuffer, cmdResultBuffer);
			}
			return null;
		}

		/// <summary>
		/// Reads the compact form "A$&gt;&gt;B&gt;&gt;C?". The pattern is anchored at both ends, so
		/// splitting on "&gt;&gt;" always yields exactly three parts. The first two parts are a
		/// letter with an optional "?", "#" or "$", and the third must be a bit buffer.
		/// </summary>
		public static bool IsShort(string word, out string sourceBuffer, out string targetBuffer, out string resultBuffer) {
			sourceBuffer = "";
			targetBuffer = "";
			resultBuffer = "";

			string pattern = "^[A-Z](\\?|#|\\$)?>>[A-Z](\\?|#|\\$)?>>[A-Z]\\?$";

			if (Regex.IsMatch(word, pattern, RegexOptions.IgnoreCase)) {
				var q = Regex.Split(word, ">>");

				sourceBuffer = q[0];
				targetBuffer = q[1];
				resultBuffer = q[2];

				return true;
			}

			return false;
		}

		public override string GetCategory() {
			return "Data conversion";
		}

		public override string GetDoc() {
			var sb = new StringBuilder(300);
			sb.Append("CONV A$ B C?\r\n");
			sb.Append("Converts a type to another and sets 1 to the third argument if successful.\r\n");
			sb.Append(" - The first argument must be an initialized buffer.\r\n");
			sb.Append(" - The second argument must be a buffer.\r\n");
			sb.Append(" - The third argument must be a bit buffer.\r\n");
			sb.Append("Short version: A$>>B>>C?");
			return sb.ToString();
		}
	}
}
