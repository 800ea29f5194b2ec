/*
 * Defines two conditional jump instructions on top of JumpInstruction, which holds the flag and
 * the target procedure and evaluates the flag in Execute. GoSb and Goto differ here only in their
 * command names, their documentation and their short-form arrows: "->" for GoSb and "-->" for
 * Goto. Each short form comes in two versions. A bare arrow before a procedure name jumps
 * unconditionally and uses the constant "1" as its flag. A bit buffer, the arrow and a name make a
 * conditional jump. The parsers only build instances; they do not jump.
 */
using System;
using System.Text.RegularExpressions;
using Gosbust.Datatypes;

namespace Gosbust
{
    class GoSb : JumpInstruction
    {
        public GoSb(int instructionIndex, string jumpFlag, string procName)
            : base(instructionIndex, jumpFlag, procName)
        {
        }

        public static GoSb ConstructObject(int instructionIndex, string CmdU, WordList list)
        {
            return new GoSb(instructionIndex, list.PopString(), list.PopString());
        }

        public static GoSb CreateDummy()
        {
            return new GoSb(0, "", "");
        }

        public override string[] GetCommandNamesForMatch()
        {
            return new string[] { "GOSB", "GOSUB" };
        }

        public override InstructionBase TryConstructFromShort(string cmdShort, int instructionIndex)
        {
            // "-->Name" does not start with "->", so Goto's unconditional short form does not
            // match here.
            if (cmdShort.StartsWith("->"))
            {
                // -> or ->ProcName
                cmdShort = cmdShort.Substring(2).Trim();

                // ProcName
                if (cmdShort == "") return null;
                // The name must fill the whole remaining text, matched case-insensitively against
                // the GosbustName pattern.
                string regex = string.Format(@"^({0})$", this.GosbustName);
                if (Regex.IsMatch(cmdShort, regex, RegexOptions.IgnoreCase))
                {
                    // "1" is a constant bit, which IsOk accepts through CheckBitValue and Execute
                    // evaluates as a constant. The result is a jump that always happens.
                    return new GoSb(instructionIndex, "1", cmdShort);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                // For example, "A?->Loop" matches. Splitting it on "->" gives "A?" and "Loop",
                // which become the flag and the procedure.
                string regex = string.Format(@"^({0})->({1})$", BitType.RegexNoRange, this.GosbustName);
                if (Regex.IsMatch(cmdShort, regex, RegexOptions.IgnoreCase))
                {
                    string[] parts = Regex.Split(cmdShort, @"->");
                    return new GoSb(instructionIndex, parts[0], parts[1]);
                }
                else
                {
                    return null;
                }
            }
        }

        public override string GetDoc()
        {
            return
@"GOSB A? ProcedureName
Jumps to a procedure if a bit is set, with option to return (adds jump to
callstack) with RTRN.
 - The first argument is a bit.
 - The second argument is a procedure to jump to if the bit is set.
" +
"Short version: A?->ProcedureName\n" +
"Short unconditional version (always jumps): ->ProcedureName";
        }
    }

    /// <summary>
    /// Works like GoSb except for its command name, its documentation and the longer "--&gt;" arrow
    /// in its short forms.
    /// </summary>
    class Goto : JumpInstruction
    {
        public Goto(int instructionIndex, string jumpFlag, string procName)
            : base(instructionIndex, jumpFlag, procName)
        {
        }

        public static Goto ConstructObject(int instructionIndex, string CmdU, WordList list)
        {
            return new Goto(instructionIndex, list.PopString(), list.PopString());
        }

        public static Goto CreateDummy()
        {
            return new Goto(0, "", "");
        }

        public override string[] GetCommandNamesForMatch()
        {
            return new string[] { "GOTO" };
        }

        public override InstructionBase TryConstructFromShort(string cmdShort, int instructionIndex)
        {
            // For example, "-->End" leaves "End". A bare "-->" leaves an empty string and is
            // rejected.
            if (cmdShort.StartsWith("-->"))
            {
                // --> or -->ProcName
                cmdShort = cmdShort.Substring(3).Trim();

                // ProcName
                if (cmdShort == "") return null;
                string regex = string.Format(@"^({0})$", this.GosbustName);
                if (Regex.IsMatch(cmdShort, regex, RegexOptions.IgnoreCase))
                {
                    return new Goto(instructionIndex, "1", cmdShort);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                // A?-->ProcName
                string regex = string.Format(@"^({0})-->({1})$", BitType.RegexNoRange, this.GosbustName);
                if (Regex.IsMatch(cmdShort, regex, RegexOptions.IgnoreCase))
                {
                    // For example, "B?-->End" splits into the flag "B?" and the procedure "End".
                    string[] parts = Regex.Split(cmdShort, @"-->");
                    return new Goto(instructionIndex, parts[0], parts[1]);
                }
                else
                {
                    return null;
                }
            }
        }

        public override string GetDoc()
        {
            return
@"GOTO A? ProcedureName
Jumps to a procedure if a bit is set.
 - The first argument is a bit.
 - The second argument is a procedure to jump to if the bit is set.
" +
"Short version: A?-->ProcedureName\n" +
"Short unconditional version (always jumps): -->ProcedureName";
        }
    }
}
