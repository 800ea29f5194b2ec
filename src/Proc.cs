/*
 * Marks the start of a named procedure, written as "PROC name", "(name" or "name:". The
 * instruction does nothing when executed and only carries ProcName, which IsOk requires to be
 * non-empty. The short-form parser strips the marker, trims the rest and removes one pair of
 * surrounding quotes.
 */
using System;

namespace Gosbust
{
    class Proc : InstructionBase
    {
        public string ProcName { get; set; }


        public Proc(int instructionIndex, string procName) : base(instructionIndex)
        {
            ProcName = procName;
        }

        public static Proc ConstructObject(int instructionIndex, string CmdU, WordList list)
        {
            return new Proc(instructionIndex, list.PopString());
        }

        public static Proc CreateDummy()
        {
            return new Proc(0, "");
        }

        public override string[] GetCommandNamesForMatch()
        {
            return new[] { "PROC", "PROCEDURE" };
        }

        public override bool IsOk()
        {
            if (string.IsNullOrEmpty(ProcName))
            {
                errorMessage = "All procedures must have a name.";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reaching the marker at run time is a no-op that always succeeds.
        /// </summary>
        public override bool Execute(GosbustProgram p)
        {
            return true;
        }

        public override string Arguments
        {
            get { return AddQuotesIfNeeded(ProcName); }
        }

        public override InstructionBase TryConstructFromShort(string cmdShort, int instructionIndex)
        {
            string procName;
            if (IsShort(cmdShort, out procName))
            {
                return new Proc(instructionIndex, procName);
            }

            return null;
        }

        /// <summary>
        /// For example, "(Main" gives "Main", "Loop:" gives "Loop" and "\"Main\":" gives "Main". A
        /// word holding only two quotes after the marker, as in "(\"\"", passes here with an empty
        /// name, which IsOk then rejects.
        /// </summary>
        public static bool IsShort(string word, out string procName)
        {
            procName = "";

            if (word.StartsWith("("))
            {
                word = word.Substring(1).Trim();
                // A bare "(" or ":", or one with a lone quote, leaves nothing to name, so it is not
                // treated as a procedure.
                if (word.Length < 1 || word == "\"") return false;

                if (word.StartsWith("\"") && word.EndsWith("\""))
                    procName = word.Substring(1, word.Length - 2).Trim();
                else
                    procName = word;
                return true;
            }

            // The "(" check runs first, so a word such as "(A:" takes the first branch and keeps
            // the colon, giving the name "A:".
            if (word.EndsWith(":"))
            {
                word = word.Substring(0, word.Length - 1).Trim();
                if (word.Length < 1 || word == "\"") return false;
                
                if (word.StartsWith("\"") && word.EndsWith("\""))
                    procName = word.Substring(1, word.Length - 2).Trim();
                else
                    procName = word;

                return true;
            }

            return false;
        }

        public override string GetCategory()
        {
            return "Flow control";
        }
    }
}
