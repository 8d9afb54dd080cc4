/*
 * EngineException carries a runtime error code and a logical stack of frames that AddReference
 * pushes, one per state container it is told about. The nested Expressions class caches reflection
 * handles so that compiled expression trees can build, throw and annotate these exceptions without
 * reflection at run time. The error code and the frame stack are serialized under string keys and
 * restored in the protected constructor. EngineExceptionStackFrame holds the ids of one frame, and
 * the extension class decides whether an error code is a casting failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Permissions;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Logic.Actions;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime
{
	[Serializable]
	internal class EngineException : Exception
	{
		public static class Expressions
		{
			/// <summary>
			/// Fills every cached handle once. The constructor signatures looked up here must match
			/// constructors declared below, because GetConstructor returns null when nothing
			/// matches.
			/// </summary>
			static Expressions()
			{
				// This instance exists only so that a delegate to AddReference can be built. The
				// Action type selects the (StateContainer, IEvalInfo, long) overload, and its
				// Method is cached.
				var ex = new EngineException(string.Empty);
				_newEngineExceptionWithStringConstructorInfo = typeof(EngineException).GetConstructor(new[] { typeof(string) });
				_newEngineExceptionWithRuntimeErrorMessageConstructorInfo = typeof(EngineException).GetConstructor(new[] { typeof(RuntimeErrorMessage) });
				_newEngineExceptionWithElementConstructorInfo = typeof(EngineException).GetConstructor(new[] { typeof(StateContainer), typeof(IEvalInfo), typeof(long), typeof(Exception) });
				_getErrorTagWithErrorMessageMethodInfo = new Func<string, RuntimeErrorMessage>(RuntimeErrorMessageFactory.ErrorTagWithErrorMessage).Method;
				_getAddReferenceMethodInfo = new Action<StateContainer, IEvalInfo, long>(ex.AddReference).Method;
				// These lambdas are never run. Their bodies are taken apart to get PropertyInfo
				// handles for Message and ErrorMessage. Each body goes through
				// UnwrapConversionExpression before the cast, so the cast expects a plain member
				// access.
				Expression<Func<EngineException, string>> messageLambda = exception => exception.Message;
				Expression<Func<RuntimeErrorMessage, string>> errorMessageLambda = error => error.ErrorMessage;
				_messagePropertyInfo = (PropertyInfo)((MemberExpression)messageLambda.Body.UnwrapConversionExpression()).Member;
				_errorMessagePropertyInfo = (PropertyInfo)((MemberExpression)errorMessageLambda.Body.UnwrapConversionExpression()).Member;
			}

			private static readonly ConstructorInfo _newEngineExceptionWithStringConstructorInfo;
			private static readonly ConstructorInfo _newEngineExceptionWithRuntimeErrorMessageConstructorInfo;
			private static readonly ConstructorInfo _newEngineExceptionWithElementConstructorInfo;
			private static readonly MethodInfo _getErrorTagWithErrorMessageMethodInfo;
			private static readonly MethodInfo _getAddReferenceMethodInfo;
			private static readonly PropertyInfo _messagePropertyInfo;
			private static readonly PropertyInfo _errorMessagePropertyInfo;

			/// <summary>
			/// Builds a throw of a new exception made by the (container, eval info, frame id,
			/// inner) constructor. returnType lets the throw node stand where a value of that type
			/// is expected.
			/// </summary>
			public static Expression ThrowNewEngineException(Expression container, Expression evalInfo, Expression frameId, Expression ex, Type returnType)
			{
                return Expression.Throw(Expression.New(_newEngineExceptionWithElementConstructorInfo, container, evalInfo, frameId, ex), returnType);
			}

            /// <summary>
            /// Emits a chain that reads Message from the given exception, passes it to
            /// ErrorTagWithErrorMessage, and then reads ErrorMessage from the RuntimeErrorMessage
            /// that comes back.
            /// </summary>
            public static Expression GetErrorMessage(Expression engineException)
            {
                return ExpressionFactory.Property(ExpressionFactory.Call(_getErrorTagWithErrorMessageMethodInfo, ExpressionFactory.Property(engineException, _messagePropertyInfo)), _errorMessagePropertyInfo);
            }

			/// <summary>
			/// Emits an instance call on engineEx to the IEvalInfo overload of AddReference, so the
			/// compiled code pushes a frame onto the exception it is given.
			/// </summary>
			public static Expression AddReference(Expression engineEx, Expression container, Expression evalInfo, Expression frameId)
			{
				return ExpressionFactory.Call(engineEx, _getAddReferenceMethodInfo, container, evalInfo, frameId);
			}

            public static Expression NewEngineException(string message)
            {
                return Expression.New(_newEngineExceptionWithStringConstructorInfo, Expression.Constant(message));
            }
            /// <summary>
            /// The message object is registered with the compile context as a constant instead of
            /// being inlined, so the compiled tree refers to that same instance.
            /// </summary>
            public static Expression NewEngineException(FunctionCompileContext compileContext, RuntimeErrorMessage message)
            {
                return Expression.New(_newEngineExceptionWithRuntimeErrorMessageConstructorInfo, compileContext.RegisterConstant(message));
            }
		}

		/// <summary>
		/// Stays at the enum's default value when the exception is built from a plain string.
		/// </summary>
		private RuntimeErrorCode _runtimeErrorCode;

		public static Expression ToExpression(string message)
		{
			return Expressions.NewEngineException(message);
		}
        public static Expression ToExpression(FunctionCompileContext compileContext, RuntimeErrorMessage runtimeErrorMessage)
        {
            return Expressions.NewEngineException(compileContext, runtimeErrorMessage);
        }

		#region Constructors

		public EngineException(string message)
			: base(message)
		{
		}

		public EngineException(RuntimeErrorMessage runtimeErrorMessage)
			: base(runtimeErrorMessage.ToString())
		{
			_runtimeErrorCode = runtimeErrorMessage.ErrorCode;
		}

		public EngineException(RuntimeErrorMessage runtimeErrorMessage, Exception inner)
			: base(runtimeErrorMessage.ToString(), inner)
		{
			_runtimeErrorCode = runtimeErrorMessage.ErrorCode;
		}

		public EngineException(string message, Exception inner)
			: base(message, inner)
		{
		}

		/// <summary>
		/// Uses the fixed unexpected-exception message and pushes the first frame right away. The
		/// inner exception keeps the real cause.
		/// </summary>
		public EngineException(StateContainer container, int nearestInfoId, long frameId, Exception inner)
			: base(RuntimeErrorMessageFactory.RuleEnginerUnexpectedException().ErrorMessage, inner)
		{
			AddReference(container, nearestInfoId, frameId);
		}

		public EngineException(StateContainer container, IEvalInfo nearestEvalInfo, long frameId, Exception inner)
			: base(RuntimeErrorMessageFactory.RuleEnginerUnexpectedException().ErrorMessage, inner)
		{
			// InfoId is an int, so this calls the int overload. The frame's ExecutingInfoId comes
			// from the container's info, while its InfoId is the eval info's id.
			AddReference(container, nearestEvalInfo.InfoId, frameId);
		}

		protected EngineException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			if (info == null)
			{
				throw new ArgumentNullException("info");
			}

			// Reads back the keys that GetObjectData writes. The code travels as its string name
			// and is parsed back into the enum.
			_runtimeErrorCode = EngineExceptionFactory.ParseRuntimeErrorCodeString(info.GetString("_runtimeErrorCodeAsString"));
            _logicalStack = (Stack<EngineExceptionStackFrame>)info.GetValue("__stack", typeof(Stack<EngineExceptionStackFrame>));
		}

		#endregion

		#region GetObjectData

		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
			{
				throw new ArgumentNullException("info");
			}
			// The base data goes in first. The two extra keys must stay in step with the
			// deserialization constructor.
			base.GetObjectData(info, context);

			info.AddValue("_runtimeErrorCodeAsString", _runtimeErrorCode.ToString());
			info.AddValue("__stack", _logicalStack);
		}

		#endregion GetObjectData

		/// <summary>
		/// A stack, so enumerating it yields the most recently pushed frame first. The
		/// deserialization constructor replaces this initial instance.
		/// </summary>
		private Stack<EngineExceptionStackFrame> _logicalStack = new Stack<EngineExceptionStackFrame>();

		/// <summary>
		/// Container infos skip the binding source and record a frame against the container. Value
		/// infos record the value path built from the container's element id and the binding's
		/// RightHandElementId. Infos of any other kind push nothing. IContainerInfo is tested
		/// first, so an info that is both counts as a container.
		/// </summary>
		public void AddReference(StateContainer container, IExecutableInfo executableInfo, int functionInfoId, long frameId)
		{
			if (executableInfo is IContainerInfo)
			{
				// For containers, we're not interested in the binding source
				AddReference(container, functionInfoId, frameId);
				return;
			}

			if (executableInfo is IValueInfo)
			{
				var bindingSource = (IValueInfo)executableInfo;
				var elementId = ElementIdentifier.FormatValuePath(container.GetElementId(), bindingSource.RightHandElementId);
				var containerId = container.ContainerId;
				var executingInfoId = executableInfo.InfoId;

				_logicalStack.Push(new EngineExceptionStackFrame(elementId, containerId, executingInfoId, functionInfoId, frameId));
			}
		}

		public void AddReference(StateContainer container, int functionInfoId, long frameId)
		{
			var elementId = container.GetElementId();
			var containerId = container.ContainerId;
			var executingInfoId = container.ContainerInfo.InfoId;

			_logicalStack.Push(new EngineExceptionStackFrame(elementId, containerId, executingInfoId, functionInfoId, frameId));
		}

		public void AddReference(StateContainer container, IEvalInfo evalInfo, long frameId)
		{
			var elementId = container.GetElementId();
			var containerId = container.ContainerId;
			var executingInfoId = container.ContainerInfo.InfoId;

			_logicalStack.Push(new EngineExceptionStackFrame(elementId, containerId, executingInfoId, evalInfo.InfoId, frameId));
		}

		/// <summary>
		/// Returns a new exception with the same message and code that wraps the mapping exception.
		/// The stack is shared by reference, not copied, so a later push on either exception shows
		/// up in both.
		/// </summary>
		public EngineException InjectValueMappingDetails(ValueMappingException ex)
		{
			return new EngineException(Message, ex)
			{
                _logicalStack = _logicalStack,
                _runtimeErrorCode = _runtimeErrorCode
			};
		}

		public IEnumerable<EngineExceptionStackFrame> LogicalStack
		{
			get
			{
				// Keeps only frames whose executing info is the info itself. For example, a frame
				// pushed with functionInfoId equal to the container's info id is kept, while one
				// from a different eval info is dropped. The filter is lazy and runs again on each
				// enumeration.
				return _logicalStack.Where(frame => frame.ExecutingInfoId == frame.InfoId);
			}
		}

		public IEnumerable<EngineExceptionStackFrame> LogicalStackWithEvals
		{
			get
			{
				// Every frame, eval frames included, most recent first.
				return _logicalStack;
			}
		}

        public RuntimeErrorCode RuntimeErrorCode
        {
            get
            {
                return _runtimeErrorCode;
            }
        }
	}

    /// <summary>
    /// Custom ISerializable. The five keys written in GetObjectData must match those read in the
    /// private constructor.
    /// </summary>
    [Serializable]
	internal sealed class EngineExceptionStackFrame : ISerializable
	{
		public EngineExceptionStackFrame(string elementId, Guid executingContainerId, int executingInfoId, int infoId, long frameId)
		{
			ElementId = elementId;
			ExecutingContainerId = executingContainerId;
			ExecutingInfoId = executingInfoId;
			InfoId = infoId;
			FrameId = frameId;
		}

		private EngineExceptionStackFrame(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
			{
				throw new ArgumentNullException("info");
			}

			ElementId = info.GetString("__elementId");
			ExecutingContainerId = (Guid)info.GetValue("__executingContainerId", typeof(Guid));
            ExecutingInfoId = (int)info.GetValue("__executingInfoId", typeof(int));
            InfoId = (int)info.GetValue("__infoId", typeof(int));
			FrameId = (long)info.GetValue("__frameId", typeof(long));
		}

		public string ElementId { get; private set; }
		public Guid ExecutingContainerId { get; private set; }
		public int ExecutingInfoId { get; private set; }
		public int InfoId { get; private set; }
		public long FrameId { get; private set; }

		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
			{
				throw new ArgumentNullException("info");
			}

			info.AddValue("__elementId", ElementId);
			info.AddValue("__executingContainerId", ExecutingContainerId);
			info.AddValue("__executingInfoId", ExecutingInfoId);
			info.AddValue("__infoId", InfoId);
			info.AddValue("__frameId", FrameId);
		}
	}

	internal static class EngineExceptionExtensions
	{
		/// <summary>
		/// Returns true only for the listed cast-related codes. Any other code, the default value
		/// included, gives false.
		/// </summary>
		public static bool IsCastingException(this EngineException exception)
		{
			var isCastingException = false;

			switch (exception.RuntimeErrorCode)
			{
				case RuntimeErrorCode.UnableToCastFromTo:
				case RuntimeErrorCode.UtilInvalidCastFromXToY:
				case RuntimeErrorCode.UtilsCannotValidateCastingFromTypeofObject:
				case RuntimeErrorCode.UtilsUnableToCastValueToDate:
				case RuntimeErrorCode.UtilsUnableToCastValueToDateTime:
				case RuntimeErrorCode.UtilsUnableToCastValueToNumber:
				case RuntimeErrorCode.UtilsUnableToCastDecimalValueToInteger:
				case RuntimeErrorCode.UtilsUnableToCastStringValueToBoolean:
				case RuntimeErrorCode.UtilsUnableToCastStringValueToInteger:
				case RuntimeErrorCode.UtilsUnableToCastNANFloatToNumber:
				case RuntimeErrorCode.UtilsUnableToCastStringValueToNumber:
				case RuntimeErrorCode.UtilsUnableToCastValueToInteger:
					isCastingException = true;
					break;
				default:
					isCastingException = false;
					break;
			}
			return isCastingException;
		}
	}
}
