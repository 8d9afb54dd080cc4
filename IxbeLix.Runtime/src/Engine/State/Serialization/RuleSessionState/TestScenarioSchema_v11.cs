/*
 * Writes and reads version 11 of a binary test-scenario format, using protocol-buffer style field
 * encoders. The public constructor snapshots the session state: it numbers each distinct
 * non-context container info as a schema from 1 and groups live containers by schema endpoint. It
 * then assigns the next tags to activations, load sequence, root element id and endpoint state.
 * TryReadSchema reads the header back into container schemas and builds the private constructor,
 * which derives the same tag layout from the schema count and features. TryReadSessionState then
 * decodes the tagged records, rebuilds containers, collections and rule set activations, and
 * restores the current load sequence.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Utilities.ProtocolBuffers;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.Logic.Actions;
using static IxbeLix.Runtime.Engine.State.ActivationState;
using IxbeLix.Runtime.Engine.State.Elements;

using static IxbeLix.Runtime.Engine.State.Serialization.RuleSessionState.TestScenarioSchema_v10;

namespace IxbeLix.Runtime.Engine.State.Serialization.RuleSessionState
{
	internal sealed class TestScenarioSchema_v11 : ITestScenarioSchema
	{
		private readonly DependencyScope _scope;
		private readonly long _frameId;
		private readonly SessionState _state;
		private readonly IRuleApplicationInfo _ruleAppInfo;
		private readonly IValueStack _stack = new ValueStack();
		/// <summary>
		/// Indexed by tag minus one, because a container schema's tag is its array position plus 1.
		/// </summary>
		private readonly ContainerSchema_v11[] _containerSchemas;
		private readonly EndPointState[] _endPointStates;
		private readonly TestScenarioFeatures _features;
		/// <summary>
		/// These tags follow the container schema tags. _ruleSetActivationsTag stays 0 when
		/// activations are not written, and both the write and read paths test it against 0.
		/// </summary>
		private readonly uint _ruleSetActivationsTag;
		private readonly uint _currentLoadSequenceTag;
		private readonly uint _rootTestElementIdTag;
		private readonly uint _endPointStateTag;

		public TestScenarioSchema_v11(DependencyScope scope, long frameId, TestScenarioFeatures features)
		{
			_state = scope.Engine.SessionState;
			_ruleAppInfo = scope.Engine.RuleApplicationInfo;
			_frameId = frameId;
			_scope = scope;

			// Context container infos are excluded, and duplicate infos collapse so each gets one
			// schema.
			var containerInfoArray = _state.GetContainers()
				.Select(container => container.ContainerInfo)
				.Distinct()
				.Where(info => !(info is IContextContainerInfo))
				.ToArray();

			var endPointInfos = containerInfoArray
				.Select(info => info.SchemaEndPointXmlInfo)
				.Distinct()
				.ToArray();

			var containerInfos = containerInfoArray
				.Select((info, index) => new { info, index })
				.ToArray();

			_containerSchemas = containerInfos
				.Select(pair => new ContainerSchema_v11((uint)(pair.index + 1), pair.info))
				.ToArray();

			_endPointStates = new EndPointState[endPointInfos.Length];
			for (var i = 0; i < endPointInfos.Length; i++)
			{
				// The Where lambda below captures this per-iteration copy.
				var index = i;

				var containerSchemas = _containerSchemas
					.Where(schema => schema.ContainerInfo.SchemaEndPointXmlInfo == endPointInfos[index]);

				// Pairs each live container with its schema, so one schema can appear with several
				// containers.
				var matchedContainers = new List<(ContainerSchema_v11, StateContainer)>();
				foreach (var schema in containerSchemas)
				{
					var stateContainers = _state.GetContainers()
						.Where(container => container.ContainerInfo == schema.ContainerInfo);
					foreach (var stateContainer in stateContainers)
						matchedContainers.Add((schema, stateContainer));
				}

				_endPointStates[index] = new EndPointState(endPointInfos[index], matchedContainers.ToArray());
			}

			// Example with three container schemas: with activations present, activations get tag
			// 4, load sequence 5, root id 6 and endpoint state 7. Without activations, those three
			// remaining tags are 4, 5 and 6.
			var nextTag = (uint)_containerSchemas.Length;

			if ((features & TestScenarioFeatures.RuleSetActivations) == TestScenarioFeatures.RuleSetActivations)
			{
				if (_state.ActivationState.Activations.Any())
					_ruleSetActivationsTag = ++nextTag;
				else
					features &= ~TestScenarioFeatures.RuleSetActivations;
			}

			_features = features;
			_currentLoadSequenceTag = ++nextTag;
			_rootTestElementIdTag = ++nextTag;
			_endPointStateTag = ++nextTag;
		}
		
		private TestScenarioSchema_v11(DependencyScope scope, long frameId, TestScenarioFeatures features, ContainerSchema_v11[] containerSchemas)
		{
			_ruleAppInfo = scope.Engine.RuleApplicationInfo;
			_state = scope.Engine.SessionState;
			_scope = scope;
			_frameId = frameId;
			_features = features;
			var nextTag = (uint)containerSchemas.Length;

			// Mirrors the public constructor's numbering, using the schema count read back and the
			// features header, so the reader computes the same tags the writer used.
			_ruleSetActivationsTag = (features & TestScenarioFeatures.RuleSetActivations) != TestScenarioFeatures.RuleSetActivations ? 0 : ++nextTag;
			_currentLoadSequenceTag = ++nextTag;
			_rootTestElementIdTag = ++nextTag;
			_endPointStateTag = ++nextTag;
			
			_containerSchemas = containerSchemas;
			// Schemas read from the stream are matched by container name to the current rule
			// application. Names with no match are left as read.
			AlignSchemaWithInfos(_ruleAppInfo);
		}

		public void WriteSchema(Stream stream)
		{
			// The header is field 1 with an identifying string, field 2 with version 11, field 3
			// with features, field 4 with the rule app schema, and an empty field 5 as terminator.
			LengthDelimitedEncoder.WriteField(stream, 1, "IxbeLixTestScenario");
			VarintEncoder.WriteField(stream, 2, 11);
			// Features must come before field 4, since TryReadSchema rejects a rule app schema
			// while features is still zero.
			VarintEncoder.WriteField(stream, 3, (uint)_features);
			var ruleAppSchema = new MemoryStream();
			WriteRuleAppSchema(ruleAppSchema);
			LengthDelimitedEncoder.WriteField(stream, 4, ruleAppSchema.ToArray());
			// The empty field 5 ends the header, and TryReadSchema stops reading there.
			LengthDelimitedEncoder.WriteField(stream, 5);
		}

		private void WriteRuleAppSchema(Stream stream)
		{
			// The name and the trailing field 3 are written for the format only. ReadRuleAppSchema
			// reads and discards both.
			LengthDelimitedEncoder.WriteField(stream, 1, _ruleAppInfo.Name);

			foreach (var containerSchema in _containerSchemas)
			{
				var containerSchemaStream = new MemoryStream();
				containerSchema.WriteSchema(containerSchemaStream);
				LengthDelimitedEncoder.WriteField(stream, 2, containerSchemaStream.ToArray());
			}

			VarintEncoder.WriteField(stream, 3, false);
		}

		public void WriteSessionState(Stream stream, string rootTestElementId)
		{
			// Endpoint records come first and container records second. The reader dispatches on
			// tags, and every record is collected before anything is rebuilt.
			foreach (var endPointState in _endPointStates)
			{
				var endPointStateSchema = new MemoryStream();
				endPointState.WriteEndPoint(endPointStateSchema, _scope, _frameId, _stack);
				LengthDelimitedEncoder.WriteField(stream, _endPointStateTag, endPointStateSchema.ToArray());
			}

			foreach (var endPointState in _endPointStates)
				endPointState.WriteStateContainers(stream, _features.HasFlag(TestScenarioFeatures.TemporaryState), _scope, _frameId, _stack);

			if (_ruleSetActivationsTag > 0)
			{
				foreach (var activation in _state.ActivationState.Activations)
				{
					var memoryStream = new MemoryStream();
					WriteRuleSetActivation(memoryStream, activation);
					LengthDelimitedEncoder.WriteField(stream, _ruleSetActivationsTag, memoryStream.ToArray());
				}
			}

			// The load sequence is always written, because TryReadSessionState returns false
			// without it.
			VarintEncoder.WriteField(stream, _currentLoadSequenceTag, (uint)_state.CurrentLoadSequence);

			if(rootTestElementId != null)
				LengthDelimitedEncoder.WriteField(stream, _rootTestElementIdTag, rootTestElementId);
		}

		private void WriteRuleSetActivation(Stream stream, KeyValuePair<int, RuleSetActivationState> pair)
		{
			var ruleSetInfo = _ruleAppInfo.GetInfoById(pair.Key) as IRuleSetInfo;
			// Ids that do not resolve to a rule set info drop the whole activation record.
			if (ruleSetInfo == null) return;
			
			LengthDelimitedEncoder.WriteField(stream, 1, SessionStateSerializer.ConvertContainerNameForSerialization(ruleSetInfo.ParentContainer.Name));
			LengthDelimitedEncoder.WriteField(stream, 2, ruleSetInfo.Name);
			VarintEncoder.WriteField(stream, 3, pair.Value.IsPatternActive);

			var loadSequences = new MemoryStream();
			var activation = new MemoryStream();
			// Fields 4 and 5 are parallel packed lists: a container's load sequence and its
			// rule-set-active flag sit at the same index. Instances with no container are skipped
			// in both lists, keeping their lengths equal, which the reader requires.
			foreach (var instance in pair.Value.Instances)
			{
				var container = _state.GetContainer(instance);
				if (container == null) continue;
				
				VarintEncoder.WriteValue(loadSequences, (uint)container.LoadSequence);
				VarintEncoder.WriteValue(activation, pair.Value.IsRuleSetActive(instance));
			}
			LengthDelimitedEncoder.WriteField(stream, 4, loadSequences.ToArray());
			LengthDelimitedEncoder.WriteField(stream, 5, activation.ToArray());
		}

		private void AlignSchemaWithInfos(IRuleApplicationInfo ruleAppInfo)
		{
			foreach (var containerSchema in _containerSchemas)
			{
				var info = ruleAppInfo.GetContainerByName(containerSchema.ContainerName);
				if (info != null)
					containerSchema.AlignSchemaWithInfos(info);
			}
		}

		public static bool TryReadSchema(Stream stream, DependencyScope scope, long frameId, out ITestScenarioSchema schema)
		{
			var wireType = default(WireType);
			uint tag = 0;
			var features = TestScenarioFeatures.None;
			var containerSchemas = new List<ContainerSchema_v11>();

			var done = false;
			// Unlike the nested readers, an unknown tag at this level throws instead of being
			// skipped.
			while (stream.CanRead && !done)
			{
				if (!stream.ReadFieldKey(out wireType, out tag)) break;
				switch (tag)
				{
					case 3:
						features = (TestScenarioFeatures)VarintEncoder.ReadUInt32(stream);
						break;

					case 4:
						// A zero features value here rejects the stream, whether features was
						// missing or written as None.
						if (features == 0) throw new RuleException("Invalid TestScenario: Expecting TestScenario features before RuleApplicationSchema.");
						// Converts the field length into an absolute end position for the nested
						// reader.
						var ruleAppLength = LengthDelimitedEncoder.ReadFieldLength(stream) + stream.Position;
						ReadRuleAppSchema(stream, containerSchemas, ruleAppLength);
						break;

					case 5:
						var num = LengthDelimitedEncoder.ReadFieldLength(stream);
						// The terminator's payload is bounds-checked against the remaining stream,
						// then read and discarded.
						if (num > stream.Length - stream.Position)
							throw new RuleException("Error reading test scenario schema.");
						if (num > 0U)
						{
							var buffer = new byte[num];
							stream.Read(buffer, 0, (int)num);
						}

						done = true;
						break;

					default:
						throw new RuleException("Error reading test scenario schema.");
				}
			}

			// Returns true on every path that does not throw. Malformed headers surface as
			// RuleException, not as false.
			schema = new TestScenarioSchema_v11(scope, frameId, features, containerSchemas.ToArray());
			return true;
		}

		private static void ReadRuleAppSchema(Stream stream, List<ContainerSchema_v11> containerSchemas, long eos)
		{
			var wireType = default(WireType);
			uint tag = 0;
			while (stream.CanRead && stream.Position < eos)
			{
				if (!stream.ReadFieldKey(out wireType, out tag)) break;
				switch (tag)
				{
					case 1:
						LengthDelimitedEncoder.ReadString(stream);
						break;

					case 2:
						var schemaLength = LengthDelimitedEncoder.ReadFieldLength(stream);
						var containerSchema = ContainerSchema_v11.ReadSchema(stream, schemaLength);
						containerSchemas.Add(containerSchema);
						break;

					case 3:
						VarintEncoder.ReadUInt32(stream);
						break;

					default:
						// Unknown tags inside the rule app schema are skipped, so extra fields are
						// tolerated.
						wireType.SkipTag(stream, tag);
						break;
				}
			}
		}

		public bool TryReadSessionState(Stream stream, out string rootTestElementId)
		{
			// Keyed by load sequence, so a later container record with the same load sequence
			// replaces an earlier one.
			var stateContainerSchemas = new Dictionary<uint, StateContainerData>();
			var ruleSetActivationStates = new Dictionary<EntityRuleSetKey, PatternActivationState>();
			var endPointStates = new List<EndPointState>();
			rootTestElementId = null;
			var currentLoadSequence = -1;
			var wireType = default(WireType);
			uint tag = 0;

			while (stream.CanRead)
			{
				if (!stream.ReadFieldKey(out wireType, out tag)) break;

				if (tag == _endPointStateTag)
				{
					var length = VarintEncoder.ReadUInt32(stream);
					var endPointState = EndPointState.ReadEndPoint(stream, length + stream.Position);
					if (endPointState != null)
						endPointStates.Add(endPointState);
				}
				else if (tag > 0 && tag <= _containerSchemas.Length && wireType == WireType.LengthDelimited)
				{
					var length = VarintEncoder.ReadUInt32(stream);
					// Tag 1 maps to index 0, the reverse of the numbering used when writing.
					var schema = _containerSchemas[tag - 1];
					var containerSchema = schema.ReadStateContainerData(stream, length + stream.Position);
					if (containerSchema != null)
						stateContainerSchemas[containerSchema.LoadSequence] = containerSchema;
				}
				else if (_ruleSetActivationsTag > 0 && tag == _ruleSetActivationsTag)
				{
					var length = VarintEncoder.ReadUInt32(stream);
					ReadRuleSetActivationState(stream, length, ruleSetActivationStates);
				}
				else if (tag == _currentLoadSequenceTag)
				{
					currentLoadSequence = (int)VarintEncoder.ReadUInt32(stream);
				}
				else if (tag == _rootTestElementIdTag)
				{
					rootTestElementId = LengthDelimitedEncoder.ReadString(stream);
				}
				else
				{
					wireType.SkipTag(stream, tag);
				}
			}

			// Without a load sequence record nothing is rebuilt and the session state is left
			// untouched.
			if (currentLoadSequence < 0)
				return false;
			
			// Containers are rebuilt first, because activations find their containers by load
			// sequence.
			CreateEndPointStateContainers(endPointStates, stateContainerSchemas);
			CreateRuleSetActivations(stateContainerSchemas, ruleSetActivationStates);
			_state.CurrentLoadSequence = currentLoadSequence;
			
			return true;
		}

		private static void ReadRuleSetActivationState(Stream stream, uint sectionLength, Dictionary<EntityRuleSetKey, PatternActivationState> activationStates)
		{
			// Absolute end of this activation record, used to bound every nested read.
			var endOfContainer = stream.Position + sectionLength;

			string entityName = null, ruleSetName = null;
			bool patternActive = false;
			List<uint> loadSequences = new List<uint>();
			List<bool> exceptionValues = new List<bool>();
			var wireType = default(WireType);
			uint tag = 0;
			while (stream.CanRead && stream.Position < endOfContainer)
			{
				if (!stream.ReadFieldKey(out wireType, out tag)) break;
				switch (tag)
				{
					case 1:
						entityName = SessionStateSerializer.ConvertDeserializedContainerName(LengthDelimitedEncoder.ReadString(stream));
						break;
					case 2:
						ruleSetName = LengthDelimitedEncoder.ReadString(stream);
						break;
					case 3:
						patternActive = VarintEncoder.ReadUInt32(stream) == 1;
						break;
					case 4:
						// Packed values are read until either the field's end or the record's end,
						// whichever comes first.
						var loadSequenceEnd = LengthDelimitedEncoder.ReadFieldLength(stream) + (uint)stream.Position;
						while (stream.CanRead && stream.Position < endOfContainer && stream.Position < loadSequenceEnd)
							loadSequences.Add(VarintEncoder.ReadUInt32(stream));
						break;
					case 5:
						var activationStatesEnd = LengthDelimitedEncoder.ReadFieldLength(stream) + (uint)stream.Position;
						while (stream.CanRead && stream.Position < endOfContainer && stream.Position < activationStatesEnd)
							exceptionValues.Add(VarintEncoder.ReadUInt32(stream) == 1);
						break;
					default:
						wireType.SkipTag(stream, tag);
						break;
				}
			}

			// Incomplete records, or ones whose two lists differ in length, are dropped silently.
			if(entityName == null || ruleSetName == null || loadSequences.Count != exceptionValues.Count)
				return;

			// A later record for the same entity and rule set replaces an earlier one.
			activationStates[new EntityRuleSetKey(entityName, ruleSetName)] =
				new PatternActivationState(patternActive, loadSequences.Select((loadSequence, index ) => new PatternActivationState.RuleSetActivationState(loadSequence, exceptionValues[index])).ToList());
		}

		private void CreateEndPointStateContainers(IEnumerable<EndPointState> endPointStates, Dictionary<uint, StateContainerData> containerLoadSequences)
		{
			// Actions collected per load sequence while endpoint containers are created. They run
			// only after all containers exist, and only for load sequences that were read back.
			var entityCollectionActivationPasses = new Dictionary<uint, List<Action<StateContainerData>>>();

			foreach (var endPointState in endPointStates)
				endPointState.CreateEndPointContainers(_scope, _frameId, _stack, containerLoadSequences, entityCollectionActivationPasses);

			foreach (var entityCollectionActivation in entityCollectionActivationPasses)
			{
				if (containerLoadSequences.TryGetValue(entityCollectionActivation.Key, out var containerData))
				{
					foreach (var action in entityCollectionActivation.Value)
						action(containerData);
				}
			}

			// Collection members are assigned last, after every container and activation pass is
			// in place.
			foreach(var container in containerLoadSequences.Values)
				container.AssignCollectionMembers(_scope, _frameId, _stack);
		}
		
		private void CreateRuleSetActivations(Dictionary<uint, StateContainerData> containerLoadSequences, Dictionary<EntityRuleSetKey, PatternActivationState> activationStates)
		{
			foreach (var activationStatePair in activationStates)
			{
				var ruleSetInfo = (IRuleSetInfo)_ruleAppInfo
					.GetEntity(activationStatePair.Key.EntitytName)
					.Values
					.FirstOrDefault(value => value.Name == activationStatePair.Key.RuleSetName && value is IRuleSetInfo);
				// Rule sets that cannot be found, or that are explicit, are not restored.
				if (ruleSetInfo == null || ruleSetInfo.IsExplicit) continue;

				// The pattern-level activation is set before the per-instance activations.
				_state.ActivationState.SetRuleSetActivation(ruleSetInfo, activationStatePair.Value.PatternActive, _scope.Engine, _frameId);
				foreach (var loadSequence in activationStatePair.Value.ActivationStates)
				{
					// Load sequences with no container read back are skipped.
					if(containerLoadSequences.TryGetValue(loadSequence.LoadSequence, out var containerData))
						_state.ActivationState.SetRuleSetInstanceActivation(ruleSetInfo, containerData.Container, loadSequence.Active, _scope.Engine, _frameId);
				}
			}
		}
	}
}
