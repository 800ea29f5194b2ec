/*
 * Checks arrays of integer, float, bit and string elements by running short scripts and comparing
 * the lines they print, including the error text for bad indexes and missing arrays.
 */
using System.Linq;
using Xunit;

namespace Gosbust.Tests
{
    /// <summary>
    /// Arrays of the four types (job 17).
    /// </summary>
    public class ArrayTests
    {
        [Fact]
        public void ArraysOfEachTypeByConstantAndBufferIndex()
        {
            string output = Interpreter.Script(
                "2>>I ARRY A 3 ARRY B# 3 ARRY C? I ARRY D$ 3 " +
                "5>>A[0] PUTI 6 A[I] PUTF 1.5 B#[0] 2.5>>B#[I] 1>>C?[0] PUTB 1 C?[1] \"x\">>D$[0] PUTS \"y\" D$[I] " +
                "<<A[I] <<B#[0] <<B#[I] <<C?[0] GETB C?[1] <<D$[0] <<D$[I] <<A[...] <<D$[...] RAND A[...] <<A[...]");
            var lines = output.Split('\n');

            // Slot 1 of A is never set and prints 0, and the unset middle string of D$ prints as
            // an empty line.
            Assert.Equal(new[] { "6", "1.50", "2.50", "1", "1", "x", "y", "5", "0", "6", "x", "", "y" }, lines.Take(13));
            var random = lines.Skip(13).Take(3).Select(int.Parse).ToArray();
            Assert.All(random, n => Assert.True(n >= 0));
            // Only the three values as a whole must differ from 5, 0, 6, with each value
            // non-negative.
            Assert.NotEqual(new[] { 5, 0, 6 }, random);
        }

        [Theory]
        [InlineData("ARRY A 2 <<A[2]", "Array index is out of bounds.\n")]
        [InlineData("ARRY B# 1 1.5>>B#[1]", "Float array index out of bounds: B#[1]\n")]
        [InlineData("5>>A[0]", "Integer array does not exist: A[0]\n")]
        [InlineData("<<C?[0]", "Array buffer does not exist.\n")]
        [InlineData("<<D$[...]", "Array does not exist.\n")]
        public void ArrayErrors(string code, string message)
        {
            Assert.StartsWith(message, Interpreter.Script(code));
        }
    }
}
