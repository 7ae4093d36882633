/*
 * Table tests for ToolServer's text helpers: parsing meter replies with ToFloat, scaling a value
 * to a prefix either as text such as "1.50KΩ" or as a scaled number with a UnitLevel, and
 * converting a value between two levels.
 */
using Xunit;

namespace DM65DeskTop.Tests
{
    public class ToolServerTests
    {
        [Theory]
        [InlineData("+3.250000000E+00", 3.25f)]
        [InlineData(" 1,234.5 ", 1234.5f)]
        [InlineData("", 0f)]
        [InlineData("OVLD", 9.9e+37f)]
        public void ToFloat_ReadsMeterText(string text, float expected)
        {
            // The cases expect exponent form to parse, spaces and a thousands separator to be
            // tolerated, empty text to give 0, and "OVLD" to give 9.9e+37.
            Assert.Equal(expected, text.ToFloat());
        }

        [Theory]
        [InlineData(0f, "V", "0.00nV")]
        [InlineData(2.5e-5f, "V", "25.00uV")]
        [InlineData(-0.0123f, "V", "-12.30mV")]
        [InlineData(5f, "V", "5.00V")]
        [InlineData(1500f, "Ω", "1.50KΩ")]
        [InlineData(2.5e6f, "Hz", "2.50MHz")]
        [InlineData(5f, "", "5")]
        public void ToHumanizedValue_Text_PicksThePrefix(float value, string unit, string expected)
        {
            // Zero is expected as "0.00nV" in text form, while the level form below expects std
            // for zero; with an empty unit, 5 gives "5" without decimals.
            Assert.Equal(expected, ToolServer.ToHumanizedValue(value, unit));
        }

        [Theory]
        [InlineData(0f, 0f, UnitLevel.std)]
        [InlineData(5e-8f, 50f, UnitLevel.n)]
        [InlineData(2.5e-5f, 25f, UnitLevel.u)]
        [InlineData(-0.0025f, -2.5f, UnitLevel.m)]
        [InlineData(5f, 5f, UnitLevel.std)]
        [InlineData(2500f, 2.5f, UnitLevel.K)]
        [InlineData(3e6f, 3f, UnitLevel.M)]
        public void ToHumanizedValue_Level_SplitsValueAndLevel(float value, float expectedValue, UnitLevel expectedLevel)
        {
            value.ToHumanizedValue(out float scaled, out UnitLevel level);

            Assert.Equal(expectedLevel, level);
            // Precision 4 compares the scaled value to four decimal places, which absorbs float
            // rounding such as 2.5e-5 scaled by 1e6.
            Assert.Equal(expectedValue, scaled, 4);
        }

        [Theory]
        [InlineData(2.5f, UnitLevel.m, UnitLevel.K, 2.5e-6f)]
        [InlineData(2500f, UnitLevel.u, UnitLevel.m, 2.5f)]
        [InlineData(1.5f, UnitLevel.M, UnitLevel.K, 1500f)]
        [InlineData(40f, UnitLevel.n, UnitLevel.std, 4e-8f)]
        public void ToAssignLevelValue_ConvertsBetweenLevels(float value, UnitLevel from, UnitLevel to, float expected)
        {
            // The tolerance is 1e-6 of the expected value, so tiny results such as 2.5e-6 (2.5
            // milli is 2.5e-3, divided by 1e3 for kilo) are compared relatively rather than
            // against a fixed margin.
            Assert.Equal(expected, value.ToAssignLevelValue(from, to), 1e-6 * expected);
        }
    }
}
