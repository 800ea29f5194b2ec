/*
 * Defines the integer equality instruction EQUI on top of the shared ComparisonOperator base. The
 * constructor wraps the two operand names as integer buffers and passes the result name to the
 * base, and Compare supplies the test the base applies.
 */
namespace Gosbust
{
    public class EquI : ComparisonOperator<int, Datatypes.IntegerType>
    {
        public EquI(int instructionIndex, string buffer1, string buffer2, string resultbuffer) : base(instructionIndex, resultbuffer)
        {
            Buffer1 = new Datatypes.IntegerType(buffer1);
            Buffer2 = new Datatypes.IntegerType(buffer2);
        }

        public static EquI ConstructObject(int instructionIndex, string CmdU, WordList list)
        {
            // C# evaluates arguments left to right, so "EQUI A B C?" gives Buffer1 A, Buffer2 B
            // and result C?.
            return new EquI(instructionIndex, list.PopString(), list.PopString(), list.PopString());
        }

        public override string Operator
        {
            get { return "="; }
        }

        protected override bool Compare(int v1, int v2)
        {
            return v1 == v2;
        }

        public override string[] GetCommandNamesForMatch()
        {
            return new string[] { "EQUI" };
        }

        public static EquI CreateDummy()
        {
            return new EquI(0, "A", "A", "A?");
        }
    }
}
