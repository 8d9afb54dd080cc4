namespace IxbeLix.Common.Logging
{
	/// <summary>
	/// How much is logged. A log entry is written when its level is at or below the level a
	/// logger is configured with, so a higher level writes more. High and Verbose are other
	/// names for Info and Debug.
	/// </summary>
	public enum LogLevel
	{
		None = 0,
		Fatal = 1,
		Error = 2,
		Warn = 3,
		Info = 4,
		High = Info,
		Debug = 5,
		Verbose = Debug
	}
}
