/*
 * Fills an integer buffer, or every element of an integer range, with random numbers from one
 * Random instance shared by all Rand instructions. Execute branches on IsRange: a range is fetched
 * as an array and each element is overwritten, while a single buffer gets one value through
 * RuntimeStore. Only the long form "RAND A" is recognised.
 */
using System;

namespace Gosbust
{
    class Rand : InstructionBase
    {
        public Datatypes.IntegerType IntBuffer { get; set; }

        /// <summary>
        /// The field is static, so consecutive RAND instructions draw from one sequence rather than
        /// each creating its own generator.
        /// </summary>
        private static Random rnd = new Random();

        public Rand(int instructionIndex, string intBuffer) : base(instructionIndex)
        {
            IntBuffer = new Datatypes.IntegerType(intBuffer);
        }

        public static Rand ConstructObject(int instructionIndex, string CmdU, WordList list)
        {
            return new Rand(instructionIndex, list.PopString ());
        }

        public static Rand CreateDummy()
        {
            return new Rand(0, "A");
        }


        public override string[] GetCommandNamesForMatch()
        {
            return new[] { "RAND", "RANDOM" };
        }

        public override bool IsOk()
        {
            return true;
        }

        public override bool Execute(GosbustProgram p)
        {
            try
            {
                if (IntBuffer.IsRange)
                {
                    try
                    {
                        var numbers = IntBuffer.RuntimeGetArray(p);
                        // An empty array passes through with nothing written and still counts as
                        // success.
                        if (numbers.Length > 0)
                        {
                            for (int i = 0; i < numbers.Length; i++)
                            {
                                // Random.Next(int.MaxValue) returns 0 to int.MaxValue - 1, so
                                // results are never negative. The doc's "RAND C C%11>>C" example
                                // then narrows this to 0 to 10.
                                numbers[i] = rnd.Next(int.MaxValue);
                            }
                        }
                    }
                    catch
                    {
                        // Any exception from fetching or filling the array is reported with this
                        // one message, whatever its cause.
                        errorMessage = "Array does not exist.";
                        return false;
                    }
                }
                else
                {
                    IntBuffer.RuntimeStore(p, rnd.Next(int.MaxValue));
                }

                return true;
            }
            catch (Exception e)
            {
                errorMessage = string.Format("Failed to execute: {0} {1} - {2}", CommandName, IntBuffer, e.Message);
                return false;
            }
        }

        public override string Arguments
        {
            get { return IntBuffer.SourceCode; }
        }

        public override InstructionBase TryConstructFromShort(string cmdShort, int instructionIndex)
        {
            return null;
        }

        public override string GetCategory()
        {
            return "Integer arithmetics";
        }

        public override string GetDoc()
        {
            return "RAND A\r\nStores a positive random number in A.\r\n - A must be an integer buffer.\r\n\r\nThis examle stores a random number between 0 and 10 in C and\r\ndisplays the result:\r\n\r\nRAND C C%11>>C <<C";
        }
    }
}
