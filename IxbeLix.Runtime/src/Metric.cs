using System;
using IxbeLix.Runtime.Engine.State;

namespace IxbeLix.Runtime
{
	/// <summary>
	/// Represents the metrics associated with a particular rule execution cycle.
	/// </summary>
	public sealed class Metric
	{
		/// <summary>
		/// The name of the service whose execution is represented by this instance.
		/// </summary>
		public string ServiceName { get; }

		/// <summary>
		/// The session identifier of the service.
		/// </summary>
		public Guid SessionId { get; }

		/// <summary>
		/// The name of the rule application being executed.
		/// </summary>
		public string RuleApplicationName { get; }

		/// <summary>
		/// The name of the top-level entity associated with the execution request.
		/// </summary>
		public string EntityName { get; }

		/// <summary>
		/// The id of the top-level entity associated with the execution request.
		/// </summary>
		public string EntityId { get; }

		/// <summary>
		/// The <see cref="IxbeLix.Runtime.Engine.State.MetricSchema"/> associated with this instance.
		/// </summary>
		public MetricSchema Schema { get; }

		/// <summary>
		/// The value of a particular property in the schema.
		/// </summary>
		/// <param name="property">The property to retrieve the value for. This must be one of the properties present in the <see cref="Schema"/> property.</param>
		public object this[MetricProperty property]
		{
			// The property's index must lie within the values array given at construction, or an
			// IndexOutOfRangeException is thrown.
			get { return _values[property.PropertyIndex]; }
		}

		private readonly object[] _values;

		internal Metric(string serviceName, Guid sessionId, string ruleAppName, string entityName, string entityId, MetricSchema schema, object[] values)
		{
			// The values array is kept without copying, so later changes made by the caller show
			// through the indexer.
			_values = values;
			ServiceName = serviceName;
			SessionId = sessionId;
			RuleApplicationName = ruleAppName;
			EntityName = entityName;
			EntityId = entityId;
			Schema = schema;
		}
	}
}
