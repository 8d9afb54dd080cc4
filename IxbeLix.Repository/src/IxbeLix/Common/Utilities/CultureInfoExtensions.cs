using System.Globalization;

namespace IxbeLix.Common.Utilities
{
	/// <summary>
	/// CultureInfo helpers.
	/// </summary>
	public static class CultureInfoExtensions
	{
		/// <summary>
		/// True if the culture is the invariant culture.
		/// </summary>
		public static bool IsInvariantCulture(this CultureInfo culture)
		{
			return culture != null && culture.Equals(CultureInfo.InvariantCulture);
		}
	}
}
