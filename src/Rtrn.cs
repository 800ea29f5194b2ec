/*
 * Returns from a procedure, written as "RTRN", "RETURN" or ")", where ")" pairs with Proc's
 * "(name" short form. The instruction takes no arguments, and its Execute does nothing and always
 * succeeds.
 */
namespace Gosbust
{
    class Rtrn : InstructionBase
    {
        public Rtrn(int instructionIndex) : base(instructionIndex)
        {
        }

        public static Rtrn ConstructObject(int instructionIndex, string CmdU, WordList list)
        {
            return new Rtrn(instructionIndex);
        }

        public static Rtrn CreateDummy()
        {
            return new Rtrn(0);
        }

        public override string[] GetCommandNamesForMatch()
        {
            // ")" is listed as a command name and is not parsed in TryConstructFromShort, which
            // always returns null.
            return new[] { "RTRN", "RETURN", ")" };
        }

        public override bool IsOk()
        {
            return true;
        }

        public override bool Execute(GosbustProgram p)
        {
            return true;
        }

        public override string Arguments
        {
            get { return ""; }
        }

        public override InstructionBase TryConstructFromShort(string cmdShort, int instructionIndex)
        {
            return null;
        }
        
        public override string GetCategory()
        {
            return "Flow control";
        }
    }
}
