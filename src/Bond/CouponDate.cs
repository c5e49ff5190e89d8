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
        public CouponDate(BizDays bdays,DateTime date, bool moveForward)
        { //move forward on holidays 
            m_BizDays = bdays;
            m_Day = date.Day;
            m_Month = date.Month;
            m_Year = date.Year;
            m_MoveForward = moveForward;
            SetToDate();
        }

        public CouponDate(CouponDate cpdate)
        {
            m_Date = cpdate.m_Date;
            m_Day = cpdate.m_Day;
            m_Month = cpdate.m_Month;
            m_Year = cpdate.m_Year;
            m_MoveForward = cpdate.m_MoveForward;
            m_BizDays = cpdate.m_BizDays;
        }
        private void SetToDate()
        {
            m_Date = DateTime.MinValue;
            if (m_Day == 0)
                throw new CoupException("CpDate: Day value could't be 0");
            if (!IsValid(m_Year, m_Month))
                return;

            DateTime date1 = DateTime.MinValue;

            if (m_Day > DateTime.DaysInMonth(m_Year, m_Month))
                if (m_MoveForward)
                    date1 = new DateTime(m_Year, m_Month, 1).AddMonths(1);
                else
                    date1 = new DateTime(m_Year, m_Month, DateTime.DaysInMonth(m_Year, m_Month));
            else
            {
                if (m_Day < 1)
                    m_Day = 1;
                date1 = new DateTime(m_Year, m_Month, m_Day);
            }

            if (null == m_BizDays)
            {
                m_Date = date1;
                return;
            }

            int value = 1;
            if (!m_MoveForward)
                value = -1;

            for (; !m_BizDays.IsBizDay(date1); date1 = date1.AddDays(value)) { }
            m_Date = date1;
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
                int year1 = value;
                if (!IsValid(year1, m_Month))
                {
                    SetDate(DateTime.MinValue);
                    return;
                }
                m_Year = year1;
                SetToDate();

            }
        }
        public int Month
        {
            get { return m_Month; }
            set
            {
                int month1 = value;
                if (!IsValid(m_Year, month1))
                {
                    SetDate(DateTime.MinValue);
                    return;
                }
                m_Month = month1;
                SetToDate();
            }
        }
        public int Day
        {
            get { return m_Day; }
            set
            {
                int day1 = value;
                if (day1 > 31)
                    day1 = 31;
                else if (day1 < 1)
                    day1 = 1;
                m_Day = day1;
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

        public void AddMonths(int months)
        {
            m_Date = new DateTime(m_Year, m_Month, 1);
            m_Date = m_Date.AddMonths(months);
            m_Year = m_Date.Year;
            m_Month = m_Date.Month;
            SetToDate();
        }

        public static bool operator > (CouponDate c1, CouponDate c2)
        {
            return c1.m_Date.Date > c2.m_Date.Date;
        }

        public static bool operator <(CouponDate c1, CouponDate c2)
        {
            return c1.m_Date.Date < c2.m_Date.Date;
        }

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
