using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.Designer
{
	/// <summary>
	/// Zoom limits for the designer: 1.0 is unscaled, clamped to 0.05..5.0, stepped by 0.1.
	/// </summary>
	public static class ZoomFactor
	{
		public const double None = 1.0d;
		public const double MaxValue = 5.0d;
		public const double MinValue = 0.05d;
		public const double Increment = 0.1d;

		public static double Clamp(double zoomFactor)
		{
			// Compares through DoubleUtility, so a value only slightly off from a limit counts as
			// equal to it; for example, 5.0000000001 is returned unchanged.
			if (DoubleUtility.LessThan(zoomFactor, MinValue))
			{
				return MinValue;
			}
			else if (DoubleUtility.GreaterThan(zoomFactor, MaxValue))
			{
				return MaxValue;
			}
			else
			{
				return zoomFactor;
			}
		}
	}
}
