/*
 * Holds one CPI inflation scenario and computes the cumulative inflation from the base CPI date to
 * any later date. Each month's rate is resolved in order: a next-month override, then an explicit
 * month entry, then a year entry or the default yearly rate. A yearly rate is split into months by
 * twelve seasonal weights. GetInflation compounds the monthly rates on a mid-month convention and
 * caches the results per date. The cache and a running product are kept only while the base date
 * and next-month override stay the same. InitInflation must succeed before GetInflation returns
 * values, because it sets IsLoaded.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Lanralin.FinMath.Bond
{
    public class InflationSet : ICloneable
    {
        /// <summary>
        /// Per-date results for one pair of base date and next-month override. Every call passes
        /// the pair again, and a call with a different pair is refused.
        /// </summary>
        private class CpiInflationDateCache
        {
            public CpiInflationDateCache(double nextMonthInf, DateTime startDate)
            {
                m_StartDate = startDate;
                m_NextMonthInf = nextMonthInf;
                m_Inflation = new Dictionary<DateTime, double>();
            }

            public double NextMonthInf { get { return m_NextMonthInf; } }
            public DateTime StartDate { get { return m_StartDate; } }

            public bool BelongsTo(double nextMonthInf,DateTime startDate)
            {
                return (startDate == m_StartDate &&
                    BondMath.EqualDouble(m_NextMonthInf, nextMonthInf));
            }

            public bool SetDateInflation(DateTime dt, double inf, double nextMonthInf, DateTime startDate)
            {
                // Returns false without storing when the pair differs; otherwise stores the value
                // or overwrites the earlier one.
                if (!BelongsTo(nextMonthInf, startDate)) return false;
                if (!m_Inflation.ContainsKey(dt))
                    m_Inflation.Add(dt, inf);
                else
                    m_Inflation[dt] = inf;
                return true;
            }

            /// <summary>
            /// NaN means "not cached", either because the pair differs or because the date has no
            /// entry.
            /// </summary>
            public double TryGetDateInflation(DateTime dt, double nextMonthInf, DateTime startDate)
            {
                double inf;
                if (!BelongsTo(nextMonthInf, startDate))
                {
                    return double.NaN;
                }

                if (!m_Inflation.TryGetValue(dt, out inf))
                {
                    return double.NaN;
                }
                return inf;
            }


            private Dictionary<DateTime, double> m_Inflation;

            private DateTime m_StartDate;
            private double m_NextMonthInf = double.NaN;

        }

        /// <summary>
        /// Running compounded product of whole months starting at StartDate, so that a later,
        /// longer request can resume from the month after EndDate.
        /// </summary>
        private struct LastInflationHold
        { 
            public DateTime StartDate;
            public DateTime EndDate;
            public double Inflation;
        }

        /// <summary>
        /// Key for explicit inflation entries. Month 0 marks a whole-year entry, and 1..12 mark
        /// single months.
        /// </summary>
        public class Period : ICloneable
        {
            public string Name;
            public int Year;
            public int Month;

            public Period(string name, int year, int month)
            {
                Name = name;
                Year = year;
                Month = month;
            }

            public override bool Equals(object obj)
            {
                Period other = obj as Period;
                if (null == other)
                {
                    return false;
                }
                return (Name == other.Name && Month == other.Month && Year == other.Year);
            }

            /// <summary>
            /// Combines the same three fields that Equals compares, so equal periods hash alike.
            /// </summary>
            public override int GetHashCode()
            {
                return Name.GetHashCode() ^ Month.GetHashCode() ^ Year.GetHashCode();
            }

            public object Clone()
            { 
                return new Period(Name, Year, Month);
            }

        }

        private Dictionary<Period, double> m_PeriodInflation = new Dictionary<Period, double>();
        public Dictionary<Period, double> PeriodInflation
        {
            get { return m_PeriodInflation; }
        }

        public string Name { get; internal set; }
        public string Base;
        public string Description;
        private double m_CpiYearInflation;
        public double CpiYearInflation 
        {
            get { return m_CpiYearInflation; }
            internal set { m_CpiYearInflation = value; }
        }


        /// <summary>
        /// Twelve seasonal weights, January first. A month's share of the yearly rate is its weight
        /// divided by CpiSeasonalSum.
        /// </summary>
        private double[] CpiSeasonal = new double[12];
        private double m_CpiSeasonalSum;
        public double CpiSeasonalSum
        {
            get { return m_CpiSeasonalSum; }
            internal set { m_CpiSeasonalSum = value; }
        }
        internal bool IsLoaded;
        private DateTime m_CpiDate = DateTime.MinValue;
        private double m_CpiRate = double.MinValue;
        private InflationSet.CpiInflationDateCache m_CpiInflationDateCache;

        private LastInflationHold m_LastInflationHold = new LastInflationHold();

        public InflationSet() { }
        public DateTime CpiDate
        {
            get
            {
                return m_CpiDate;
            }
            set 
            {
                m_CpiDate = value;
            }
        }
        public double CpiRate
        {
            get { return m_CpiRate; }
            set { m_CpiRate = value; }
        }

        internal void clean_cache()
        {
            m_CpiInflationDateCache = null;
        }

        /// <summary>
        /// Clears the cache, then loads the seasons, using uniform weights when no text is given.
        /// Periods are parsed only when the seasons succeeded, so on a season error the old period
        /// entries stay in place. IsLoaded records the combined outcome.
        /// </summary>
        public bool InitInflation(
            double cpi,
            DateTime cpiDate,
            string season,
            double yearInf,
            string periodInfs)
        {
            clean_cache();
            m_CpiRate = cpi;
            m_CpiDate = cpiDate;
            bool ret = true;
            if (!string.IsNullOrEmpty(season))
            {
                ret = TrySetSeasonsFromString(season);
            }
            else
            {
                ResetCpiSeasons();
            }
            CpiYearInflation = yearInf;
            ret = ret && TrySetPeriodsFromString(periodInfs);
            IsLoaded = ret;
            return IsLoaded;
        }

        /// <summary>
        /// Splits on whitespace and reads the first twelve numbers; extra tokens are ignored. The
        /// sum is rebuilt while reading, and a bad token stops with the earlier weights already
        /// overwritten.
        /// </summary>
        public bool TrySetSeasonsFromString(string s)
        {
            if (string.IsNullOrEmpty(s)) return false;
            CpiSeasonalSum = 0;
            string[] seasons = Regex.Split(s,@"\s+");
            if (seasons.Length < CpiSeasonal.Length)
            {
                return false;
            }
            for (int i = 0; i < CpiSeasonal.Length; i++)
            {
                if (!Double.TryParse(seasons[i], out CpiSeasonal[i]))
                {
                    return false;
                }
                CpiSeasonalSum += CpiSeasonal[i];
            }
            return true;
        }

        private void ResetCpiSeasons()
        {
            // Equal weights of 1 summing to 12 give each month a twelfth of the yearly exponent.
            CpiSeasonalSum = 12.0;
            for (int i = 0; i < 12; i++)
            {
                CpiSeasonal[i] = 1.0;
            }
        }

        /// <summary>
        /// Entries are separated by ';', for example "2011=3.2; 2012/06=2.1". Each entry is tried
        /// as a month entry, then as a year entry. The first entry that fits neither ends the parse
        /// with false, keeping the entries already stored.
        /// </summary>
        public bool TrySetPeriodsFromString(string s)
        {
            m_PeriodInflation.Clear();
            if (string.IsNullOrEmpty(s)) return true;
            string[] periods = Regex.Split(s, @"\s*;\s*");
            for (int i = 0; i < periods.Length; i++)
            {
                if (string.IsNullOrEmpty(periods[i])) continue;
                if (!TrySetMonthlyInf(periods[i]))
                {
                    if (!TrySetYearlyInf(periods[i]))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        public void AddInfPeriod(InflationSet.Period period, double val)
        {
            if (period == null) return;
            m_PeriodInflation[period] = val;
        }


        private bool TrySetYearlyInf(string inf)
        {
            //2011=3.2
            Match m = Regex.Match(inf, @"^\s*(\d\d\d\d)\s*=\s*(-?[\d\.]+)\s*$");
            if (!m.Success)
                return false;
            int year = Convert.ToInt32(m.Groups[1].Value);
            double value = Convert.ToDouble(m.Groups[2].Value);
            if (double.IsNaN(value))
            {
                return false;
            }
            if (year <= 1900)
            {
                return false;
            }
            // Month 0 makes this the year's entry, which try_get_cpi_inf4year looks up.
            Period period = new Period("cpi",year, 0);
            m_PeriodInflation[period] = value;
            return true;
        }
        private bool TrySetMonthlyInf(string inf)
        {
            int year = 0; int month = 0; double value = double.NaN;
            //2012/06=2.1
            Match m = Regex.Match(inf, @"^\s*(\d\d\d\d)/(\d\d)\s*=\s*(-?[\d\.]+)\s*$");
            if (m.Success)
            {
                year = Convert.ToInt32(m.Groups[1].Value);
                month = Convert.ToInt32(m.Groups[2].Value);
                value = Convert.ToDouble(m.Groups[3].Value);
            }
            else
            {
                //06/2012=2.1
                m = Regex.Match(inf, @"^\s*(\d\d)/(\d\d\d\d)\s*=\s*(-?[\d\.]+)\s*$");
                if (!m.Success)
                {
                    return false;
                }
                year = Convert.ToInt32(m.Groups[2].Value);
                month = Convert.ToInt32(m.Groups[1].Value);
                value = Convert.ToDouble(m.Groups[3].Value);
            }
            if (double.IsNaN(value))
            {
                return false;
            }
            if (month < 1 || month > 12 || year <= 1900)
            {
                return false;
            }
            Period period = new Period("cpi", year, month);
            m_PeriodInflation[period] = value;
            return true;
        }

        /// <summary>
        /// Returns cumulative inflation in percent from CpiDate to infDate. Other assets give 0
        /// with no error, and the base date itself gives 0. A change of base date or override
        /// replaces both the date cache and the running product, because both depend on these
        /// values.
        /// </summary>
        public double GetInflation(string linkedAsset, DateTime infDate, double nextMonthInf, out string errs)
        {
            if (!IsLoaded)
            {
                errs = "Inflation set is not loaded";
                return double.NaN;
            }
            errs = null;
            if (linkedAsset.CompareTo("cpi") != 0)
            {
                return 0.0;
            }

            if (CpiDate == DateTime.MinValue)
            {
                errs = "iset: invalid cpi date";
                return double.NaN;
            }

            if (infDate == CpiDate)
                return 0.0;
            DateTime startDate = CpiDate;


            if (m_CpiInflationDateCache == null || !m_CpiInflationDateCache.BelongsTo(nextMonthInf,startDate))
            {
                m_CpiInflationDateCache = new CpiInflationDateCache(nextMonthInf, startDate);
                m_LastInflationHold = new LastInflationHold();
            }

            double ret;
            ret = m_CpiInflationDateCache.TryGetDateInflation(infDate, nextMonthInf, startDate);
            if (!double.IsNaN(ret))
                return ret;
            ret = GetCpiMidmonthInflation(infDate, nextMonthInf, out errs);


            // A zero result that carries an error is returned without caching, so the same date is
            // computed again on the next call.
            if (BondMath.IsZero(ret) && !string.IsNullOrEmpty(errs))
            {
                return 0.0;
            }
            m_CpiInflationDateCache.SetDateInflation(infDate, ret, nextMonthInf, startDate);
            return ret;
        }

        /// <summary>
        /// Months run from the 15th to the 15th. Whole months from the 15th after the base month up
        /// to the month before the end are compounded, and the end month adds only a fraction of
        /// its rate. Example: base 10 Jan 2020 and infDate 20 Mar 2020 give end 15 Apr. February
        /// and March are compounded, and April's rate is scaled by 5/31.
        /// </summary>
        private double GetCpiMidmonthInflation(DateTime infDate, double nextMonthInf, out string errs)
        {
            errs = null;
            const int dm = 15;
            int day = infDate.Day;
            DateTime end = infDate;

            if (day > dm)
                end = end.AddMonths(1);

            end = new DateTime(end.Year, end.Month, dm);
            DateTime start = m_CpiDate;
            if (CpiDate == DateTime.MinValue)
            {
                errs = "iset: invalid cpi date";
                return double.NaN;
            }
            start = new DateTime(start.Year, start.Month, dm);
            double inflation = 1.0;
            DateTime current = start;
            current = current.AddMonths(1);
            // Reuses the stored product when it starts at the same month and the new end lies
            // beyond its last compounded month. Otherwise the product is restarted from this
            // start.
            if (
                (m_LastInflationHold.StartDate == current) &&
                (m_LastInflationHold.EndDate != DateTime.MinValue) &&
                (end > m_LastInflationHold.EndDate)
                )
            {
                inflation = m_LastInflationHold.Inflation;
                current = m_LastInflationHold.EndDate.AddMonths(1);
            }
            else
            {
                m_LastInflationHold.EndDate = DateTime.MinValue;
                m_LastInflationHold.StartDate = current;
                m_LastInflationHold.Inflation = inflation;
            }
            while (current < end)
            {
                double infTmp = GetCpiMonthInflation(current.Year, current.Month, nextMonthInf, out errs);
                if (BondMath.IsZero(infTmp) && !string.IsNullOrEmpty(errs))
                {
                    return 0.0;
                }

                inflation *= (1.0 + infTmp / 100d);
                m_LastInflationHold.EndDate = current;
                m_LastInflationHold.Inflation = inflation;
      
                current = current.AddMonths(1);
            }
            double last = GetCpiMonthInflation(current.Year, current.Month, nextMonthInf, out errs);
            if (BondMath.IsZero(last) && !string.IsNullOrEmpty(errs))
            {
                return 0.0;
            }
            current = end;
            current = current.AddMonths(-1);
            int days = DateTime.DaysInMonth(current.Year, current.Month);

            // Maps infDate's day to days elapsed since the previous 15th, measured in the previous
            // month's length. The 15th counts as a full month; the 10th in a 29-day February gives
            // 10+29-15 = 24 days.
            if (day == dm)
                day = days;
            else if (day < dm)
                day += days - dm;
            else
                day -= dm;
            if (day == 0 || days == 0)
            {
                errs = "GetMidmonthInflation: wrong date";
                return double.NaN;
            }

            // The end month's rate is scaled by the elapsed fraction before compounding, and the
            // product is turned back into a percentage.
            last *= day / Convert.ToDouble(days);
            inflation *= (1.0 + last / 100d);
            return (inflation - 1.0) * 100.0;
        }

        /// <summary>
        /// Resolves one month's rate in percent. The override applies only to the month right after
        /// CpiDate and only when it is not NaN. An explicit month entry comes next. A lookup error
        /// returns 0; otherwise the year entry or the default yearly rate is spread by the seasonal
        /// weights.
        /// </summary>
        public double GetCpiMonthInflation(int year, int month, double nextMonthInf, out string errs)
        {

            errs = string.Empty;
            DateTime maxDt = new DateTime(year, month, DateTime.DaysInMonth(year, month));

            DateTime start = m_CpiDate;

            if (CpiDate == DateTime.MinValue)
            {
                errs = "iset: invalid cpi date";
                return double.NaN;
            }

            DateTime nextMonth;
            if (!double.IsNaN(nextMonthInf))
            {
                nextMonth = new DateTime(start.Year, start.Month, 1);
                nextMonth = nextMonth.AddMonths(1);
                if (year == nextMonth.Year && month == nextMonth.Month)
                {
                    return nextMonthInf;
                }
            }

            double ret;
            if (try_get_cpi_inf4month(out ret, year, month, out errs))
            {
                return ret;
            }
            if (!string.IsNullOrEmpty(errs))
            {
                return 0.0;
            }
            double yearInf = 0;
            if (!try_get_cpi_inf4year(out yearInf, year, out errs))
            {
                if (!string.IsNullOrEmpty(errs))
                {
                    return 0.0;
                }
                yearInf = GetCpiYearInflation();
            }

            ret = GetCpiMonthInflationFromYear(yearInf, month, out errs);
            if (BondMath.IsZero(ret) && !string.IsNullOrEmpty(errs))
            {
                return .0;
            }


            return ret;
        }

        public double GetMonthInflation(string linkAsset, int year, int month, double nextMonthInf, out string errs)
        {
            errs = string.Empty;
            if (linkAsset.CompareTo("cpi") != 0)
            {
                return 0.0;
            }
            return GetCpiMonthInflation(year, month, nextMonthInf, out errs);
        }

        private double GetCpiYearInflation()
        {
            return CpiYearInflation;
        }

        /// <summary>
        /// Gives a yearly rate y the monthly rate (1+y/100)^(weight/sum) − 1. For example, y = 3
        /// with uniform weights gives 1.03^(1/12) − 1, about 0.2466%, and twelve such months
        /// compound back to 3%.
        /// </summary>
        private double GetCpiMonthInflationFromYear(double yearInf, int month, out string errs)
        {
            errs = null;
            const string linkAsset = "cpi";
            if (month < 1 || month > 12)
            {
                errs = "get month inf from year inf - bad month " + month;
                return 0.0;
            }
            double sum = GetCpiSeasonalSum(linkAsset, out errs);
            // A sum of zero or one below 0.00001 is rejected, so the ratio below never divides by
            // zero.
            if (!String.IsNullOrEmpty(errs) || sum < .00001)
            {
                errs = string.Format("seasonal sum - bad val [{0}] in calc of month inf fron year inf",sum);
                return 0.0;
            }

            double ratio = GetCpiSeasonalRatio(linkAsset, month, out errs);
            if (!String.IsNullOrEmpty(errs))
            {
                return 0.0;
            }

            double val = ratio / sum;
            double inflationMonth = Math.Pow(1.0 + yearInf / 100, val);
            return (inflationMonth - 1.0) * 100;
        }

        private double GetCpiSeasonalRatio(string linkAsset, int month, out string errs)
        {
            errs = null;
            string tmpMsg = String.Empty;

            if (month < 1 || month > 12)
                tmpMsg += " bad month";

            if (tmpMsg != String.Empty)
            {
                errs = "GetSeasonalRatio: " + tmpMsg;
                return double.NaN;
            }
            return CpiSeasonal[month - 1];

        }

        private double GetCpiSeasonalSum(string linkAsset, out string exmsg)
        {
            exmsg = string.Empty;
            if (BondMath.IsZero(CpiSeasonalSum))
                exmsg += "wrong season";

            return CpiSeasonalSum;
        }

        /// <summary>
        /// Returns false with no error when the year is valid but has no entry, so the caller falls
        /// back to the default rate. A stored NaN is read as 0 but still counts as found.
        /// </summary>
        private bool try_get_cpi_inf4year(out double inflation, int year, out string errs)
        {
            errs = null;
            inflation = 0;
            if (year <= 1900)
            {
                errs = "get inflation for a year: bad year " + year;
                return false;
            }
            Period periodKey = new Period("cpi", year, 0);
            bool ret = m_PeriodInflation.TryGetValue(periodKey, out inflation);
            if (double.IsNaN(inflation)) { inflation = 0; }
            return ret;
        }

        private bool try_get_cpi_inf4month(out double inflation, int year, int month, out string errs)
        {
            errs = null;
            inflation = 0;
            string linkAsset = "cpi";

            if (year <= 1900 || month < 1 || month > 12)
            {
                errs = string.Format("get inflation for a month: bad month({0}) or year({1}) ", month, year);
                return false;
            }
            Period periodKey = new Period(linkAsset, year, month);
            bool ret = m_PeriodInflation.TryGetValue(periodKey, out inflation);
            if (double.IsNaN(inflation)) { inflation = 0; }
            return ret;

        }

        /// <summary>
        /// Copies the data and clones each period key. The date cache and the running product are
        /// not copied, so the copy computes them afresh.
        /// </summary>
        public object Clone()
        {
            InflationSet cpiData = new InflationSet();
            cpiData.Name = this.Name;
            cpiData.Base = this.Base;
            cpiData.Description = this.Description;
            cpiData.CpiYearInflation = this.CpiYearInflation;
            cpiData.CpiSeasonal = CpiSeasonal.Clone() as double[];
            cpiData.CpiSeasonalSum = CpiSeasonalSum;
            cpiData.IsLoaded = IsLoaded;
            cpiData.m_CpiDate = m_CpiDate;
            cpiData.m_CpiRate = m_CpiRate;
            foreach (KeyValuePair<Period, double> kv in m_PeriodInflation)
                cpiData.AddInfPeriod((Period)kv.Key.Clone(), kv.Value);
            return cpiData;
        }

        /// <summary>
        /// Builds a loaded set with a fixed name and description, uniform weights and zero yearly
        /// inflation. CpiDate is left at DateTime.MinValue.
        /// </summary>
        public static InflationSet GetEmptyInflation()
        {
            InflationSet iset = new InflationSet();
            iset.Name = "ברירת מחדל";
            iset.Base = string.Empty;
            iset.Description = "סט אינפלציה ברירת מחדל";
            iset.CpiYearInflation = 0;
            iset.TrySetSeasonsFromString("1 1 1 1 1 1 1 1 1 1 1 1");
            iset.IsLoaded = true;
            return iset;
        }

    }
}
