/*
 * Formats DateTime values as strings, with overloads that first convert to local time or UTC; all
 * of them end in GetDateString(format).
 */
using System;
using System.Globalization;

namespace SydaRel.Infopoint.Base
{
	public static class DateTimeExtensions
	{

		/// <summary>
		/// MM/dd/yyyy only when the default thread culture is en-US, else dd/MM/yyyy.
		/// DefaultThreadCurrentCulture is null unless set, which gives dd/MM/yyyy here.
		/// </summary>
		public static string GetLocalDateString(this DateTime dt)
		{
			var cn = CultureInfo.DefaultThreadCurrentCulture?.Name;

			if (cn == "en-US")
			{
				return dt.GetLocalDateString("MM/dd/yyyy");
			}

			return dt.GetLocalDateString("dd/MM/yyyy");
		}
		/// <summary>
		/// ToLocalTime treats a Kind of Unspecified as UTC, so such values are shifted by the local
		/// offset.
		/// </summary>
		public static string GetLocalDateString(this DateTime dt, string format)
		{
			return dt.ToLocalTime().GetDateString(format);
		}

		public static string GetDateString(this DateTime dt)
		{
			var cn = CultureInfo.DefaultThreadCurrentCulture?.Name;

			if (cn == "en-US")
			{
				return dt.GetDateString("MM/dd/yyyy");
			}

			return dt.GetDateString("dd/MM/yyyy");
		}

		public static string GetUTCDateTimeString(this DateTime dt)
		{
			// HH is the 24-hour clock, T is copied literally, and no offset or Z is written.
			return dt.GetUTCDateTimeString("yyyy-MM-ddTHH:mm:ss");

		}
		public static string GetUTCDateTimeString(this DateTime dt, string format)
		{
			return dt.ToUniversalTime().GetDateString(format);
		}

		/// <summary>
		/// ToString uses the current culture, which replaces each / in the pattern with that
		/// culture's date separator, so dd/MM/yyyy may come out with dots.
		/// </summary>
		public static string GetDateString(this DateTime dt, string format)
		{
			return dt.ToString(format);
		}
	}
}
