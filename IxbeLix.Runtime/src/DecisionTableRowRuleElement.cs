/*
 * Presents one row of a decision table as a read-only rule element. Each member looks up the
 * owning decision table element again from the session state, using the container id and info, so
 * nothing about the table is cached here.
 */
using System;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime
{
	internal sealed class DecisionTableRowRuleElement : Rule
	{
		/// <summary>
		/// Zero-based. Name and ElementId add one, so index 0 becomes "Row1".
		/// </summary>
		private readonly int _zeroBasedRowIndex;

		private object GetPrimitiveValue()
		{
			if (!IsConnectedToSession)
			{
				throw IntegrationExceptionFactory.SDKElementNoLongerValidInSession(Name, "primitive field");
			}
			if (IsFromSDK && !IsIdle)
			{
				throw IntegrationExceptionFactory.SDKCannotAccessEngineStateDuringRuleExecution();
			}
			// The table is looked up on each read, and only after both session checks have passed.
			return ((DecisionTableElement)Context.SessionState.GetContainer(_containerId).GetElementByIInfo(Info)).GetRowResult(_zeroBasedRowIndex);
		}

		public DecisionTableRowRuleElement(Guid containerId,IInfo valueInfo, IElementContext tracker, int zeroBasedRowIndex) : base(containerId, valueInfo, tracker)
		{
			_zeroBasedRowIndex = zeroBasedRowIndex;
		}

		public override ElementValue Value
		{
			// Passing the method group puts off the checks and the row lookup until the value is
			// actually read.
			get { return ElementValue.ForPrimitiveValue(GetPrimitiveValue); }
			set { throw IntegrationExceptionFactory.SDKCannotSetTheValueOfARuleElement(); }
		}

		public override string Name
		{
			get { return "Row" + (_zeroBasedRowIndex + 1); }
		}

		public override string ElementId
		{
			get
			{
				return
					((DecisionTableElement) Context.SessionState.GetContainer(_containerId).GetElementByIInfo(Info)).GetElementId()
					+ string.Format("/Row{0}", (_zeroBasedRowIndex + 1));
			}
		}

		public override Element Parent
		{
			get { return Context.SessionState.GetContainer(_containerId).GetElementByIInfo(Info).ToSdkElement(Context); }
		}
	}
}
