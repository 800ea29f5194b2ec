/*
 * Defines the integer inequality instruction NEQI on ComparisonOperator. The constructor wraps
 * both operand names as integer buffers and passes the result name to the base, and Compare
 * provides the test the base applies.
 */
namespace Gosbust
{
    public class NeqI : ComparisonOperator<int, Datatypes.IntegerType>
    {
        public NeqI(int instructionIndex, string buffer1, string buffer2, string resultbuffer) : base(instructionIndex, resultbuffer)
        {
            Buffer1 = new Datatypes.IntegerType(buffer1);
            Buffer2 = new Datatypes.IntegerType(buffer2);
        }

        public static NeqI ConstructObject(int instructionIndex, string CmdU, WordList list)
        {
            return new NeqI(instructionIndex, list.PopString(), list.PopString(), list.PopString());
        }

        public override string Operator
        {
            get { return "!="; }
        }

        protected override bool Compare(int v1, int v2)
        {
            // Compare(4, 7) is true and Compare(4, 4) is false, the exact opposite of EquI for
            // every pair.
            return v1 != v2;
        }

        public override string[] GetCommandNamesForMatch()
        {
            return new string[] { "NEQI" };
        }

        public static NeqI CreateDummy()
        {
            return new NeqI(0, "A", "A", "A?");
        }
    }
}
