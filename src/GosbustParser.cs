namespace Gosbust {
	using System;
	using System.Linq;
	using System.Text; using System.IO;
	using System.Reflection;

	public class GosbustParser {
		private GosbustProgram currentProgram;
		private string errorMessage;

		public string ErrorMessage {
			get {
				return errorMessage ?? "";
			}
			set {
				errorMessage = value;
			}
		}

		/// <summary>
		/// The stored program is assigned only at the very end, so a failed parse leaves the
		/// previous program untouched. keepState merges into the stored program instead of
		/// replacing it.
		/// </summary>
		public bool Parse(string code, bool keepState, string baseDirectory, string compileReportFilename) {
			errorMessage = null;
			var list = WordList.Create(code);
			var prog = new GosbustProgram(baseDirectory);

			var inComment = false;

			// Starts at -1 so the first instruction gets index 0. Operands popped inside
			// ConstructObject never reach this loop, so they do not advance it.
			int instructionIndex = -1;
			StreamWriter compileReport = null;

			if (!string.IsNullOrEmpty(compileReportFilename)) {
				try {
					compileReport = new StreamWriter(compileReportFilename, false, Encoding.UTF8);
				}
				catch {
					Console.WriteLine("Failed to create compile log.");
				}
			}

			Func<InstructionBase, bool> addInstruction = i => {
				if (inComment) {
					// If we're in a comment then there is nothing for
					// us to do here.
					return true;
				}

				if (i.IsOk()) {
					prog.Add(i);

					return true;
				} else {
					Console.WriteLine(i.GetErrorMessage());

					if (compileReport != null) {
						try {
							compileReport.WriteLine("Result: \"" + i.GetErrorMessage() + "\"");
						}
						catch { }
					}

					return false;
				}
			};

			Action<InstructionBase> logInstruction = i => {
				if (compileReport != null) {
					try {
						compileReport.WriteLine("{0:00000}: {1}", instructionIndex, i.ToString());
					}
					catch { }
				}
			};

			// Setting compileReport to null makes repeated calls harmless and stops the other
			// lambdas from writing after the report is closed.
			Action closeLog = () => {
				if (compileReport != null) {
					try {
						compileReport.Flush();
						compileReport.Close();
						compileReport.Dispose();
						compileReport = null;
					}
					catch { }
				}
			};

			// Keep parsing one token at a time
			while (true) {
				var word = list.PopString();

				// An empty word marks the end of the input.
				if (word == "") {
					break;
				} else {
					if (!inComment) {

						if (word.StartsWith("/*")) {
							// A word such as "/*x*/" opens and closes the comment on its own.
							inComment = !word.Substring(2).EndsWith("*/");
							continue;
						} else {
							InstructionBase cmd;
							var cmdType = CommandFactory.GetCommandTypeFromKeywordMatch(word);

							instructionIndex++;

							if (cmdType == null) {
								// A word that is not a keyword must be a complete short form;
								// otherwise parsing fails, with the message of an operand that
								// could not be evaluated, if any.
								try {
									cmd = CommandFactory.GetCommandFromShort(word, instructionIndex);
								}
								catch (Exception e) {
									Console.WriteLine(e.Message);
									cmd = null;
								}
								if (cmd == null) {
									closeLog();
									return false;
								}

								logInstruction(cmd);

								if (!addInstruction(cmd)) {
									closeLog();
									return false;
								}
							} else {
								// ConstructObject is static, so it is invoked with a null target.
								// The list is passed along so the method can consume its operands.
								var method = cmdType.GetMethod(@"ConstructObject");

								if (method != null) {
									var args = new object[] { instructionIndex, word, list };
									InstructionBase obj = null;

									try {
										// Create object
										obj = (InstructionBase)method.Invoke(null, args);
									}
									catch (Exception e) {
										// Reflection wraps exceptions thrown inside
										// ConstructObject, so the inner message is the one that
										// describes the bad operand.
										if (e.InnerException == null) {
											Console.WriteLine(e.Message);
										}
										else {
											Console.WriteLine(e.InnerException.Message);
										}

										closeLog();
										return false;
									}

									if (obj == null) {
										closeLog();
										return false;
									}

									logInstruction(obj);

									// Add the instruction.
									if (!addInstruction(obj)) {
										closeLog();
										return false;
									}
								} else {
									// Programming error.
									break;
								}
							}
						}
					} else {
						if (word.EndsWith("*/")) {
							inComment = false;
						}
					}
				}
			}

			// Double check stuff
			foreach (var proc in prog.GetProcedures()) {
				// Duplicate procedure names fail the parse. Unique ones have their instruction
				// index recorded for jumps.
				if (prog.ProcCount(((Proc)proc).ProcName) > 1) {
					Console.WriteLine("All procedures must have unique names.");

					if (compileReport != null) {
						try {
							compileReport.WriteLine("{0:00000}: All procedures must have unique names.", proc.InstructionIndex);
						}
						catch { }
					}

					closeLog();
					return false;
				} else {
					prog.SetIndexOfProcedure(((Proc)proc).ProcName, proc.InstructionIndex);
				}
			}

			// Make sure every jump has a procedure to jump to.
			foreach (var jump in prog.GetJumps()) {
				// Every Goto or GoSb target must name an existing procedure, so Execute never
				// looks up a missing one.
				if (prog.ProcCount(jump.ProcName) < 1) {
					Console.WriteLine("Procedure \"{0}\" not found.", jump.ProcName);

					if (compileReport != null) {
						try {
							compileReport.WriteLine("{0:00000}: Procedure \"{1}\" not found.", jump.InstructionIndex, jump.ProcName);
						}
						catch { }
					}

					closeLog();
					return false;
				}
			}

			// Make sure we keep the previous state, if any. This could
			// come in handy when we have a top file and many imports.
			if (keepState) {
				if (this.currentProgram == null) {
					this.currentProgram = new GosbustProgram(baseDirectory);
				}
				this.currentProgram.MergeProgramKeepState(prog);
			} else {
				this.currentProgram = prog;
			}

			closeLog();
			return true;
		}

		public bool Execute(out int result) {
			result = 0;

			if (currentProgram == null || currentProgram.Count == 0) {
				errorMessage = "Nothing to execute.";
				return false;
			}

			var index = 0;

			do {
				// Escape stops the run but still reports success with result 0.
				if (Console.KeyAvailable) if (Console.ReadKey().Key == ConsoleKey.Escape) {
					Console.WriteLine("User break.");
					return true;
				}
				var ic = currentProgram[index];
				if (ic.Execute(currentProgram)) {
					if (ic is Goto) {
						// When the jump flag is false, control falls through to the next
						// instruction.
						if (((Goto)ic).JumpFlagValue) {
							index = currentProgram.GetIndexOfProcedure(((Goto)ic).ProcName, index);
							continue;
						}
					} else if (ic is GoSb) {
						if (((GoSb)ic).JumpFlagValue) {
							// Store callstack (return to next instruction)
							if (index < currentProgram.Count) {
								// Call depth is capped at Int16.MaxValue, which is 32767 stored
								// return addresses.
								if (currentProgram.CallstackSize < Int16.MaxValue) {
									currentProgram.PushCallstack(index + 1);
								}
								else {
									ErrorMessage = string.Format("Out of stack space at {0}.", index);
									return false;
								}
							}
							index = currentProgram.GetIndexOfProcedure(((GoSb)ic).ProcName, index);
							continue;
						}
					} else if (ic is Rtrn) {
						// A negative value from PopCallstack ends the run normally, as when Rtrn
						// runs with no pending call.
						var callstackTarget = currentProgram.PopCallstack();
						if (callstackTarget < 0)
							break;
						index = callstackTarget;
						continue;
					} else if (ic is Quit) {
						// The value carried by Quit becomes the caller's result.
						result = ((Quit)ic).Value;
						break;
					}
				} else {
					errorMessage = ic.GetErrorMessage();
					return false;
				}

				index++;
			} while (index < currentProgram.Count);

			return true;
		}
	}
}
