/*
 * These tests exercise bond records built on the shared holiday calendars. They cover a
 * fixed-coupon bond whose redemption and coupon dates must land on business days, a
 * variable-coupon bond, and the copy paths of bond and cash-flow records. MakeBond gets its
 * calendars from CalendarTests.LoadHolidays, so these tests need the holidays.xml file beside the
 * test assembly. SetHolidays is called before SetSimpleBond, and the bond's dates are checked
 * after that adjustment. The copy tests expect values and the calendar reference to carry over,
 * while every date object in a copy is a new instance.
 */
using System;
using Lanralin.FinMath.Bond;
using Xunit;

namespace Lanralin.FinMath.Tests
{
    public class BondTests
    {
        private static BondRec MakeBond()
        {
            var calendars = CalendarTests.LoadHolidays();
            var bond = new BondRec();
            bond.SetHolidays(calendars.GetDefaultBizDays(), calendars.GetDefaultTradeDays());
            // Redemption on Saturday 21/03/2026; six months on is Yom Kippur, Monday 21/09/2026.
            bond.SetSimpleBond(4.0, 2, new DateTime(2026, 3, 21), new DateTime(2021, 3, 21), new DateTime(2021, 9, 21));
            return bond;
        }

        [Fact]
        public void SimpleBondHasCouponDatesOnBusinessDays()
        {
            BondRec bond = MakeBond();

            // The Saturday redemption rolls back over Saturday and Friday to Thursday. The coupon
            // on the Monday holiday also moves back, to Sunday, so the bond rolls dates backward.
            Assert.Equal(new DateTime(2026, 3, 19), bond.RedemptionDate.Date);
            Assert.Equal(new DateTime(2026, 9, 20), Assert.Single(bond.NextCouponDates).Date);
            Assert.False(bond.IsCalcedAsVariable());
            // A frequency of five coupons a year is rejected with CoupException, while the
            // frequency of 2 in MakeBond is accepted.
            Assert.Throws<CoupException>(() => new BondRec().SetSimpleBond(4.0, 5, DateTime.Today, DateTime.Today, DateTime.Today));
        }

        [Fact]
        public void VariableBondIsCalcedAsVariable()
        {
            var bond = new BondRec();
            // The first rate passed to SetVarBond becomes NextVariableCoupon, and CouponPerYear is
            // left as NaN rather than zero.
            bond.SetVarBond(3.5, 3.6, 1, new DateTime(2030, 1, 1), new DateTime(2020, 1, 1), new DateTime(2021, 1, 1));

            Assert.True(bond.IsCalcedAsVariable());
            Assert.True(double.IsNaN(bond.CouponPerYear));
            Assert.Equal(3.5, bond.NextVariableCoupon);
        }

        [Fact]
        public void CopyConstructorCopiesValuesWithOwnDates()
        {
            BondRec bond = MakeBond();
            bond.Name = "Gov 0326";
            bond.SetLinked("nominal", 100.0, 101.0, new DateTime(2026, 1, 15));

            // The BondRec copy constructor and a ConvertBondRec built from a BondRec must pass the
            // same checks.
            foreach (BondRec copy in new[] { new BondRec(bond), new ConvertBondRec(bond) })
            {
                Assert.Equal("Gov 0326", copy.Name);
                Assert.Equal(4.0, copy.CouponPerYear);
                // The copy shares the calendar object but not the date objects, so moving a date
                // on the copy leaves the original unchanged.
                Assert.Same(bond.BizHolidays, copy.BizHolidays);
                Assert.NotSame(bond.RedemptionDate, copy.RedemptionDate);
                Assert.Equal(bond.RedemptionDate.Date, copy.RedemptionDate.Date);
                Assert.NotSame(bond.NextCouponDates[0], copy.NextCouponDates[0]);
                Assert.Equal(new DateTime(2026, 9, 20), copy.NextCouponDates[0].Date);
                // After SetLinked with "nominal", each copy reports an empty string as its link
                // asset.
                Assert.Equal(string.Empty, copy.GetLinkAsset());
            }
        }

        [Fact]
        public void FlowRecordCloneHasOwnDates()
        {
            var flow = new BondFlowRec { Coupon = 2.0, Redemption = 100.0, Receipt = 102.0 };
            // With a null calendar, the date is kept as given, as the check on clone.Date shows.
            flow.Date = new CouponDate(null, new DateTime(2026, 9, 21), true);
            BondFlowRec clone = flow.Clone();

            Assert.Equal(2.0, clone.Coupon);
            Assert.Equal(100.0, clone.Redemption);
            Assert.Equal(102.0, clone.Receipt);
            Assert.NotSame(flow.Date, clone.Date);
            Assert.Equal(new DateTime(2026, 9, 21), clone.Date.Date);
            // XDate is never assigned here, yet NotSame passes, so a fresh record already holds an
            // XDate object and Clone gives the clone its own.
            Assert.NotSame(flow.XDate, clone.XDate);
        }
    }
}
