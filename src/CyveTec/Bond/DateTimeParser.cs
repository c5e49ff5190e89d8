/*
 * Parses date text in day-first slash or dash form, or ISO year-month-day, regardless of the
 * machine culture.
 */
using System;
using System.Globalization;

namespace Lanralin.FinMath.Bond
{
	public static class DateTimeParser
	{
		/// <summary>
		/// Day comes first, so 3/4/2026 reads as 3 April.
		/// </summary>
		private static readonly string[] m_Formats = {"d/M/yyyy" , "d-M-yyyy" , "yyyy-MM-dd"} ;

		public static bool TryParseExact(string text , out DateTime dt)
		{
			return(DateTime.TryParseExact(text , m_Formats , CultureInfo.InvariantCulture ,
				DateTimeStyles.AllowWhiteSpaces , out dt)) ;
		}
	}
}
