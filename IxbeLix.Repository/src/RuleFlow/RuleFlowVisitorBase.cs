/*
 * Defines a generic visitor over rule flow elements of type T, with a caller-defined context of
 * type C kept on a linked stack of frames. Derived classes supply the walk and paired visit and
 * leave hooks for start, condition, execute, halt and end elements, plus an error hook for
 * unexpected enum values. The constructor stores the root context and hands the derived class a
 * stack manager whose two delegates create root and child frames. Each frame links to the frame
 * before it and carries its own TrailingPortCollection. Disposing runs OnDispose, then drops the
 * root context.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.RuleFlow
{
	// Generic base class to support a pattern of doing Visit and Leave calls for each element and maintaining
	// a caller-defined context object on a stack where the child context can have some state from the parent.
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class RuleFlowVisitorBase<T, C> : IDisposable, IExceptionSink
	{
		C _rootContext;

		protected RuleFlowVisitorBase(C rootContext)
		{
			_rootContext = rootContext;
			// OnInitializeDirectImplementation is called from this constructor, so an override
			// runs before the derived constructor body and cannot rely on fields that body sets.
			OnInitializeDirectImplementation(new VisitorContextFunctions(CreateRootStackFrame, CreateChildStackFrame));
		}

		protected C RootContext
		{
			get { return _rootContext; }
		}

		/// <summary>
		/// Receives the frame factory; this class creates frames only through the manager it passes
		/// here, never by calling its static creators directly.
		/// </summary>
		protected abstract void OnInitializeDirectImplementation(IVisitorStackManager stackManager);
		protected abstract C CreateElementContext(T flowElement, IVisitorStackFrame context);
		protected abstract C CreateConditionBranchContext(ConditionBranch childType, IRuleFlowCondition condition, IVisitorStackFrame context);
		public abstract void Visit();
		protected abstract void VisitElements(IEnumerable<T> flowElements, ref IVisitorStackFrame context);
		protected abstract void VisitElement(T flowElement, ref IVisitorStackFrame context);
		protected abstract int RecursionDepth { get; }

		protected abstract void OnVisitStart(T flowElement, ref IVisitorStackFrame context);
		protected abstract void OnLeaveStart(T flowElement, ref IVisitorStackFrame context);

		/// <summary>
		/// Returns the condition whose branches are then visited; the promoter returns a copy, the
		/// validator the element itself.
		/// </summary>
		protected abstract IRuleFlowCondition OnVisitCondition(T flowElement, ref IVisitorStackFrame context);
		protected abstract void OnVisitConditionTrue(T flowElement, ref IVisitorStackFrame context);
		protected abstract void OnVisitConditionFalse(T flowElement, ref IVisitorStackFrame context);
		protected abstract void OnLeaveCondition(T flowElement, ref IVisitorStackFrame context);

		protected abstract void OnVisitExecute(T flowElement, ref IVisitorStackFrame context);
		protected abstract void OnLeaveExecute(T flowElement, ref IVisitorStackFrame context);

		protected abstract void OnVisitHalt(T flowElement, ref IVisitorStackFrame context);
		protected abstract void OnLeaveHalt(T flowElement, ref IVisitorStackFrame context);

		protected abstract void OnVisitEnd(T flowElement, ref IVisitorStackFrame context);
		protected abstract void OnLeaveEnd(T flowElement, ref IVisitorStackFrame context);

		/// <summary>
		/// Receives the enum value that was not expected together with the element that carried it.
		/// </summary>
		protected abstract void OnVisitError(Enum unexpectedValue, T flowElement, ref IVisitorStackFrame context);

		[EditorBrowsable(EditorBrowsableState.Never)]
		void IExceptionSink.OnException(object source, Exception ex)
		{
			OnException(source, ex);
		}

		protected abstract void OnException(object source, Exception ex);

		#region Inner Types
		/// <summary>
		/// Private delegate types matching the static frame creators at the end of the class.
		/// </summary>
		delegate IVisitorStackFrame RootStackFrameCreator(T flowElement, C context);
		delegate IVisitorStackFrame ChildStackFrameCreator(IVisitorStackFrame currentFrame, T flowElement, C context);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public interface IVisitorStackFrame
		{
			/// <summary>
			/// Null for a root frame, so following Previous ends at the root.
			/// </summary>
			IVisitorStackFrame Previous { get; }
			T FlowElement { get; }
			C Value { get; }
			TrailingPortCollection TrailingPorts { get; }
		}

		class VisitorStackFrame : IVisitorStackFrame
		{
			readonly IVisitorStackFrame _previous;
			readonly T _flowElement;
			readonly C _value;
			readonly TrailingPortCollection _trailingPorts;

			public IVisitorStackFrame Previous
			{
				get { return _previous; }
			}

			public T FlowElement
			{
				get { return _flowElement; }
			}

			public C Value
			{
				get { return _value; }
			}

			public TrailingPortCollection TrailingPorts
			{
				get { return _trailingPorts; }
			}

			/// <summary>
			/// Root frame constructor: leaves _previous null.
			/// </summary>
			public VisitorStackFrame(T flowElement, C context, TrailingPortCollection trailingPorts)
			{
				_flowElement = flowElement;
				_value = context;
				_trailingPorts = trailingPorts;
			}

			public VisitorStackFrame(T flowElement, C context, TrailingPortCollection trailingPorts, IVisitorStackFrame previous)
			{
				_previous = previous;
				_flowElement = flowElement;
				_value = context;
				_trailingPorts = trailingPorts;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public interface IVisitorStackManager : IDisposable
		{
			IVisitorStackFrame CreateRootStackFrame(T flowElement, C context);
			IVisitorStackFrame CreateChildStackFrame(IVisitorStackFrame currentFrame, T flowElement, C context);
		}

		class VisitorContextFunctions : IVisitorStackManager
		{
			RootStackFrameCreator _rootStackFrameCreator;
			ChildStackFrameCreator _childStackFrameCreator;

			public VisitorContextFunctions(RootStackFrameCreator rootStackFrameCreator, ChildStackFrameCreator childStackFrameCreator)
			{
				_rootStackFrameCreator = rootStackFrameCreator;
				_childStackFrameCreator = childStackFrameCreator;
			}

			public IVisitorStackFrame CreateRootStackFrame(T flowElement, C context)
			{
				return _rootStackFrameCreator(flowElement, context);
			}

			public IVisitorStackFrame CreateChildStackFrame(IVisitorStackFrame currentFrame, T flowElement, C context)
			{
				return _childStackFrameCreator(currentFrame, flowElement, context);
			}

			/// <summary>
			/// Clearing the delegates makes any later frame creation through this manager throw a
			/// NullReferenceException.
			/// </summary>
			public void Dispose()
			{
				_rootStackFrameCreator = null;
				_childStackFrameCreator = null;
			}
		}
		#endregion

		[EditorBrowsable(EditorBrowsableState.Never)]
		void IDisposable.Dispose()
		{
			OnDispose();
			// The root context is reset only after OnDispose, so OnDispose can still read
			// RootContext.
			_rootContext = default(C);
		}
		protected abstract void OnDispose();

		static IVisitorStackFrame CreateRootStackFrame(T flowElement, C context)
		{
			// Every frame, root or child, gets a new empty TrailingPortCollection; ports are not
			// carried over from the parent frame.
			return new VisitorStackFrame(flowElement, context, new TrailingPortCollection());
		}

		static IVisitorStackFrame CreateChildStackFrame(IVisitorStackFrame currentFrame, T flowElement, C context)
		{
			return new VisitorStackFrame(flowElement, context, new TrailingPortCollection(), currentFrame);
		}
	}
}
