using System;
using System.ComponentModel;

namespace IxbeLix.Repository.RuleFlow
{
	/// <summary>
	/// Receives the exceptions met while walking a rule flow.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IExceptionSink
	{
		void OnException(object source, Exception ex);
	}
}
