/*
 * These tests check the holiday calendars in three ways. They load holidays.xml into named
 * business-day and trade-day calendars, parse single records from XML, and test how CouponDate
 * adjusts, parses and steps dates. LoadHolidays is internal so that BondTests builds its bonds on
 * the same loaded calendars.
 */
using System;
using System.IO;
using System.Xml;
using Lanralin.FinMath.Bond;
using Xunit;

namespace Lanralin.FinMath.Tests
{
    public class CalendarTests
    {
        internal static BizDaysDictionary LoadHolidays()
        {
            var calendars = new BizDaysDictionary();
            // The file is looked up in the test output directory, so holidays.xml must be copied
            // there at build time.
            calendars.LoadFromFile(Path.Combine(AppContext.BaseDirectory, "holidays.xml"));
            return calendars;
        }

        [Fact]
        public void HolidayFileGivesWeekendsAndHolidays()
        {
            var calendars = LoadHolidays();
            BizDays biz = calendars.GetDefaultBizDays();

            Assert.Equal("ISR_BIZ", biz.Name);
            Assert.Equal("ISR_TRADE", calendars.GetDefaultTradeDays().Name);
            Assert.False(biz.IsBizDay(new DateTime(2026, 9, 19)));   // Saturday
            Assert.False(biz.IsBizDay(new DateTime(2026, 9, 21)));   // holiday, ISO date in the file
            // Holiday entries in the file use more than one date format, and each format is
            // parsed.
            Assert.False(biz.IsBizDay(new DateTime(2026, 4, 22)));   // holiday, d-M-yyyy in the file
            Assert.True(biz.IsBizDay(new DateTime(2026, 9, 22)));    // Tuesday
            // Monday 14/09: back over the Sunday holiday, Saturday and Friday to Thursday.
            Assert.Equal(new DateTime(2026, 9, 10), biz.GetPrevBizDay(new DateTime(2026, 9, 14)));
            // An unknown calendar name still returns a calendar, and in that calendar even a
            // Saturday counts as a business day.
            Assert.True(calendars.GetBizDays("UNKNOWN").IsBizDay(new DateTime(2026, 9, 19)));
        }

        [Fact]
        public void RecordWithUnparsedDateIsSkipped()
        {
            var doc = new XmlDocument();
            // The first record has an impossible date and is skipped without failing the load. The
            // second record's date is padded with spaces, which are trimmed before parsing.
            doc.LoadXml("<holidays><name>X</name>"
                + "<rec><date>31/02/2026</date><desc>bad</desc></rec>"
                + "<rec><date> 1-10-2026 </date><desc>good</desc></rec></holidays>");
            var biz = new BizDays();
            biz.LoadFromXml(doc.DocumentElement);

            Assert.False(biz.IsBizDay(new DateTime(2026, 10, 1)));
            // A date the XML does not list stays a business day.
            Assert.True(biz.IsBizDay(new DateTime(2026, 3, 3)));
            // Passing a null element throws CoupException rather than leaving the calendar empty.
            Assert.Throws<CoupException>(() => biz.LoadFromXml(null));
        }

        [Fact]
        public void CouponDateMovesOffHolidays()
        {
            BizDays biz = LoadHolidays().GetDefaultBizDays();
            DateTime yomKippur = new DateTime(2026, 9, 21);

            // The boolean sets the direction of the roll: true moves forward to the Tuesday, false
            // moves back to the Sunday.
            Assert.Equal(new DateTime(2026, 9, 22), new CouponDate(biz, yomKippur, true).Date);
            Assert.Equal(new DateTime(2026, 9, 20), new CouponDate(biz, yomKippur, false).Date);
            // In the string form, a sign prefix decides how an impossible day is handled. With
            // '+', 31/02 overflows to the first of March; with '-', it is clamped to the last day
            // of February. The year 26 is read as 2026.
            Assert.Equal(new DateTime(2026, 3, 1), new CouponDate(null, "+31/02/26").Date);
            Assert.Equal(new DateTime(2026, 2, 28), new CouponDate(null, "-31/02/26").Date);

            var date = new CouponDate(null, new DateTime(2026, 1, 31), false);
            date.AddMonths(1);
            Assert.Equal(new DateTime(2026, 2, 28), date.Date);
            date.AddMonths(1);
            // AddMonths keeps the starting day of the month. The 31st becomes the 28th in
            // February, but the next step gives March 31, not March 28.
            Assert.Equal(new DateTime(2026, 3, 31), date.Date);

            // A dot-separated date string is rejected with CoupException.
            Assert.Throws<CoupException>(() => new CouponDate(null, "31.02.26"));
        }
    }
}
