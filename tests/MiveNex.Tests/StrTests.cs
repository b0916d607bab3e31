using MiveNex.Util;
using Xunit;

namespace MiveNex.Tests
{
    public class StrTests
    {
        [Theory]
        [InlineData("中文", "zw")]
        [InlineData("学生", "xs")]
        [InlineData("abc中", "abcz")]
        [InlineData(" \t", "")]
        public void PinYinGivesInitials(string text, string initials)
        {
            Assert.Equal(initials, Str.PinYin(text));
        }
    }
}
