/*
 * Inverts a bit buffer in place, written as "TOGL A?" or in the short form "!A?". The buffer name
 * is uppercased at construction and validated by CheckBitBufferName in IsOk. Execute first checks
 * that the buffer has been assigned, then reads it, keeps the old value in Value and writes its
 * negation; each failure path sets errorMessage.
 */
using System;
using System.Text.RegularExpressions;

namespace Gosbust
{
    class Togl : InstructionBase 
    {
        public string BitBufferName { get; set; }
        /// <summary>
        /// Value starts false and holds the bit as it was read before the last toggle, not the new
        /// value.
        /// </summary>
        public bool Value { get; set; }

        public Togl(int instructionIndex, string bitBufferName) : base(instructionIndex)
        {
            this.BitBufferName = bitBufferName.ToUpper();
            this.Value = false;
        }

        public static Togl ConstructObject(int instructionIndex, string CmdU, WordList list)
        {
            return new Togl(instructionIndex, list.PopString());
        }

        public static Togl CreateDummy()
        {
            return new Togl(0, "");
        }

        public override string[] GetCommandNamesForMatch()
        {
            return new [] { "TOGL", "TOGGLE", "TOGGLE-BIT" };
        }

        public override bool IsOk()
        {
            if (!CheckBitBufferName(BitBufferName))
            {
                errorMessage = "Bit buffer names are A? to Z?.";
                return false;
            }

            return true;
        }

        public override bool Execute(GosbustProgram p)
        {
            // An unassigned buffer is reported here as its own error and does not go through the
            // catch below.
            if (p.BitBufferExists(BitBufferName[0]))
            {
                try
                {
                    // Only the first character is used as the key, so "A?" addresses buffer 'A'; a
                    // true bit becomes false and a false bit becomes true.
                    Value = p.GetBitBuffer(BitBufferName[0]);
                    p.SetBitBuffer(BitBufferName[0], !Value);
                    return true;
                }
                catch (Exception e)
                {
                    errorMessage = string.Format("Failed to execute: {0} {1} - {2}", CommandName, BitBufferName, e.Message);
                    return false;
                }
            }
            else
            {
                errorMessage = string.Format("Failed to execute: {0} {1} - Bit buffer is read before assigned.", CommandName, BitBufferName);
                return false;
            }
        }

        public override string Arguments
        {
            get { return BitBufferName; }
        }

        public override string GetCategory()
        {
            return "Memory manipulation";
        }

        public override string GetDoc()
        {
            return "TOGL A?\r\nToggels the value in a bit buffer.\r\n - The first argument must be an initialized bit buffer.\r\nShort version: !A?";
        }

        public override InstructionBase TryConstructFromShort(string cmdShort, int instructionIndex)
        {
            string bitBufferName;
            if (IsShort(cmdShort, out bitBufferName))
            {
                return new Togl(instructionIndex, bitBufferName);
            }

            return null;
        }

        public static bool IsShort(string word, out string bufferName)
        {
            bufferName = "";
            // Only "!", one letter and "?" match, in either case: "!b?" gives "B?", while "!AB?"
            // and "b?" do not match.
            if (Regex.IsMatch(word, @"^![A-Z]\?$", RegexOptions.IgnoreCase))
            {
                bufferName = word.Substring(1).ToUpper();
                return true;
            }

            return false;
        }

    }
}
