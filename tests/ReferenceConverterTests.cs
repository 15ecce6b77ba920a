/*
 * Checks the reference converters against fixed inputs, where -1 marks rejected input. Binary
 * takes one to eight digits of 0 or 1, and hex takes one to four uppercase digits.
 */
using Xunit;

namespace PE2Test.Tests
{
    public class ReferenceConverterTests
    {
        [Theory]
        [InlineData("0", 0)]
        [InlineData("00000000", 0)]
        [InlineData("11111111", 255)]
        [InlineData("101", 5)]
        [InlineData("", -1)]
        [InlineData("111111111", -1)]
        [InlineData("10|1", -1)]
        public void BinStringConverts(string binString, int expected)
        {
            Assert.Equal(expected, PE2.PE2Test.binStringToDecimal_internal(binString));
        }

        /// <summary>
        /// "A58" is 10*256 + 5*16 + 8 = 2648, while "ff" gives -1 because lowercase digits are
        /// rejected.
        /// </summary>
        [Theory]
        [InlineData("0000", 0)]
        [InlineData("FFFF", 65535)]
        [InlineData("A58", 2648)]
        [InlineData("", -1)]
        [InlineData("10000", -1)]
        [InlineData("ff", -1)]
        [InlineData("C0gF", -1)]
        public void HexStringConverts(string hexString, int expected)
        {
            Assert.Equal(expected, PE2.PE2Test.hexStringToDecimal_internal(hexString));
        }
    }
}
