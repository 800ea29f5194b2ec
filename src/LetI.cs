/*
 * Defines the integer less-than instruction LETI on ComparisonOperator. The constructor wraps both
 * operands as integer buffers and hands the result name to the base, and the base's evaluation
 * calls Compare.
 */
namespace Gosbust
{
    public class LetI : ComparisonOperator<int, Datatypes.IntegerType>
    {
        public LetI(int instructionIndex, string buffer1, string buffer2, string resultbuffer) : base(instructionIndex, resultbuffer)
        {
            Buffer1 = new Datatypes.IntegerType(buffer1);
            Buffer2 = new Datatypes.IntegerType(buffer2);
        }

        public static LetI ConstructObject(int instructionIndex, string CmdU, WordList list)
        {
            return new LetI(instructionIndex, list.PopString(), list.PopString(), list.PopString());
        }

        public override string Operator
        {
            get { return "<"; }
        }

        protected override bool Compare(int v1, int v2)
        {
            // This is a strict test: Compare(3, 5) is true, while Compare(5, 3) and Compare(5, 5)
            // are both false.
            return v1 < v2;
        }

        public override string[] GetCommandNamesForMatch()
        {
            return new string[] { "LETI" };
        }

        public static LetI CreateDummy()
        {
            return new LetI(0, "A", "A", "A?");
        }
    }
}
