/*
 * Writes a scenario schema, and writes or reads session state keyed by a root test element id.
 */
using System.IO;

namespace IxbeLix.Runtime.Engine.State.Serialization.RuleSessionState
{
	internal interface ITestScenarioSchema
	{
		void WriteSchema(Stream stream);
		void WriteSessionState(Stream stream, string rootTestElementId);
		bool TryReadSessionState(Stream stream, out string rootTestElementId);
	}
}
