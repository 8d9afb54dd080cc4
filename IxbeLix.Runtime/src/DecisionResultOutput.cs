using System;
using Newtonsoft.Json.Linq;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime
{
	/// <summary>
	/// The outputs of an executed decision, read from the decision's state when requested.
	/// </summary>
	public sealed class DecisionResultOutput
	{
		private readonly IElementContext _context;
		private readonly Guid _containerId;

		internal DecisionResultOutput(RuleSession session, IElementContext context, Guid containerId)
		{
			_context = context;
			_containerId = containerId;
		}

		/// <summary>
		/// At the decision's own level only fields flagged as decision outputs are written; below
		/// it every field of an output entity is written.
		/// </summary>
		internal JObject ToJObject()
		{
			var container = _context.SessionState.GetContainer(_containerId);
			var json = container.GetJson(_context.Scope, _context.FrameId, _context.ValueStack,
				(field, stackDepth) => stackDepth > 0 || field.IsDecisionOutput);
			return JObject.Parse(json);
		}
	}
}
