/*
 * Adds a substring test with a chosen StringComparison, checking both arguments before searching.
 */
using System;

namespace SydaRel.Infopoint.Base
{
	public static class StringExtensions
	{
		public static bool Contains(this string str, string substring, StringComparison comp)
		{
			if (substring == null)
				throw new ArgumentNullException("substring", "substring cannot be null.");
			else if (!Enum.IsDefined(typeof(StringComparison), comp))
				throw new ArgumentException("comp is not a member of StringComparison",
										 "comp");

			// IndexOf returns 0 for an empty substring, so that case is true.
			return str.IndexOf(substring, comp) >= 0;
		}
	}
}
