// Stand-in for the maker's weldaVo.Utilities conversion extensions: 1/0/true/false and integers.
namespace weldaVo.Utilities
{
	public static class Extensions
	{
		public static bool ToBoolean(this string value, out bool result)
		{
			result = value == "1" || "true".Equals(value, System.StringComparison.OrdinalIgnoreCase);
			return result || value == "0" || "false".Equals(value, System.StringComparison.OrdinalIgnoreCase);
		}

		public static bool ToInteger(this object value, out int result)
		{
			result = 0;
			return value != null && int.TryParse(value.ToString(), out result);
		}
	}
}
