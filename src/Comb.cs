/*
 * Builds a path from two string buffers with Path.Combine and stores it in a third string buffer.
 * The constructor upper-cases the buffer names. IsOk then checks them, and Execute uses each
 * name's first character as the buffer key. Execute checks that both source buffers have been
 * assigned before reading them. Any exception from reading, combining or storing becomes an error
 * message and a false result. There is no short form.
 */
using System;
using System.IO;
using Gosbust.Datatypes;

namespace Gosbust
{
    class Comb : InstructionBase
    {
        public string FirstStringBufferName { get; set; }
        public string SecondStringBufferName { get; set; }
        public string ResultStringBufferName { get; set; }

        public Comb(int instructionIndex, string firstStringBufferName, string secondStringBufferName, string resultStringBufferName)
            : base(instructionIndex)
        {
            // Upper-casing makes "a$" and "A$" name the same buffer, because lookups use only the
            // first character.
            FirstStringBufferName = firstStringBufferName.ToUpper();
            SecondStringBufferName = secondStringBufferName.ToUpper();
            ResultStringBufferName = resultStringBufferName.ToUpper();
        }

        public static Comb ConstructObject(int instructionIndex, string CmdU, WordList list)
        {
            return new Comb(instructionIndex, list.PopString(), list.PopString(), list.PopString());
        }

        public static Comb CreateDummy()
        {
            return new Comb(0, "", "", "");
        }

        public override string[] GetCommandNamesForMatch()
        {
            return new string[] { "COMB", "COMBINE" };
        }
        public override bool IsOk()
        {
            // All three names get the same message, so the text does not say which argument
            // failed.
            if (!CheckStringBufferName(FirstStringBufferName))
            {
                errorMessage = "String buffer names are A$ to Z$.";
                return false;
            }
            if (!CheckStringBufferName(SecondStringBufferName))
            {
                errorMessage = "String buffer names are A$ to Z$.";
                return false;
            }
            if (!CheckStringBufferName(ResultStringBufferName))
            {
                errorMessage = "String buffer names are A$ to Z$.";
                return false;
            }
            return true;
        }

        public override bool Execute(GosbustProgram p)
        {
            // Only the sources must already exist. The result buffer is created or overwritten by
            // SetStringBuffer.
            if (!p.StringBufferExists(FirstStringBufferName[0]))
            {
                errorMessage = string.Format("Failed to execute: {0} - String buffer {1} is read before assigned.",
                    CommandName, FirstStringBufferName);
                return false;
            }
            if (!p.StringBufferExists(SecondStringBufferName[0]))
            {
                errorMessage = string.Format("Failed to execute: {0} - String buffer {1} is read before assigned.",
                    CommandName, SecondStringBufferName);
                return false;
            }

            try
            {
                string dir = p.GetStringBuffer(FirstStringBufferName[0]);
                string file = p.GetStringBuffer(SecondStringBufferName[0]);

                // Path.Combine puts a directory separator between the parts when needed. If the
                // second part is rooted, the result is just that second part.
                var text = Path.Combine(dir, file);
                // SetStringBuffer removes one surrounding pair of double quotes, so a combined
                // value that starts and ends with a quote is stored without them.
                p.SetStringBuffer(ResultStringBufferName[0], text);
                return true;

            }
            catch
            {
                // This message uses the instruction's ToString text rather than CommandName and
                // the operands.
                errorMessage = string.Format("Failed to execute: {0} - The content could not be combined into a path string.", this.ToString());
                return false;
            }
        }

        public override string Arguments
        {
            get { return string.Format("{0} {1} {2}", FirstStringBufferName, SecondStringBufferName, ResultStringBufferName); }
        }

        /// <summary>
        /// COMB has no short form, so this always reports no match.
        /// </summary>
        public override InstructionBase TryConstructFromShort(string cmdShort, int instructionIndex)
        {
            return null;
        }

        public override string GetCategory()
        {
            return "File management";
        }

        public override string GetDoc()
        {
            return
@"COMB A$ B$ C$
Combines two partial paths (argument 1 and 2) and stores the result in argument 3.
 - A$ and B$ must be initialized string buffers.
 - C$ must be a string buffer.";
        }
    }
}
