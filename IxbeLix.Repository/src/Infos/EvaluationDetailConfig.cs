/*
 * Holds read-only settings that pair a LogicInfoArgument with an EvaluationDetailType and may add
 * a fixed display name, a callback that takes a TraceEvent and an ITraceFrame, or a function that
 * derives the display name from a frame. Every constructor ends in the four-argument one, so any
 * part left out stays null.
 */
using System;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Repository.Infos
{
	internal sealed class EvaluationDetailConfig
	{
		public readonly LogicInfoArgument ArgumentName;
		public readonly EvaluationDetailType Type;
		public readonly string DisplayName;
		public readonly Action<TraceEvent, ITraceFrame> ChildFrameAction;
		public readonly Func<ITraceFrame, string> GetDisplayName;

		public EvaluationDetailConfig(LogicInfoArgument argumentName, EvaluationDetailType type)
			: this(argumentName, type, null, null)
		{
		}

		public EvaluationDetailConfig(LogicInfoArgument argumentName, EvaluationDetailType type, string displayName)
			: this(argumentName, type, displayName, null)
		{
		}

		public EvaluationDetailConfig(LogicInfoArgument argumentName, EvaluationDetailType type, string displayName,
			Action<TraceEvent, ITraceFrame> childFrameAction)
		{
			ArgumentName = argumentName;
			Type = type;
			DisplayName = displayName;
			ChildFrameAction = childFrameAction;
		}

		/// <summary>
		/// Only this overload sets GetDisplayName, and it leaves DisplayName null, so at most one
		/// of the two name sources is ever set.
		/// </summary>
		public EvaluationDetailConfig(LogicInfoArgument argumentName, EvaluationDetailType type, Func<ITraceFrame, string> getDisplayName)
			: this(argumentName, type, null, null)
		{
			GetDisplayName = getDisplayName;
		}
	}
}
