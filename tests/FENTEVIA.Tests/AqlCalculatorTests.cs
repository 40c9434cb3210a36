using System.Globalization;
using FENROREX.FENTEVIA.Model.Tools.AQLCalculator;
using Xunit;

namespace FENTEVIA.Tests
{
    /// <summary>
    /// The calculator as AQLCalcModel calls it: a level from its list, AQL texts parsed with the
    /// invariant culture, the lot size as a number.
    /// </summary>
    public class AqlCalculatorTests
    {
        private readonly IAQLCalculator _calculator = new SamplingPlanCalculator();

        private static double Aql(string text) => double.Parse(text, CultureInfo.InvariantCulture);

        private string Single(string level, int lotSize, string major, string minor)
        {
            Assert.True(_calculator.ParametersAreValid(level, Aql(major), Aql(minor), lotSize));
            var (single, _) = _calculator.Calculate(level, Aql(major), Aql(minor), lotSize);
            var (lot, size, c, d, e, f) = single;
            return string.Join(" ", lot, size, c, d, e, f);
        }

        private string Double(string level, int lotSize, string major, string minor)
        {
            var (_, @double) = _calculator.Calculate(level, Aql(major), Aql(minor), lotSize);
            var (lot, size, c, d, e, f, secondLot, secondSize, g, h, i, j) = @double;
            return string.Join(" ", lot, size, c, d, e, f, secondLot, secondSize, g, h, i, j);
        }

        [Fact]
        public void LotOf2000AtLevelII_GivesLetterKPlans()
        {
            Assert.Equal("K 125 3 4 7 8", Single("II", 2000, "1", "2.5"));
            Assert.Equal("K 80 1 4 3 7 K 160 4 5 8 9", Double("II", 2000, "1", "2.5"));
        }

        [Theory]
        [InlineData("II", 8, "40", "A 2 2 3 2 3")]
        [InlineData("II", 9, "40", "B 3 3 4 3 4")]
        [InlineData("III", 500000, "0.65", "Q 1250 14 15 14 15")]
        [InlineData("III", 500001, "0.65", "R 2000 21 22 21 22")]
        public void CodeLetter_ChangesAtTheLotSizeLimits(string level, int lotSize, string aql, string expected)
        {
            Assert.Equal(expected, Single(level, lotSize, aql, aql));
        }

        [Theory]
        // Down from K to L for 0.065, up from K to J for 15: each AQL keeps its own sample size.
        [InlineData("II", 2000, "0.065", "15", "L/J 200/80 0 1 21 22")]
        // 30/31 and 44/45 stand in rows A to E only; F at 100 points up to E.
        [InlineData("II", 60, "150", "250", "E 13 30 31 44 45")]
        [InlineData("II", 100, "100", "65", "E/F 13/20 21 22 21 22")]
        // Arrows pointing out of the table take the nearest plan the other way.
        [InlineData("II", 5, "10", "6.5", "C/A 5/2 1 2 0 1")]
        [InlineData("III", 500001, "0.015", "0.010", "P/Q 800/1250 0 1 0 1")]
        public void Arrows_LeadToThePlanTheyPointTo(string level, int lotSize, string major, string minor, string expected)
        {
            Assert.Equal(expected, Single(level, lotSize, major, minor));
        }

        [Fact]
        public void DoublePlan_UsesTheSinglePlanWhereTable3ASaysStar()
        {
            // L at 0.065 is 0/1: no double plan, so no second sample; J at 15 is 11/16 then 26/27.
            Assert.Equal("L/J 200/50 0 1 11 16 -/J -/100 - - 26 27", Double("II", 2000, "0.065", "15"));
            // Row A has no double plans at all.
            Assert.Equal("A 2 1 2 5 6 - - - - - -", Double("II", 5, "25", "100"));
        }

        [Theory]
        [InlineData("II", 2, "0.010", "1000", true)]
        [InlineData("II", 1, "1", "1", false)]
        [InlineData("IV", 100, "1", "1", false)]
        [InlineData("II", 100, "-1", "1", false)]
        [InlineData("II", 100, "1", "0.5", false)]
        public void ParametersAreValid_OnlyInsideTheTables(string level, int lotSize, string major, string minor, bool expected)
        {
            Assert.Equal(expected, _calculator.ParametersAreValid(level, Aql(major), Aql(minor), lotSize));
        }
    }
}
