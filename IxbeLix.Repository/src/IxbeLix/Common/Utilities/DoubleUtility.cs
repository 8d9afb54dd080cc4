using System;

namespace IxbeLix.Common.Utilities
{
	/// <summary>
	/// Comparisons of doubles that treat values closer than a small tolerance as equal, so that
	/// rounding noise (e.g. 5.0000000001 against 5) does not decide a comparison.
	/// </summary>
	public static class DoubleUtility
	{
		/// <summary>
		/// Relative tolerance; for values below 1 in size it acts as an absolute tolerance.
		/// </summary>
		private const double Tolerance = 1e-9;

		public static bool IsNaN(double value)
		{
			return double.IsNaN(value);
		}

		/// <summary>
		/// True if the values are equal within the tolerance.
		/// </summary>
		public static bool AreClose(double value1, double value2)
		{
			if (value1 == value2)
				return true;
			double scale = Math.Max(1.0, Math.Max(Math.Abs(value1), Math.Abs(value2)));
			return Math.Abs(value1 - value2) <= Tolerance * scale;
		}

		/// <summary>
		/// True if value1 is less than value2 and not close to it.
		/// </summary>
		public static bool LessThan(double value1, double value2)
		{
			return value1 < value2 && !AreClose(value1, value2);
		}

		/// <summary>
		/// True if value1 is greater than value2 and not close to it.
		/// </summary>
		public static bool GreaterThan(double value1, double value2)
		{
			return value1 > value2 && !AreClose(value1, value2);
		}
	}
}
