/*
 * Writes a rule session's state to a protocol-buffer style stream as a test scenario, and reads it
 * back. The writing constructor builds one container schema for each distinct container info. It
 * gives those schemas field tags 1..N, then consecutive tags to each feature section it keeps,
 * then to the current load sequence and to the root test element id. WriteSchema emits a header,
 * the feature flags and the rule application schema, and WriteSessionState emits the state under
 * the same tags. TryReadSchema rebuilds an instance from the flags and container schemas with the
 * same tag arithmetic, and TryReadSessionState on that instance restores containers first and
 * links between them afterwards.
 */
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Utilities.ProtocolBuffers;
using IxbeLix.Runtime.Engine.Dependencies;
using static IxbeLix.Runtime.Engine.State.ActivationState;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IxbeLix.Runtime.Engine.State.Serialization.RuleSessionState
	{
	internal sealed class TestScenarioSchema_v10 : ITestScenarioSchema
		{
		#region construction

		/// <summary>
		/// Used for writing. Tags depend only on the container count and which flags survive here,
		/// so the reading constructor derives the same tags from the flags stored in field 3. For
		/// example, 3 container schemas with activations and validations present give activations
		/// 4, validations 5, load sequence 6 and root id 7.
		/// </summary>
		public TestScenarioSchema_v10(DependencyScope scope, long frameId, TestScenarioFeatures features)
			{
			_state = scope.Engine.SessionState;
			_ruleAppInfo = scope.Engine.RuleApplicationInfo;
			_scope = scope;
			_frameId = frameId;
			var groups = _state.GetContainers()
			                   .GroupBy(container => container.ContainerInfo)
			                   .OrderByDescending(group => group.Count());
			// Groups are ordered by instance count, descending, so the most frequent container
			// types get the lowest tags. In protocol buffer encoding, tags up to 15 keep a
			// one-byte key.
			_containerSchemas = groups.Select((group, index) => new ContainerSchema_v10((uint) (index + 1), group.Key, group)).ToArray();
			var tagCounter = (uint) (_containerSchemas.Length + 1);
			// A requested feature with nothing to write is removed from the flags, so no tag is
			// reserved for it and the reader does not expect it.
			if ((features & TestScenarioFeatures.RuleSetActivations) == TestScenarioFeatures.RuleSetActivations)
				{
				if (_state.ActivationState.Activations.Any())
					_ruleSetActivationsTag = tagCounter++;
				else
					features -= TestScenarioFeatures.RuleSetActivations;
				}
			if ((features & TestScenarioFeatures.Notifications) == TestScenarioFeatures.Notifications)
				{
				if (_scope.Engine.SessionState.GetNotifications(true).Any())
					_notificationsTag = tagCounter++;
				else
					features -= TestScenarioFeatures.Notifications;
				}
			if ((features & TestScenarioFeatures.Validations) == TestScenarioFeatures.Validations)
				{
				if (_scope.Engine.SessionState.GetValidations(true).Any())
					_validationsTag = tagCounter++;
				else
					features -= TestScenarioFeatures.Validations;
				}
			// RuleValues and WorkingMemory are always cleared on this path, so their tags stay 0
			// and those sections are never written.
			if ((features & TestScenarioFeatures.RuleValues) == TestScenarioFeatures.RuleValues)
				features -= TestScenarioFeatures.RuleValues;
			if ((features & TestScenarioFeatures.WorkingMemory) == TestScenarioFeatures.WorkingMemory)
				features -= TestScenarioFeatures.WorkingMemory;
			_features = features;
			_currentLoadSequenceTag = tagCounter++;
			_rootTestElementIdTag = tagCounter;
			}
		/// <summary>
		/// Used after reading a schema: every flag that is set reserves the next tag in a fixed
		/// order. That order must match the writing constructor, or sections are read under the
		/// wrong tag.
		/// </summary>
		public TestScenarioSchema_v10(DependencyScope scope, long frameId, TestScenarioFeatures features, ContainerSchema_v10[] containerSchemas)
			{
			_state = scope.Engine.SessionState;
			_ruleAppInfo = scope.Engine.RuleApplicationInfo;
			_scope = scope;
			_frameId = frameId;
			_containerSchemas = containerSchemas;
			_features = features;
			var tagCounter = (uint) (containerSchemas.Length + 1);
			_ruleSetActivationsTag = (features & TestScenarioFeatures.RuleSetActivations) == TestScenarioFeatures.RuleSetActivations ? tagCounter++ : 0;
			_notificationsTag = (features & TestScenarioFeatures.Notifications) == TestScenarioFeatures.Notifications ? tagCounter++ : 0;
			_validationsTag = (features & TestScenarioFeatures.Validations) == TestScenarioFeatures.Validations ? tagCounter++ : 0;
			_ruleValuesTag = (features & TestScenarioFeatures.RuleValues) == TestScenarioFeatures.RuleValues ? tagCounter++ : 0;
			_workingMemoryTag = (features & TestScenarioFeatures.WorkingMemory) == TestScenarioFeatures.WorkingMemory ? tagCounter++ : 0;
			_currentLoadSequenceTag = tagCounter++;
			_rootTestElementIdTag = tagCounter;
			}

		#endregion

		#region ITestScenarioSchema

		public void WriteSchema(Stream stream)
			{
			LengthDelimitedEncoder.WriteField(stream, 1, "IxbeLixTestScenario");
			VarintEncoder.WriteField(stream, 2, 10u);
			VarintEncoder.WriteField(stream, 3, (UInt32) _features);
			// The rule app schema is built in a separate stream first, because a length-delimited
			// field needs its byte length before its payload.
			MemoryStream schemaStream = new MemoryStream();
			WriteRuleAppSchema(schemaStream);
			LengthDelimitedEncoder.WriteField(stream, 4, schemaStream.ToArray());

			// This next statement is special!!!  It is how we know that we've reached the end of the serialized form.
			LengthDelimitedEncoder.WriteField(stream, 5);
			}
		public void WriteSessionState(Stream stream, string? rootTestElementId)
			{
			// Passed to each container write to decide whether temporary values are serialized as
			// well.
			bool includeTemporary = (_features & TestScenarioFeatures.TemporaryState) == TestScenarioFeatures.TemporaryState;

			if (_containerSchemas.Length > 0)
				{
				foreach (ContainerSchema_v10 containerSchema in _containerSchemas)
					{
					// Each container instance becomes its own repeated field under its schema's
					// tag, with its bytes buffered first to obtain the length.
					foreach (StateContainer container in containerSchema.StateContainers)
						{
						MemoryStream containerStream = new MemoryStream();
						containerSchema.WriteStateContainer(containerStream, _scope, _frameId, _stack, container, includeTemporary);
						LengthDelimitedEncoder.WriteField(stream, containerSchema.Tag, containerStream.ToArray());
						}
					}
				}

			// A tag of 0 means the section was not reserved.
			if (_ruleSetActivationsTag > 0)
				{
				foreach (var activationPair in _state.ActivationState.Activations)
					{
					MemoryStream activationStateStream = new MemoryStream();
					WriteRuleSetActivation(activationStateStream, activationPair);
					// The field is written even when WriteRuleSetActivation wrote nothing. The
					// reader then finds no names in it and discards the entry.
					LengthDelimitedEncoder.WriteField(stream, _ruleSetActivationsTag, activationStateStream.ToArray());
					}
				}

			// Always written. TryReadSessionState returns false when this field is missing.
			VarintEncoder.WriteField(stream, _currentLoadSequenceTag, (UInt32) _state.CurrentLoadSequence);

			if (rootTestElementId != null)
				LengthDelimitedEncoder.WriteField(stream, _rootTestElementIdTag, rootTestElementId);
			}
		private void WriteRuleAppSchema(Stream stream)
			{
			LengthDelimitedEncoder.WriteField(stream, 1, _ruleAppInfo.Name);
			foreach (ContainerSchema_v10 containerSchema in _containerSchemas)
				{
				MemoryStream containerStream = new MemoryStream();
				containerSchema.WriteSchema(containerStream);
				LengthDelimitedEncoder.WriteField(stream, 2, containerStream.ToArray());
				}
			}
		private void WriteRuleSetActivation(Stream stream, KeyValuePair<int, RuleSetActivationState> pair)
			{
			// Ids that do not resolve to a rule set info produce an empty payload.
			if (_ruleAppInfo.GetInfoById(pair.Key) is not IRuleSetInfo ruleSetInfo)
				return;

			LengthDelimitedEncoder.WriteField(stream, 1, SessionStateSerializer.ConvertContainerNameForSerialization(ruleSetInfo.ParentContainer.Name));
			LengthDelimitedEncoder.WriteField(stream, 2, ruleSetInfo.Name);
			VarintEncoder.WriteField(stream, 3, pair.Value.IsPatternActive);

			MemoryStream loadSequences = new MemoryStream();
			MemoryStream isExceptionBits = new MemoryStream();
			// Loads and active flags are written as two packed parallel lists. An instance whose
			// container no longer exists is skipped in both lists, so their lengths stay equal,
			// and the reader rejects an entry whose counts differ.
			foreach (Guid instance in pair.Value.Instances)
				{
				var container = _state.GetContainer(instance);
				if (container == null)
					{
					continue;
					}
				VarintEncoder.WriteValue(loadSequences, (UInt32) container.LoadSequence);
				VarintEncoder.WriteValue(isExceptionBits, pair.Value.IsRuleSetActive(instance));
				}

			LengthDelimitedEncoder.WriteField(stream, 4, loadSequences.ToArray());
			LengthDelimitedEncoder.WriteField(stream, 5, isExceptionBits.ToArray());
			}
		public static bool TryReadSchema(Stream stream, DependencyScope scope, long frameId, out ITestScenarioSchema schema)
			{
			TestScenarioFeatures features = TestScenarioFeatures.None;
			List<ContainerSchema_v10> containerSchemas = new List<ContainerSchema_v10>();

			bool isLast = false;
			// Any tag other than 3, 4 and 5 throws, including the header fields 1 and 2 that
			// WriteSchema writes first. The stream must therefore already be past them when this
			// is called.
			while (stream.CanRead && !isLast)
				{
				if (!stream.ReadFieldKey(out WireType wireType, out uint tag))
					break;

				switch (tag)
					{
					case 3:
						features = (TestScenarioFeatures) VarintEncoder.ReadUInt32(stream);
						break;
					case 4:
						// The feature flags must precede the schema.
						if (features == 0)
							throw new RuleException("Invalid TestScenario: Expecting TestScenario features before RuleApplicationSchema.");
						// The end offset is the field length plus the position after that length
						// was read. It bounds the nested read.
						long eos = LengthDelimitedEncoder.ReadFieldLength(stream) + stream.Position;
						ReadRuleAppSchema(stream, containerSchemas, eos);
						break;
					case 5:
						UInt32 endOfSchemaMarker = LengthDelimitedEncoder.ReadFieldLength(stream);
						// The end marker is accepted with any payload length, and the payload is
						// discarded.
						if (endOfSchemaMarker > 0)
							SkipBytes(stream, endOfSchemaMarker);
						isLast = true;
						break;
					default:
						throw new RuleException("Error reading test scenario schema.");
					}
				}

			// Always returns true. The container list stays empty if field 4 never appeared.
			schema = new TestScenarioSchema_v10(scope, frameId, features, containerSchemas.ToArray());
			return true;
			}
		public bool TryReadSessionState(Stream stream, out string? rootTestElementId)
			{
			// Container schemas are matched to the current rule application infos before any
			// container is read.
			AlignSchemaWithInfos(_ruleAppInfo);
			rootTestElementId = null;

			// Work that needs another container is queued by that container's load sequence. It
			// runs only after the whole stream is read, so a target that appears later in the
			// stream can still be found.
			Dictionary<UInt32, List<Action<StateContainer>>> afterContainerCreationTasks = new Dictionary<UInt32, List<Action<StateContainer>>>();
			Dictionary<UInt32, StateContainer> lookupByLoadSequence = new Dictionary<UInt32, StateContainer>();
			Dictionary<EntityRuleSetKey, PatternActivationState> entityActivationStates = new Dictionary<EntityRuleSetKey, PatternActivationState>();
			List<CollectionMemberRelationship> memberRelationships = new List<CollectionMemberRelationship>();
			int currentLoadSequence = -1;

			WireType wireType;
			while (stream.CanRead)
				{
				if (!stream.ReadFieldKey(out wireType, out uint tag))
					break;

				// Tags 1..N index the container schemas at tag - 1. A container tag with another
				// wire type falls through to the other checks.
				if (tag <= _containerSchemas.Length && wireType == WireType.LengthDelimited)
					{
					uint containerSectionLength = VarintEncoder.ReadUInt32(stream);
					StateContainer? container = _containerSchemas[tag - 1].ReadStateContainer(stream, _scope, _frameId, _stack, afterContainerCreationTasks, memberRelationships, containerSectionLength);
					if (container != null)
						lookupByLoadSequence[(UInt32) container.LoadSequence] = container;
					}
				else if (tag == _ruleSetActivationsTag)
					{
					uint ruleSetActivationLength = VarintEncoder.ReadUInt32(stream);
					ReadRuleSetActivationState(stream, ruleSetActivationLength, entityActivationStates);
					}
				else if (tag == _notificationsTag)
					{
					// The notifications, validations, rule values and working memory sections are
					// skipped by length, and their contents are not restored.
					uint notificationsLength = VarintEncoder.ReadUInt32(stream);
					SkipBytes(stream, notificationsLength);
					}
				else if (tag == _validationsTag)
					{
					uint validationsLength = VarintEncoder.ReadUInt32(stream);
					SkipBytes(stream, validationsLength);
					}
				else if (tag == _ruleValuesTag)
					{
					uint ruleValuesLength = VarintEncoder.ReadUInt32(stream);
					SkipBytes(stream, ruleValuesLength);
					}
				else if (tag == _workingMemoryTag)
					{
					uint workingMemoryLength = VarintEncoder.ReadUInt32(stream);
					SkipBytes(stream, workingMemoryLength);
					}
				else if (tag == _currentLoadSequenceTag)
					currentLoadSequence = (int) VarintEncoder.ReadUInt32(stream); 
				else if (tag == _rootTestElementIdTag)
					rootTestElementId = LengthDelimitedEncoder.ReadString(stream);
				else
					wireType.SkipTag(stream, tag);
				}

			// Without a load sequence field the read counts as failed, and no deferred work is
			// run.
			if (currentLoadSequence < 0)
				return false;

			_state.CurrentLoadSequence = currentLoadSequence;

			// Now, run the after-container-creation-tasks
			foreach (var pair in afterContainerCreationTasks)
				{
				// Tasks whose load sequence matches no read container are dropped.
				if (lookupByLoadSequence.TryGetValue(pair.Key, out StateContainer container))
					{
					foreach (Action<StateContainer> action in pair.Value)
						action(container);
					}
				}
			// Collection members are assigned after the deferred tasks.
			foreach (CollectionMemberRelationship memberRelationship in memberRelationships)
				memberRelationship.Schema.AssignCollectionMembers(memberRelationship.ParentContainer, memberRelationship.MemberSets, _scope, _frameId, _stack);

			foreach (KeyValuePair<EntityRuleSetKey, PatternActivationState> activationState in entityActivationStates)
				{
				// The rule set is found by its stored entity name and rule set name. Missing or
				// explicit rule sets keep their current activation.
				IRuleSetInfo? ruleSetInfo = (IRuleSetInfo?) _ruleAppInfo.GetEntity(activationState.Key.EntitytName).Values.FirstOrDefault(value => value.Name == activationState.Key.RuleSetName && value is IRuleSetInfo);
				if (ruleSetInfo == null || ruleSetInfo.IsExplicit)
					continue;

				_state.ActivationState.SetRuleSetActivation(ruleSetInfo, activationState.Value.PatternActive, _scope.Engine, _frameId);
				foreach (PatternActivationState.RuleSetActivationState x in activationState.Value.ActivationStates)
					{
					// Instance states whose load sequence matches no read container are ignored.
					if (lookupByLoadSequence.TryGetValue(x.LoadSequence, out StateContainer activationContainer))
						_state.ActivationState.SetRuleSetInstanceActivation(ruleSetInfo, activationContainer, x.Active, _scope.Engine, _frameId);
					}
				}

			return true;
			}

		#endregion

		#region private types

		private static void ReadRuleAppSchema(Stream stream, List<ContainerSchema_v10> containerSchemas, long eos)
			{
			uint tag;
			WireType wireType;
			while (stream.CanRead && stream.Position < eos)
				{
				if (!stream.ReadFieldKey(out wireType, out tag))
					break;
				switch (tag)
					{
					case 1: //		string ruleAppName;
						// The rule application name is read only to advance the stream.
						string _ = LengthDelimitedEncoder.ReadString(stream);
						break;
					case 2: //		ContainerSchema containerSchemas;
						uint containerLength = LengthDelimitedEncoder.ReadFieldLength(stream);
						containerSchemas.Add(ContainerSchema_v10.ReadSchema(stream, containerLength));
						break;
					default:
						wireType.SkipTag(stream, tag);
						break;
					}
				}
			}
		/// <summary>
		/// Decodes one activation entry into activationStates. The entry is dropped if either name
		/// is missing or the two lists differ in length. A later entry with the same names replaces
		/// an earlier one.
		/// </summary>
		private static void ReadRuleSetActivationState(Stream stream, uint sectionLength, Dictionary<EntityRuleSetKey, PatternActivationState> activationStates)
			{
			long eos = stream.Position + sectionLength;
			string? containerName = null;
			string? ruleSetName = null;
			bool isPatternActive = false;
			List<uint> loadSequences = new List<uint>();
			List<bool> exceptionValues = new List<bool>();

			WireType wireType;
			while (stream.CanRead && stream.Position < eos)
				{
				if (!stream.ReadFieldKey(out wireType, out uint tag))
					break;
				switch (tag)
					{
					case 1: //		string containerTypeName;
						containerName = SessionStateSerializer.ConvertDeserializedContainerName(LengthDelimitedEncoder.ReadString(stream));
						break;
					case 2: //		string ruleSetName;
						ruleSetName = LengthDelimitedEncoder.ReadString(stream);
						break;
					case 3: //		bool isPatternActive;
						isPatternActive = VarintEncoder.ReadUInt32(stream) == 1;
						break;
					case 4: //		List<uint> loadSequences;
						// This holds the end position of the packed field, not its length. The
						// loop stops at whichever comes first: that end or the end of the entry.
						uint loadSequenceLen = LengthDelimitedEncoder.ReadFieldLength(stream) + (uint) stream.Position;
						while (stream.CanRead && stream.Position < eos && stream.Position < loadSequenceLen)
							loadSequences.Add(VarintEncoder.ReadUInt32(stream));
						break;
					case 5: //		List<byte> exceptionValues;
						uint actLen = LengthDelimitedEncoder.ReadFieldLength(stream) + (uint) stream.Position;
						while (stream.CanRead && stream.Position < eos && stream.Position < actLen)
							exceptionValues.Add(VarintEncoder.ReadUInt32(stream) == 1);
						break;
					default:
						wireType.SkipTag(stream, tag);
						break;
					}
				}

			if (containerName == null || ruleSetName == null || loadSequences.Count != exceptionValues.Count)
				return;

			EntityRuleSetKey key = new EntityRuleSetKey(containerName, ruleSetName);
			activationStates[key] = new PatternActivationState(isPatternActive, loadSequences.Select((loadSequence, index) => new PatternActivationState.RuleSetActivationState(loadSequence, exceptionValues[index])).ToList());
			}

		/// <summary>
		/// Keys compare equal when both names match by ordinal string equality, and the hash XORs
		/// the two name hashes.
		/// </summary>
		internal sealed class EntityRuleSetKey
			{
			public readonly string EntitytName;
			public readonly string RuleSetName;

			public EntityRuleSetKey(string entitytName, string ruleSetName)
				{
				EntitytName = entitytName;
				RuleSetName = ruleSetName;
				}

			public override int GetHashCode()
				{
				return EntitytName.GetHashCode() ^ RuleSetName.GetHashCode();
				}

			public override bool Equals(object? obj)
				{
				if (!(obj is TestScenarioSchema_v10.EntityRuleSetKey))
					return false;

				return ((TestScenarioSchema_v10.EntityRuleSetKey) obj).EntitytName == this.EntitytName && ((TestScenarioSchema_v10.EntityRuleSetKey) obj).RuleSetName == this.RuleSetName;
				}
			}
		/// <summary>
		/// Holds one rule set's pattern flag plus one active flag per stored instance load
		/// sequence, until the containers exist and the flags can be applied.
		/// </summary>
		internal sealed class PatternActivationState
			{
			public readonly bool PatternActive;
			public readonly List<RuleSetActivationState> ActivationStates;

			public PatternActivationState(bool patternActive, List<RuleSetActivationState> activationStates)
				{
				PatternActive = patternActive;
				ActivationStates = activationStates;
				}

			internal sealed class RuleSetActivationState
				{
				public readonly uint LoadSequence;
				public readonly bool Active;

				public RuleSetActivationState(uint loadSequence, bool active)
					{
					LoadSequence = loadSequence;
					Active = active;
					}
				}
			}

		#endregion

		/// <summary>
		/// Advances by reading into a buffer of at most 81920 bytes. It stops early if the stream
		/// ends, leaving the remainder unread.
		/// </summary>
		private static void SkipBytes(Stream stream, uint length)
			{
			byte[] buffer = new byte[Math.Min(length, 81920u)];
			long remaining = length;
			while (remaining > 0)
				{
				int read = stream.Read(buffer, 0, (int) Math.Min(remaining, buffer.Length));
				if (read <= 0)
					break;
				remaining -= read;
				}
			}
		/// <summary>
		/// Looks up each schema's container info by the stored container name and lets the schema
		/// adjust itself to it.
		/// </summary>
		private void AlignSchemaWithInfos(IRuleApplicationInfo ruleAppInfo)
			{
			foreach (ContainerSchema_v10 containerSchema in _containerSchemas)
				{
				IContainerInfo containerInfo = ruleAppInfo.GetContainerByName(containerSchema.ContainerName);
				containerSchema.AlignSchemaWithInfos(containerInfo);
				}
			}
		private readonly IRuleApplicationInfo _ruleAppInfo;
		private readonly ContainerSchema_v10[] _containerSchemas;
		private readonly TestScenarioFeatures _features;
		private readonly SessionState _state;
		/// <summary>
		/// One value stack is shared by every container read and write of this instance.
		/// </summary>
		private readonly IValueStack _stack = new ValueStack();
		private readonly DependencyScope _scope;
		private readonly long _frameId;
		/// <summary>
		/// A section tag of 0 means the section is absent from this scenario.
		/// </summary>
		private readonly uint _ruleSetActivationsTag;
		private readonly uint _notificationsTag;
		private readonly uint _validationsTag;
		private readonly uint _ruleValuesTag;
		private readonly uint _workingMemoryTag;
		private readonly uint _currentLoadSequenceTag;
		private readonly uint _rootTestElementIdTag;
		}
	}
