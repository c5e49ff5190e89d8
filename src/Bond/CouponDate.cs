/*
 * Models a coupon payment date that keeps the requested day, month and year apart from the date
 * they resolve to. The resolved date comes from SetToDate, which every constructor and setter
 * except the copy constructor calls after changing a part. SetToDate first handles days past the
 * end of the month, then steps day by day to a business day of the attached BizDays calendar. The
 * MoveForward flag picks the direction for both adjustments. Dates can also be parsed from text
 * such as "+31/01/12", where the sign sets the direction.
 */
using System;
using System.Text.RegularExpressions;

namespace Lanralin.FinMath.Bond
{
    public class CouponDate
    {
        public CouponDate()
        {
            m_Date = DateTime.MinValue;
            m_Day = m_Date.Day;
            m_Month = m_Date.Month;
            m_Year = m_Date.Year;
        }
        /// <summary>
        /// Stores the parts and the direction flag, then resolves them at once. With a null
        /// calendar, only the end-of-month adjustment applies.
        /// </summary>
        public CouponDate(BizDays bdays,DateTime date, bool moveForward)
        { //move forward on holidays 
            m_BizDays = bdays;
            m_Day = date.Day;
            m_Month = date.Month;
            m_Year = date.Year;
            m_MoveForward = moveForward;
            SetToDate();
        }

        /// <summary>
        /// Copies the resolved date and the parts as they are, without resolving again. The copy
        /// refers to the same BizDays object as the source.
        /// </summary>
        public CouponDate(CouponDate cpdate)
        {
            m_Date = cpdate.m_Date;
            m_Day = cpdate.m_Day;
            m_Month = cpdate.m_Month;
            m_Year = cpdate.m_Year;
            m_MoveForward = cpdate.m_MoveForward;
            m_BizDays = cpdate.m_BizDays;
        }
        /// <summary>
        /// Clears m_Date first, so a year or month that fails IsValid leaves Date at
        /// DateTime.MinValue. A zero day throws instead.
        /// </summary>
        private void SetToDate()
        {
            m_Date = DateTime.MinValue;
            if (m_Day == 0)
                throw new CoupException("CpDate: Day value could't be 0");
            if (!IsValid(m_Year, m_Month))
                return;

            DateTime date = DateTime.MinValue;

            // A day past the month's end goes to the 1st of the next month when moving forward, or
            // to the month's last day when moving back. For example, day 31 in April 2021 gives 1
            // May or 30 April.
            if (m_Day > DateTime.DaysInMonth(m_Year, m_Month))
                if (m_MoveForward)
                    date = new DateTime(m_Year, m_Month, 1).AddMonths(1);
                else
                    date = new DateTime(m_Year, m_Month, DateTime.DaysInMonth(m_Year, m_Month));
            else
            {
                // Only negative days reach here, because zero threw above, and they are clamped to
                // the 1st.
                if (m_Day < 1)
                    m_Day = 1;
                date = new DateTime(m_Year, m_Month, m_Day);
            }

            if (null == m_BizDays)
            {
                m_Date = date;
                return;
            }

            int step = 1;
            if (!m_MoveForward)
                step = -1;

            // Steps one day at a time in the chosen direction until the calendar reports a
            // business day. A date that is already a business day is kept.
            for (; !m_BizDays.IsBizDay(date); date = date.AddDays(step)) { }
            m_Date = date;
        }

        static bool IsValid(int year, int month, int day)
        {
            if (year < 1 || year > 9999)
            {
                return false;
            }
            if (month < 1 || month > 12)
            {
                return false;
            }
            if (day < 1 || day > DateTime.DaysInMonth(year, month))
            {
                return false;
            }
            return true;
        }
        static bool IsValid(int year, int month)
        {
            return IsValid(year, month, 1);
        }

        public CouponDate(BizDays bdays,string sdate)
        {
            if (!TryParse(bdays,sdate))
            {
                throw new CoupException(string.Format("CouponDate: Fail to parse date {0}",sdate));
            }
        }
        /// <summary>
        /// Only the year and month are checked here. An invalid pair resets everything to 1 January
        /// of year 1, and the day is left to SetToDate.
        /// </summary>
        public void SetDate(int year, int month, int day)
        {
            if (false == IsValid(year, month))
            {
                SetDate(DateTime.MinValue);
                return;
            }

            m_Day = day;
            m_Month = month;
            m_Year = year;
            SetToDate();

        }

        public void SetDate(DateTime date)
        {
            SetDate(date.Year, date.Month, date.Day);
        }
            
        public int Year
        {
            get { return m_Year; }
            set
            {
                if (!IsValid(value, m_Month))
                {
                    SetDate(DateTime.MinValue);
                    return;
                }
                m_Year = value;
                SetToDate();

            }
        }
        public int Month
        {
            get { return m_Month; }
            set
            {
                if (!IsValid(m_Year, value))
                {
                    SetDate(DateTime.MinValue);
                    return;
                }
                m_Month = value;
                SetToDate();
            }
        }
        /// <summary>
        /// Clamps to 1..31 so this setter can never pass the zero day that SetToDate rejects.
        /// </summary>
        public int Day
        {
            get { return m_Day; }
            set
            {
                int day = value;
                if (day > 31)
                    day = 31;
                else if (day < 1)
                    day = 1;
                m_Day = day;
                SetToDate();
            }
        }
        public bool MoveForward
        {
            get { return m_MoveForward; }
            set
            {
                m_MoveForward = value;
                SetToDate();
            }
        }
        public DateTime Date
        {
            get { return m_Date; }
        }

        /// <summary>
        /// Anchors on the 1st so that month arithmetic cannot fail on short months, then reapplies
        /// the kept day. For example, day 31 in January plus one month gives February; moving
        /// forward then resolves to 1 March.
        /// </summary>
        public void AddMonths(int months)
        {
            m_Date = new DateTime(m_Year, m_Month, 1);
            m_Date = m_Date.AddMonths(months);
            m_Year = m_Date.Year;
            m_Month = m_Date.Month;
            SetToDate();
        }

        /// <summary>
        /// Compares only the calendar part of the resolved dates, ignoring any time of day.
        /// </summary>
        public static bool operator > (CouponDate c1, CouponDate c2)
        {
            return c1.m_Date.Date > c2.m_Date.Date;
        }

        public static bool operator <(CouponDate c1, CouponDate c2)
        {
            return c1.m_Date.Date < c2.m_Date.Date;
        }

        /// <summary>
        /// An empty string gives DateTime.MinValue and counts as success. Otherwise the text is an
        /// optional sign, then day, month and year separated by '-' or '/', and only "+" selects
        /// moving forward.
        /// </summary>
        public bool TryParse(string s)
        {
            if (String.IsNullOrEmpty(s))
            {
                m_Date = DateTime.MinValue;
                m_Year = m_Date.Year;
                m_Month = m_Date.Month;
                m_Day = m_Date.Day;
                return true;
            }
            Match m = Regex.Match(s, "^(?<next>[-\\+]?)(?<dd>\\d+)[-/](?<mm>\\d+)[-/](?<yy>\\d+)$");
            if (!m.Success)
            {
                return false;
            }
            m_MoveForward = m.Groups["next"].Value == "+";
            m_Day = Convert.ToInt32(m.Groups["dd"].Value);
            m_Month = Convert.ToInt32(m.Groups["mm"].Value);
            m_Year = Convert.ToInt32(m.Groups["yy"].Value);
            // Two-digit years are widened, so "12" becomes 2012 and "85" becomes 1985. Four-digit
            // years pass through these tests unchanged.
            if (m_Year >= 0 && m_Year <= 57) // Assume yy between 0 to 57 as 20xx
            {
                m_Year += 2000;
            }
            if (m_Year >= 70 && m_Year <= 99) // Assume yy between 70 to 99 as 19xx
            {
                m_Year += 1900;
            }
            if (!IsValid(m_Year, m_Month) || m_Day == 0)
            {
                return false;
            }
            SetToDate();
            return true;

        }
        /// <summary>
        /// Attaches the calendar before parsing, so the business-day rolling in SetToDate uses it.
        /// </summary>
        public bool TryParse(BizDays bd, string s)
        { 
            m_BizDays = bd;
            return TryParse(s);
        }

        private DateTime m_Date;

        private int m_Day;
        private int m_Month;
        private int m_Year;

        private bool m_MoveForward;

        private BizDays m_BizDays;
    }

}
