using System;

namespace TaltaTix.Utilities
{
	public static class EnumExtension
	{
		// True when every bit of flags is set in value.
		public static bool HasFlags<T>(this T value, T flags) where T : struct, Enum
		{
			long flagBits = Convert.ToInt64(flags);
			return (Convert.ToInt64(value) & flagBits) == flagBits;
		}
	}
}
