/*
 * These tests cover InflationSet, which combines a CPI base and date, twelve seasonal weights, a
 * yearly rate and per-period overrides into cumulative inflation from the CPI date. GetInflation
 * compounds monthly rates up to the 15th of each month and prorates the last partial month by
 * days. GetMonthInflation returns the rate for a single month. The tests also check cloning, error
 * reporting, the empty set, and that earlier calls or a re-init do not change later answers.
 */
using System;
using Lanralin.FinMath.Bond;
using Xunit;

namespace Lanralin.FinMath.Tests
{
    public class InflationTests
    {
        private static readonly DateTime CpiDate = new DateTime(2026, 1, 15);

        private static InflationSet Load(string periods)
        {
            var set = new InflationSet();
            // The weights add up to 13, with May weighing 2. A month of weight w without its own
            // period gets (1.024)^(w/13) - 1 of the yearly 2.4%.
            Assert.True(set.InitInflation(100.0, CpiDate, "1 1 1 1 2 1 1 1 1 1 1 1", 2.4, periods));
            return set;
        }

        private static double Inflation(InflationSet set, DateTime date, double nextMonthInf = double.NaN)
        {
            string errs;
            return set.GetInflation("cpi", date, nextMonthInf, out errs);
        }

        [Fact]
        public void GetInflationCompoundsMonthsToMidMonth()
        {
            InflationSet set = Load("2026/02=0.5;2026/03=0.3;2026/04=0.2");
            double may = (Math.Pow(1.024, 2.0 / 13) - 1) * 100;   // no period: yearly, May weighs 2 of 13

            // At the CPI date itself no time has passed, so the result is exactly zero.
            Assert.Equal(0.0, Inflation(set, CpiDate));
            // The span from one 15th to the next is a whole month, so mid-February gives just
            // February's 0.5%.
            Assert.Equal(0.5, Inflation(set, new DateTime(2026, 2, 15)), 10);
            // February and March count in full. For 10 April, the span from 15/03 has run 26 days
            // of its 31, so April's 0.2% is scaled by 26/31.
            Assert.Equal((1.005 * 1.003 * (1 + 0.002 * 26 / 31) - 1) * 100, Inflation(set, new DateTime(2026, 4, 10)), 10);
            // For 20 April, 5 of the 30 days from 15/04 to 15/05 have passed, so May's seasonal
            // rate is scaled by 5/30.
            Assert.Equal((1.005 * 1.003 * 1.002 * (1 + may / 100 * 5 / 30) - 1) * 100, Inflation(set, new DateTime(2026, 4, 20)), 10);
            // A given nextMonthInf of 1.0 replaces the first month after the CPI date, here
            // February's 0.5.
            Assert.Equal((1.01 * 1.003 - 1) * 100, Inflation(set, new DateTime(2026, 3, 15), 1.0), 10);

            // The clone keeps both the CPI base and the loaded periods.
            var copy = (InflationSet)set.Clone();
            Assert.Equal(100.0, copy.CpiRate);
            Assert.Equal(0.5, Inflation(copy, new DateTime(2026, 2, 15)), 10);
        }

        [Fact]
        public void MonthInflationFromPeriodsOrYear()
        {
            // Periods can be written as yyyy/MM or MM/yyyy, or as a whole year. A yearly entry is
            // split across that year's months by the season weights, so July 2027, with weight 1,
            // gets 1.036^(1/13) - 1.
            InflationSet set = Load("2026/02=0.5;06/2026=0.4;2027=3.6");
            string errs;

            Assert.Equal(0.5, set.GetMonthInflation("cpi", 2026, 2, double.NaN, out errs));
            Assert.Equal(1.0, set.GetMonthInflation("cpi", 2026, 2, 1.0, out errs));
            Assert.Equal(0.4, set.GetMonthInflation("cpi", 2026, 6, double.NaN, out errs));
            Assert.Equal((Math.Pow(1.024, 2.0 / 13) - 1) * 100, set.GetMonthInflation("cpi", 2026, 5, double.NaN, out errs), 10);
            Assert.Equal((Math.Pow(1.036, 1.0 / 13) - 1) * 100, set.GetMonthInflation("cpi", 2027, 7, double.NaN, out errs), 10);
            // An index name other than "cpi" gives zero inflation.
            Assert.Equal(0.0, set.GetMonthInflation("usd", 2026, 2, double.NaN, out errs));

            // No season string: every month weighs the same, a twelfth of the year.
            Assert.True(set.InitInflation(100.0, CpiDate, "", 2.4, ""));
            Assert.Equal((Math.Pow(1.024, 1.0 / 12) - 1) * 100, set.GetMonthInflation("cpi", 2026, 5, double.NaN, out errs), 10);
        }

        [Fact]
        public void InflationErrorsAndEmptySet()
        {
            string errs;
            // An uninitialised set returns NaN and explains why in errs.
            Assert.True(double.IsNaN(new InflationSet().GetInflation("cpi", CpiDate, double.NaN, out errs)));
            Assert.False(string.IsNullOrEmpty(errs));
            // On a loaded set, an unknown index gives 0 rather than NaN.
            Assert.Equal(0.0, Load("").GetInflation("usd", new DateTime(2026, 5, 1), double.NaN, out errs));
            // A period with a non-numeric value makes InitInflation return false.
            Assert.False(new InflationSet().InitInflation(100.0, CpiDate, "1 1 1 1 1 1 1 1 1 1 1 1", 2.4, "2026/02=x"));

            InflationSet empty = InflationSet.GetEmptyInflation();
            empty.CpiDate = CpiDate;
            // The empty set, given only a CPI date, accrues nothing over the months.
            Assert.Equal(0.0, Inflation(empty, new DateTime(2026, 6, 10)), 10);
        }

        [Fact]
        public void RepeatedCallsAnswerAsOnAFreshSet()
        {
            const string periods = "2026/02=0.5;2026/03=0.3;2026/04=0.2";
            InflationSet set = Load(periods);

            Inflation(set, new DateTime(2026, 5, 10));
            Assert.Equal(Inflation(Load(periods), new DateTime(2026, 4, 10)), Inflation(set, new DateTime(2026, 4, 10)), 10);

            Inflation(set, new DateTime(2026, 6, 10), 1.0);
            Assert.Equal(Inflation(Load(periods), new DateTime(2026, 7, 10)), Inflation(set, new DateTime(2026, 7, 10)), 10);

            Inflation(set, new DateTime(2026, 8, 10));
            set.InitInflation(100.0, CpiDate, "1 1 1 1 2 1 1 1 1 1 1 1", 2.4, "2026/02=1.5");
            Assert.Equal(Inflation(Load("2026/02=1.5"), new DateTime(2026, 9, 10)), Inflation(set, new DateTime(2026, 9, 10)), 10);
        }
    }
}
