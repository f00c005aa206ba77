/*
 * Builds a prefixed identifier from a type, a user id and a timestamp that defaults to the current
 * UTC time.
 */
using System;
using SydaRel.Infopoint.Base.Struct;

namespace SydaRel.Infopoint.Base
{
	public static class PlatformHelper
	{
		/// <summary>
		/// T is matched by short name only. For uid x@y the result is prefix-x-y- followed by the
		/// time as yyyyMMdd-HHmmssfff. Unlisted types give an empty string, and passing default
		/// DateTime also means now.
		/// </summary>
		public static string GetId<T>(string uid, DateTime dateTime = default)
		{
			dateTime = dateTime == default ? DateTime.UtcNow : dateTime;

			switch (typeof(T).Name)
			{
				case nameof(MessageData):
					return $"msg-{uid.Replace("@","-")}-{dateTime:yyyyMMdd-HHmmssfff}";

				case nameof(Payment):
                    return $"pay-{uid.Replace("@","-")}-{dateTime:yyyyMMdd-HHmmssfff}";

				case nameof(ProductAction):
                    return $"pa-{uid.Replace("@","-")}-{dateTime:yyyyMMdd-HHmmssfff}";

                case nameof(Campaign):
                    return $"cam-{uid.Replace("@","-")}-{dateTime:yyyyMMdd-HHmmssfff}";

				case nameof(CustomerVisit):
					return $"vis-{uid.Replace("@","-")}-{dateTime:yyyyMMdd-HHmmssfff}";

				case nameof(CustomerGroup):
					return $"grp-{uid.Replace("@","-")}-{dateTime:yyyyMMdd-HHmmssfff}";

				default:
					return string.Empty;
			}
		}
	}
}
