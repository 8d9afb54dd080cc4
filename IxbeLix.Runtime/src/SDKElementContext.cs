/*
 * Element context for SDK-initiated work: rule sets run through the RuleSession given at
 * construction, stamped with a start time from Timer.UtcNow. Bulk state loading switches message
 * handling on the scope's engine off and back on, with StartBulkLoadState and StopBulkLoadState
 * meant to bracket the load. Both cast the engine to RuleEngine_Idle, so any other engine type
 * throws.
 */
namespace IxbeLix.Runtime
{
	using System;
    using System.Threading;
    using Engine;
	using Engine.Dependencies;

	internal class SDKElementContext : InternalElementContext
	{
		private readonly RuleSession _ruleSession;

		public SDKElementContext(RuleSession ruleSession, Lazy<DependencyScope> scope, long frameId, IValueStack stack)
			: base(scope, frameId, stack)
		{
			this._ruleSession = ruleSession;
		}

		public override bool FromSDK => true;
        public RuleSession RuleSession => _ruleSession;
        /// <summary>
        /// The public override runs without cancellation.
        /// </summary>
        public override RuleExecutionLog ExecuteRuleSet(RuleSet ruleset, object[] arguments)
			=> ExecuteRuleSet(ruleset, CancellationToken.None, arguments);

		internal RuleExecutionLog ExecuteRuleSet(RuleSet ruleset, CancellationToken cancelToken, object[] arguments)
		{
			var startDateTime = Timer.UtcNow;
			return this._ruleSession.ExecuteRuleSet(ruleset, startDateTime, cancelToken, arguments);
		}

		public override void StartBulkLoadState()
        {
            var engine = this.Scope.Engine;
            ((RuleEngine_Idle) engine).StartIgnoreMessages();
        }

		public override void StopBulkLoadState(Engine.State.Elements.IStateElement rootElement)
        {
            var engine = this.Scope.Engine;
            var autoInstrumentEngine = (RuleEngine_Idle)engine;
            autoInstrumentEngine.StopIgnoreMessages();
            // Feedback naming the loaded root, tagged with this context's frame id, is emitted
            // only when a root element is given.
            if (rootElement != null)
            {
                autoInstrumentEngine.Instrument_TextFeedback($"Bulk state load - {rootElement.GetElementId()}", this.FrameId);
            }
        }
    }
}
