/*
 * Runs one short script per group of instructions (storing, printing, input, arithmetic,
 * comparisons, bits, jumps and calls, conversion, swapping, file paths and comments) and compares
 * the printed text exactly. Many scripts write the same operation both as a keyword and in its
 * symbol form, so that either form is shown to give the same result. A final theory checks that
 * bad scripts begin their output with the expected error message.
 */
using System.IO;
using Xunit;

namespace Gosbust.Tests
{
    /// <summary>
    /// The instructions of the language, each job on a small script (jobs 10 to 21).
    /// </summary>
    public class LanguageTests
    {
        [Fact]
        public void PutStoresEachTypeInBothForms()
        {
            string output = Interpreter.Script(
                "PUTI 3 A PUTF 1.5 B# PUTB 1 C? PUTS \"a b\" D$ 7>>E 2.25>>F# 0>>G? \"yo\">>H$ E>>I " +
                "<<A <<B# <<C? <<D$ <<E <<F# <<G? <<H$ <<I");

            // Floats print with two decimals, and bits print as 0 or 1.
            Assert.Equal("3\n1.50\n1\na b\n7\n2.25\n0\nyo\n7\n", output);
        }

        [Fact]
        public void GetPrintsEachTypeOnALine()
        {
            string output = Interpreter.Script("1>>A? GETI -5 GETF 1234.5 GETB A? GETB 0 GETS word <<\"two words\"");

            // GETF groups thousands with a comma, and GETS prints a single unquoted word.
            Assert.Equal("-5\n1,234.50\n1\n0\nword\ntwo words\n", output);
        }

        [Fact]
        public void InputReadsALineInBothForms()
        {
            // Each read takes the next line, so INPT A$ gets the first line and ->B$ the second.
            string output = Interpreter.Script("INPT A$ ->B$ <<B$ <<A$", "first line\nsecond\n");

            Assert.Equal("second\nfirst line\n", output);
        }

        [Fact]
        public void IntegerArithmeticInBothForms()
        {
            string output = Interpreter.Script(
                "2>>A 3>>B ADDI A B C A+B>>D INCI C D++ MODU 7 3 E 7%4>>F RAND R R<0>>N? <<C <<D <<E <<F <<N?");

            // C = 2 + 3 = 5 and INCI makes it 6; D = 5 becomes 6 with ++; 7 mod 3 is 1, and 7 % 4
            // is 3; RAND never gives a negative number here, so N? is 0.
            Assert.Equal("6\n6\n1\n3\n0\n", output);
        }

        [Fact]
        public void ComparisonsGiveTheSameBitsInBothForms()
        {
            const string values = "5>>X 9>>Y 5>>Z ";
            const string print = " <<A? <<B? <<C? <<D? <<E? <<F? <<G? <<H?";
            string shortForms = Interpreter.Script(values +
                "X=Y>>A? X=Z>>B? X!=Y>>C? X!=Z>>D? X<Y>>E? Y<X>>F? X>Y>>G? Y>X>>H?" + print);
            string keywords = Interpreter.Script(values +
                "EQUI X Y A? EQUI X Z B? NEQI X Y C? NEQI X Z D? LETI X Y E? LETI Y X F? GRTI X Y G? GRTI Y X H?" + print);

            // With X 5, Y 9 and Z 5, each pair of bits covers one operator on an unequal pair and
            // then on an equal or reversed pair.
            Assert.Equal("0\n1\n1\n0\n1\n0\n0\n1\n", shortForms);
            Assert.Equal(shortForms, keywords);
        }

        [Fact]
        public void BitOperationsInBothForms()
        {
            string output = Interpreter.Script("1>>A? 0>>B? ANDB A? B? C? A?&1>>D? ANDB A? 1 E? TOGL A? !B? <<C? <<D? <<E? <<A? <<B?");

            // C? is 1 AND 0, which is 0; D? and E? are 1 AND 1; TOGL turns A? to 0, and !B? turns
            // B? to 1.
            Assert.Equal("0\n1\n1\n0\n1\n", output);
        }

        [Fact]
        public void FlowJumpsCallsAndReturns()
        {
            int exitCode;
            string output = Interpreter.Script(@"
                0>>I
                loop:
                  I++
                  I<3>>C?
                  C?-->loop
                <<I
                0>>F?
                F?->never
                GOTO F? never
                ->sub
                1>>T?
                T?->other
                GOSB T? other
                -->end
                <<""skipped""
                (never
                  <<""never""
                )
                sub:
                  STCK S <<S
                RTRN
                PROC other
                  <<""other""
                )
                end:
                STCK S <<S
                QUIT I", out exitCode);

            Assert.Equal("3\n1\nother\nother\n0\n", output);
            Assert.Equal(3, exitCode);
        }

        [Fact]
        public void ConversionSetsItsResultBit()
        {
            string output = Interpreter.Script("\"12\">>A$ A$>>B>>C? <<B <<C? \"abc\">>A$ CONV A$ B C? <<C? <<B 2.5>>F# CONV F# S$ D? <<S$ <<D?");

            // Converting "12" sets the bit to 1. Converting "abc" sets it to 0 and leaves B at 12.
            // Float 2.5 becomes the text "2.5", not the two-decimal print form.
            Assert.Equal("12\n1\n0\n12\n2.5\n1\n", output);
        }

        [Fact]
        public void SwapExchangesTwoBuffers()
        {
            string output = Interpreter.Script("1>>A 2>>B A<>B <<A <<B \"x\">>S$ \"y\">>T$ SWPS S$ T$ <<S$ <<T$");

            Assert.Equal("2\n1\ny\nx\n", output);
        }

        [Fact]
        public void FilesGiveTheScriptFolderAndJoinPaths()
        {
            // SDIR must give the folder the script file was written to, so the file is made first
            // and its path kept.
            string file = Interpreter.ScriptFile("SDIR A$ <<A$ \"data.txt\">>B$ COMB A$ B$ C$ <<C$");
            int exitCode;
            string output = Interpreter.Start("", new[] { file }, out exitCode);
            string folder = Path.GetDirectoryName(file);

            Assert.EndsWith("\n" + folder + "\n" + Path.Combine(folder, "data.txt") + "\n", output);
        }

        [Fact]
        public void CommentsDoNothing()
        {
            Assert.Equal("3\n", Interpreter.Script("/* <<1 GETI 2 */ /*x*/ <<3"));
        }

        [Theory]
        [InlineData("<<1 FOO", "Parse failed.\n")]
        [InlineData("<<A", "Undeclared integer: A\n")]
        [InlineData("ANDB A? 1 C?", "Failed to execute instruction with index 0: ANDB A? - Bit buffer is read before assigned.\n")]
        [InlineData("-->nowhere", "Procedure \"nowhere\" not found.\n")]
        [InlineData("p: ) P: )", "All procedures must have unique names.\n")]
        [InlineData("TOGL AB", "Bit buffer names are A? to Z?.\n")]
        [InlineData("PUTI 1 AB", "Failed to evaluate Integer expression: AB\n")]
        [InlineData("A<B$>>C?", "Failed to evaluate Integer expression: B$\nParse failed.\n")]
        [InlineData("A+B>>C$ GETS C$", "A+B\n")]
        [InlineData("2>>A A++5>>C <<C", "Parse failed.\n")]
        public void ErrorsPrintTheirMessage(string code, string message)
        {
            // StartsWith lets later output such as the compile report follow the message. The
            // "A+B>>C$" case shows that text aimed at a string buffer is stored as written, not
            // added up.
            Assert.StartsWith(message, Interpreter.Script(code));
        }
    }
}
