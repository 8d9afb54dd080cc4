using System;

namespace IxbeLix.Repository
{
	/// <summary>
	/// Specifies whether the IxbeLix Runtime should execute the Rule Application as a regular IxbeLix application or IxbeLix for Windows Workflow application.
	/// </summary>
	[Flags]
	public enum RuntimeEngineType
	{
		/// <summary>
		/// Run the Rule Application as an IxbeLix application.
		/// </summary>
		IxbeLix,
		/// <summary>
		/// Run the Rule Application as an IxbeLix for Windows Workflow application.
		/// </summary>
		IxbeLixWF,
	}
}
