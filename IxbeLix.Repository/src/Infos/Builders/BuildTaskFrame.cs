/*
 * Frames form a chain through their outer frame: a root comes from CreateRootFrame, children from
 * BeginFrame, and each is meant to be disposed in a using block. When WriteToConsole is set, a
 * frame writes an indented description to the engine's BuildLog on construction and its elapsed
 * time on Dispose. The time goes on its own line if children or feedback were written, or else
 * onto the last log line. Actions run through InvokeWithErrorCheck send failures to
 * ProcessException, which records build errors with the task chain and escalates all other errors.
 * Indent strings sit in a static cache shared by every frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository.Platforms;
using IxbeLix.Repository.RuleElements;

namespace IxbeLix.Repository.Infos.Builders
{
	internal class BuildTaskFrame : IDisposable
	{
		/// <summary>
		/// Gates every log write of every frame; the output goes to the engine's BuildLog, not to
		/// the console.
		/// </summary>
		public static bool WriteToConsole = false;
		/// <summary>
		/// Entry n is the indent for depth n: entry 0 is one space and each later entry adds "│ "
		/// to the one before.
		/// </summary>
		private static List<string> _indentCache = new List<string>();

		public static BuildTaskFrame CreateRootFrame(BuildEngine buildEngine, IBuildErrorOwner errorOwner, string taskName)
		{
			return new BuildTaskFrame(buildEngine, null, errorOwner, taskName);
		}
		private readonly string _taskName;
		private readonly IBuildErrorOwner _errorOwner;
		private readonly BuildEngine _buildEngine;
		private readonly BuildTaskFrame _outerFrame;
		private readonly long _startTicks;
		/// <summary>
		/// Set by a child frame or by feedback; it decides whether WriteEndFrame puts the duration
		/// on its own line.
		/// </summary>
		private bool _hasChildren;

		public BuildTaskFrame OuterFrame => _outerFrame;

		public IBuildErrorOwner BuildErrorOwner => _errorOwner;

		protected BuildTaskFrame(BuildEngine buildEngine, BuildTaskFrame outerFrame, IBuildErrorOwner errorOwner, string taskName)
		{
			_buildEngine = buildEngine;
			_startTicks = buildEngine.CurrentTicks;
			_errorOwner = errorOwner;

			_outerFrame = outerFrame;
			_taskName = taskName;
			// Runs last because Description and Depth read the outer frame, task name and error
			// owner set above.
			WriteBeginFrame();
		}

		/// <summary>
		/// The child frame reports errors, and builds its Description, against the given owner
		/// instead of this frame's owner.
		/// </summary>
		public BuildTaskFrame BeginFrame(string taskName, IBuildErrorOwner errorOwner)
		{
			if (!_hasChildren)
				_hasChildren = true;
			return new BuildTaskFrame(_buildEngine, this, errorOwner, taskName);
		}

		/// <summary>
		/// Plain frames never report recursion; only template frames compare against their own
		/// transform.
		/// </summary>
		public virtual bool IsRecursiveTemplateTransform(ExpressionTemplateInfo matchingTemplateInfo, Expressions.FunctionNode node)
		{
			return false;
		}

		internal BuildTaskFrame BeginTemplateTransformFrame(ExpressionTemplateInfo matchingTemplateInfo, Expressions.FunctionNode node)
		{
			// The template frame keeps this frame's error owner.
			return new BuildTemplateTaskFrame(_buildEngine, this, _errorOwner, matchingTemplateInfo, node);
		}

		public string TaskName { get { return _taskName; } }

		internal void RecordAuthoringError(BuildErrorMessage authoringErrorMessage)
		{
			_buildEngine.RecordAuthoringError(BuildErrorOwner, _taskName, authoringErrorMessage);
		}

		internal void RecordAuthoringError(BuildException buildException)
		{
			_buildEngine.RecordAuthoringError(BuildErrorOwner, _taskName, buildException);
		}

		/// <summary>
		/// A BuildException is recorded and not rethrown, so work goes on after the call; its
		/// SystemExceptionData lists the frame descriptions from the root outward, joined by "
		/// -&gt; ". A CriticalBuildException passes through, and any other exception is wrapped in
		/// one that carries this frame.
		/// </summary>
		public void ProcessException(Exception ex)
		{
			if (ex is BuildException)
			{
				BuildException be = (BuildException)ex;
				BuildErrorInfo bei = _buildEngine.RecordAuthoringError(BuildErrorOwner, TaskName, be);
				List<string> tasks = TaskStack.Select(item => item.Description).ToList();
				tasks.Reverse();
				bei.SystemExceptionData = string.Join(" -> ", tasks);
			}
			else if (ex is CriticalBuildException)
			{
				throw ex;
			}
			else
			{
				throw new CriticalBuildException(this, ex);
			}
		}

		/// <summary>
		/// These overloads only differ in argument count; a recorded BuildException leaves no trace
		/// in the return, so callers cannot tell it failed.
		/// </summary>
		public void InvokeWithErrorCheck(Action action)
		{
			try
			{
				action.Invoke();
			}
			catch (Exception ex)
			{
				ProcessException(ex);
			}
		}

		public void InvokeWithErrorCheck<T1>(Action<T1> action, T1 arg1)
		{
			try
			{
				action.Invoke(arg1);
			}
			catch (Exception ex)
			{
				ProcessException(ex);
			}
		}

		public void InvokeWithErrorCheck<T1, T2>(Action<T1, T2> action, T1 arg1, T2 arg2)
		{
			try
			{
				action.Invoke(arg1, arg2);
			}
			catch (Exception ex)
			{
				ProcessException(ex);
			}
		}

		public void InvokeWithErrorCheck<T1, T2, T3>(Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3)
		{
			try
			{
				action.Invoke(arg1, arg2, arg3);
			}
			catch (Exception ex)
			{
				ProcessException(ex);
			}
		}

		public void InvokeWithErrorCheck<T1, T2, T3, T4>(Action<T1, T2, T3, T4> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
		{
			try
			{
				action.Invoke(arg1, arg2, arg3, arg4);
			}
			catch (Exception ex)
			{
				ProcessException(ex);
			}
		}

		public void InvokeWithErrorCheck<T1, T2, T3, T4, T5>(Action<T1, T2, T3, T4, T5> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5)
		{
			try
			{
				action.Invoke(arg1, arg2, arg3, arg4, arg5);
			}
			catch (Exception ex)
			{
				ProcessException(ex);
			}
		}

		public void InvokeWithErrorCheck<T1, T2, T3, T4, T5, T6>(Action<T1, T2, T3, T4, T5, T6> action, T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6)
		{
			try
			{
				action.Invoke(arg1, arg2, arg3, arg4, arg5, arg6);
			}
			catch (Exception ex)
			{
				ProcessException(ex);
			}
		}

		public BuildTaskFrame BeginFrame(string taskName)
		{
			if (!_hasChildren)
				_hasChildren = true;
			return new BuildTaskFrame(_buildEngine, this, _errorOwner, taskName);
		}

		/// <summary>
		/// Counts outer frames by recursion: the root is 0, its child 1.
		/// </summary>
		public int Depth
		{
			get
			{
				if (_outerFrame == null)
					return 0;
				return _outerFrame.Depth + 1;
			}
		}

		/// <summary>
		/// If the outer frame has the same owner, the task name alone is used. If this owner's full
		/// name extends the outer one's, only the extra part is added: with outer "A.B" and inner
		/// "A.B.C", the result is the task name plus " .C". A root frame, or an owner name that
		/// does not extend the outer one, gets the full owner name.
		/// </summary>
		public string Description
		{
			get
			{
				if (_outerFrame != null)
				{
					IBuildErrorOwner owner = _outerFrame.BuildErrorOwner;
					if (owner == BuildErrorOwner)
						return _taskName;

					var key = owner.GetBuildErrorOwnerFullName();
					var val = BuildErrorOwner.GetBuildErrorOwnerFullName();
					if (val.StartsWith(key) && val.Length > key.Length)
					{
						var remainder = val.Substring(key.Length);
						return _taskName + " " + remainder;
					}
				}
				return _taskName + " " + _errorOwner.GetBuildErrorOwnerFullName();
			}
		}

		private void WriteBeginFrame()
		{
			if (WriteToConsole)
			{
				string indent = GetTreeLineIndent();
				_buildEngine.BuildLog.WriteLine(indent + Description);
			}
		}

		/// <summary>
		/// Grows the shared cache under a lock until the depth has an entry: depth 2 gives " ", " │
		/// ", " │ │ " and returns " │ │ ".
		/// </summary>
		private string GetTreeLineIndent()
		{
			int depth = Depth;
			if (depth >= _indentCache.Count)
			{
				lock (_indentCache)
				{
					if (depth >= _indentCache.Count)
					{
						while (depth >= _indentCache.Count)
						{
							if (_indentCache.Count == 0)
								_indentCache.Add(" ");
							else
								_indentCache.Add(_indentCache[_indentCache.Count - 1] + ("│ "));
						}
					}
				}
			}
			return _indentCache[depth];
		}

		private void WriteEndFrame()
		{
			if (WriteToConsole)
			{
				// The tick difference divided by 10000 as a decimal; 25000 ticks print as "2.5ms".
				decimal msExecuted = ((decimal)(_buildEngine.CurrentTicks - _startTicks)) / 10000;
				string durationMessage = msExecuted + "ms";
				if (_hasChildren)
				{
					string indent = GetTreeLineIndent();
					_buildEngine.BuildLog.WriteLine(indent + (durationMessage));
				}
				else
				{
					// With no children, the begin line is meant to be the last log line, so it
					// becomes for instance "Load X 2.5ms".
					string nonIndent = " ";
					_buildEngine.BuildLog.AppendToPreviousLine(nonIndent + (durationMessage));
				}
			}
		}

		internal void WriteFeedback(string feedback)
		{
			if (WriteToConsole)
			{
				// Marking the frame as having children keeps the later duration off the feedback
				// line.
				if (!_hasChildren)
					_hasChildren = true;

				string indent = GetTreeLineIndent();
				_buildEngine.BuildLog.WriteLine(indent + " » " + feedback);
			}
		}

		public void Dispose()
		{
			WriteEndFrame();
		}

		/// <summary>
		/// Yields lazily from this frame outward to the root, so the innermost frame comes first.
		/// </summary>
		public IEnumerable<BuildTaskFrame> TaskStack
		{
			get
			{
				BuildTaskFrame item = this;
				while (item != null)
				{
					yield return item;
					item = item.OuterFrame;
				}
			}
		}
	}

}
