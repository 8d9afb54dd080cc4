/*
 * Records which definition and aspect a fatal build failure came from, by the owner's GUID and
 * full name, plus a list of task descriptions. One constructor takes an error owner and a message;
 * the two task-frame constructors copy every TaskStack description into the list.
 * AppendStepToTaskPath later adds "name:aspect" entries, and Message appends the whole list joined
 * with " << ". MaxNumberOfBuildErrorsException is a plain exception that carries only a message.
 */
using IxbeLix.Annotations;
using IxbeLix.Repository.Infos.Builders;
using System;
using System.Collections.Generic;

#nullable enable

namespace IxbeLix.Repository.Infos
{
	[PublicAPI]
	internal class CriticalBuildException : Exception
	{
		private Guid _sourceDefGuid;
		private string _sourceDefFullName;
		private string _sourceAspect;
		private AuthoringErrorCode _sourceAuthoringErrorCode;
		private List<string>? _taskStack = new List<string>();
		
		public CriticalBuildException(IBuildErrorOwner errorOwner, BuildErrorMessage authoringErrorMessage, string sourceDefAspect, Exception innerException)
			: base(authoringErrorMessage.ToString(), innerException)
		{
			_sourceAuthoringErrorCode = authoringErrorMessage.AuthoringErrorCode;
			_sourceDefGuid = errorOwner.GetBuildErrorOwnerDefGuid();
			_sourceAspect = sourceDefAspect;
			_sourceDefFullName = errorOwner.GetBuildErrorOwnerFullName();
			
		}
        
		public Guid SourceDefGuid
		{
			get { return _sourceDefGuid; }
		}

        public string SourceDefFullName => _sourceDefFullName;

        public string SourceDefAspect
		{
			get { return _sourceAspect; }
		}

        public AuthoringErrorCode SourceAuthoringErrorCode => _sourceAuthoringErrorCode;

		/// <summary>
		/// No BuildErrorMessage is given here, so the error code keeps its default value and the
		/// message is the inner exception's message.
		/// </summary>
		public CriticalBuildException(BuildTaskFrame currentTaskFrame, Exception ex)
			: base(ex.Message, ex)
		{
			_sourceDefGuid = currentTaskFrame.BuildErrorOwner.GetBuildErrorOwnerDefGuid();
			_sourceAspect = currentTaskFrame.TaskName;
			_sourceDefFullName = currentTaskFrame.BuildErrorOwner.GetBuildErrorOwnerFullName();

			foreach (BuildTaskFrame stackFrame in currentTaskFrame.TaskStack)
				_taskStack.Add(stackFrame.Description);
		}

		public CriticalBuildException(BuildTaskFrame taskFrame, BuildErrorMessage authoringErrorMessage)
			: base(authoringErrorMessage.ToString())
		{
			_sourceDefGuid = taskFrame.BuildErrorOwner.GetBuildErrorOwnerDefGuid();
			_sourceAuthoringErrorCode = authoringErrorMessage.AuthoringErrorCode;
			_sourceAspect = taskFrame.TaskName;
			_sourceDefFullName = taskFrame.BuildErrorOwner.GetBuildErrorOwnerFullName();

			foreach(BuildTaskFrame stackFrame in taskFrame.TaskStack)
				_taskStack.Add(stackFrame.Description);
		}

		internal void AppendStepToTaskPath(RuleRepositoryDefBase sourceDef, string sourceDefAspect)
		{
			if (_taskStack == null)
				_taskStack = new List<string>();

			_taskStack.Add(sourceDef.Name + ":" + sourceDefAspect);
		}

		public override string Message
		{
			get
			{
				string message = base.Message;
				if (_taskStack != null && _taskStack.Count > 0)
				{
					// The entries are joined directly onto the base text with no separator before
					// the first one: "Failed" with entries "A:x" and "B:y" becomes "FailedA:x <<
					// B:y".
					message += string.Join(" << ", _taskStack.ToArray());
				}

				return message;
			}
		}
	}

	internal class MaxNumberOfBuildErrorsException : Exception
	{
		public MaxNumberOfBuildErrorsException(string message) : base(message)
		{}
	}
}
