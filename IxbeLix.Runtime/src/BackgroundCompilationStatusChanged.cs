#region Using Directives

using IxbeLix.Common.Utilities;

#endregion

namespace IxbeLix.Runtime
{
	/// <summary>
	/// Raised when the background compilation status of a rule application reference changes.
	/// </summary>
	internal delegate void BackgroundCompilationStatusChanged(RuleApplicationReference source, EventArgs<BackgroundCompilationStatus> e);
}
