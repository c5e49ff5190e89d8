/*
 * Keeps a business-day calendar from per-weekday flags and a date-sorted holiday table.
 * Constructors either set every weekday to a business day or copy another calendar; LoadFromXml
 * then marks weekend days and adds holidays. IsBizDay checks both tables, and GetPrevBizDay steps
 * back one day at a time until it passes.
 */
using System;
using System.Xml;
using System.Collections.Generic ;

namespace Lanralin.FinMath.Bond
{
	public class BizDays
	{
		private string m_Name ;
		public string Name 
		{
			get {return(m_Name);}
			set {m_Name = value ;}
		}

		private Dictionary<DayOfWeek , bool> m_WeekBDays = 
			new Dictionary<DayOfWeek , bool>() ;

		private SortedDictionary<DateTime , string> m_Holidays = 
			new SortedDictionary<DateTime , string>() ;

		public BizDays()
		{
			foreach (DayOfWeek d in Enum.GetValues(typeof(DayOfWeek)))
			{
				m_WeekBDays.Add (d , true) ;
			}
		}

		/// <summary>
		/// A null source leaves both maps empty, so IsBizDay then throws for any date.
		/// </summary>
		public BizDays(BizDays bz)
		{
			if (bz == null)
				return ;
			foreach (DayOfWeek d in bz.m_WeekBDays.Keys)
				m_WeekBDays.Add(d , bz.m_WeekBDays[d]) ;
			foreach (DateTime d in bz.m_Holidays.Keys)
				m_Holidays.Add(d , bz.m_Holidays[d]) ;
		}

		public bool IsBizDay(DateTime dt)
		{
			bool isBiz ;
			if (! m_WeekBDays.TryGetValue(dt.DayOfWeek , out isBiz))
				throw new CoupException(
					string.Format(
					"Bizday: day was not found ({0})" , dt.DayOfWeek)) ;
			if (! isBiz)
				return (false) ;
			// Only the date part is matched, so any time of day on a holiday counts as
			// non-business.
			return(! m_Holidays.ContainsKey(dt.Date)) ;
		}

		public DateTime GetPrevBizDay(DateTime dt)
		{
			// Starts before dt: with a Saturday-Sunday weekend, Monday yields Friday, or Thursday
			// if that Friday is a holiday.
			DateTime d = dt.AddDays(-1) ;
			while (! IsBizDay(d))
				d = d.AddDays(-1) ;
			return(d) ;
		}

		/// <summary>
		/// Adds to the current state without clearing it; a repeated holiday date throws from Add,
		/// while an unparseable date is skipped.
		/// </summary>
		public void LoadFromXml(XmlElement xmlElement)
		{
			if (xmlElement == null)
				throw new CoupException("BizDays: LoadFromXml");
			var elementList = xmlElement.SelectNodes("weekend");
			DayOfWeek weekendDay ;
			foreach (XmlElement element in elementList )
			{
				weekendDay = (DayOfWeek) Enum.Parse(typeof(DayOfWeek) , element["day"].InnerText , true) ;
				if (! m_WeekBDays.ContainsKey(weekendDay))
					throw new CoupException("BizDays: LoadFromXml");
				m_WeekBDays[weekendDay] = false ;
			}
			elementList = xmlElement.SelectNodes("rec");
			DateTime dt = default(DateTime) ;
			string description ;
			foreach (XmlNode xmlNode in elementList )
			{
				if (xmlNode.NodeType==XmlNodeType.Element)
				{
					var element = (XmlElement) xmlNode;
					if (DateTimeParser.TryParseExact(element["date"].InnerText, out dt))
					{
						description = element["desc"].InnerText;
						m_Holidays.Add(dt, description);
					}
				}
			}
		}
	}
}
