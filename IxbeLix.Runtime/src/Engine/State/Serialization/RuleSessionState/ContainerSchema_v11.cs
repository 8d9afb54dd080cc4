/*
 * Describes one container type's field layout and moves that container's state to and from a
 * tag-and-wire-type binary stream. A schema is either built from live container info or read back
 * from a stream by ReadSchema. In the second case, AlignSchemaWithInfos must then bind it to the
 * current infos before any reading or creation. Field values use wire numbers 1 to n, and the
 * load-sequence and type-load-sequence varints take n+1 and n+2. Reading first gathers raw values
 * into StateContainerData. Containers are then created and their primitive values loaded.
 * Container-typed fields hold uint references, which are resolved later through shared
 * dictionaries of created data and of deferred actions keyed by the referenced uint.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Utilities.ProtocolBuffers;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.State.Elements;
using System.Xml;
using System.Collections;

namespace IxbeLix.Runtime.Engine.State.Serialization.RuleSessionState
{
	internal sealed class ContainerSchema_v11
	{
		/// <summary>
		/// Written as field 1 of the schema section; ReadSchema discards a schema whose tag is 0.
		/// </summary>
		private readonly uint _tag;
		private readonly string _containerName;
		/// <summary>
		/// Position i in this array corresponds to wire field number i+1 in each serialized
		/// container.
		/// </summary>
		private readonly FieldSchema[] _fieldSchemas;
		/// <summary>
		/// These two tags come right after the field numbers, e.g. 4 fields give tags 5 and 6.
		/// </summary>
		private readonly uint _loadSequenceTag;
		private readonly uint _typeLoadSequenceTag;
		/// <summary>
		/// Only consulted by WriteStateContainer to drop primitive fields for containers bound to
		/// an authored type.
		/// </summary>
		private readonly bool _isAuthoringBound;
		/// <summary>
		/// Positions of CONTAINER-typed fields; their stored values are uint references that are
		/// linked only after the referenced containers exist.
		/// </summary>
		private readonly int[] _containerFieldIndices;
		/// <summary>
		/// Replaced by AlignSchemaWithInfos; when null the type has no current info and
		/// ReadStateContainerData skips the whole record.
		/// </summary>
		private IContainerInfo _containerInfo;

		/// <summary>
		/// Used as a deferred action: once the referenced child has a created container, it is
		/// stored into the parent's element for the field.
		/// </summary>
		private static void ReconcileChildContainer(StateContainer parent, StateContainerData child, IValueInfo field, DependencyScope scope, long frameId, IValueStack stack)
		{
			var childElement = parent.GetElement(field);
			childElement.SetValue(child.Container, scope, frameId, stack);
		}

		/// <summary>
		/// Values are index-aligned with _fieldSchemas; null values, fields without current info
		/// and container references are skipped, the latter being linked by the reconcile methods.
		/// </summary>
		private void LoadContainerPrimitiveValues(StateContainer container, DependencyScope scope, long frameId, IValueStack stack, object[] values)
		{
			// A length mismatch means the array does not follow this schema's layout, so nothing
			// is loaded rather than misassigning values.
			if (values.Length != _fieldSchemas.Length)
				return;
			for (var i = 0; i < _fieldSchemas.Length; i++)
			{
				var fieldSchema = _fieldSchemas[i];
				var value = values[i];
				if (value == null || fieldSchema.ValueInfo == null || fieldSchema.IxbeLixType == IxbeLixDataType.CONTAINER)
					continue;
				container.GetElement(fieldSchema.ValueInfo).SetValue(value, scope, frameId, stack);
				// After a calculated field is set, its working memory is reset with a fresh
				// checkpoint taken for each such field.
				if (fieldSchema.ValueInfo.IsCalculatedField)
				{
					var element = container.GetElement(fieldSchema.ValueInfo);
					// Returning here also leaves every later field in the array unloaded.
					if (element == null)
						return;
					element.ResetWorkingMemory(false, container.SessionState.NextResetCheckpoint(), scope, frameId);
				}
			}
		}

		/// <summary>
		/// An independent rule set takes its fields from the first rule set's parameters; otherwise
		/// non-collection fields are ordered before collection fields (OrderBy on false/true), and
		/// both cases number fields from 1.
		/// </summary>
		public ContainerSchema_v11(uint tag, IContainerInfo containerInfo)
		{
			_tag = tag;
			_containerInfo = containerInfo;
			_containerName = containerInfo.Name;
			_fieldSchemas = containerInfo.IsIndependentRuleSet
				? containerInfo.RuleSets.First().Parameters.Select((parameter, index) => new FieldSchema((uint)index + 1u, parameter)).ToArray()
				: containerInfo.Fields.OrderBy(field => field.IsCollection).Select((field, index) => new FieldSchema((uint)index + 1u, field)).ToArray();

			// Example: 3 field schemas give a load-sequence tag of 4 and a type-load-sequence tag
			// of 5.
			var nextTag = (uint)_fieldSchemas.Length;
			_loadSequenceTag = ++nextTag;
			_typeLoadSequenceTag = ++nextTag;
			_isAuthoringBound = containerInfo.IsObjectBound;
		}

		/// <summary>
		/// Used by ReadSchema; unlike the public constructor it has no container info until
		/// AlignSchemaWithInfos is called.
		/// </summary>
		private ContainerSchema_v11(uint tag, uint loadSequenceTag, uint containerTypeLoadSequenceTag, string containerName,
									FieldSchema[] fields)
		{
			_tag = tag;
			_containerName = containerName;
			_fieldSchemas = fields;
			_loadSequenceTag = loadSequenceTag;
			_typeLoadSequenceTag = containerTypeLoadSequenceTag;

			var containerFieldIndices = new List<int>();
			for (var i = 0; i < _fieldSchemas.Length; i++)
			{
				if (_fieldSchemas[i].IxbeLixType == IxbeLixDataType.CONTAINER)
					containerFieldIndices.Add(i);
			}
			_containerFieldIndices = containerFieldIndices.ToArray();
		}

		/// <summary>
		/// Emits field 1 with the tag, field 2 with the converted name, and one field 3 per field
		/// schema.
		/// </summary>
		public void WriteSchema(Stream stream)
		{
			VarintEncoder.WriteField(stream, 1, _tag);
			LengthDelimitedEncoder.WriteField(stream, 2, SessionStateSerializer.ConvertContainerNameForSerialization(_containerName));
			foreach (var fieldSchema in _fieldSchemas)
			{
				// Each field schema is written to a buffer first because a length-delimited field
				// needs its byte length before its content.
				var buffer = new MemoryStream();
				fieldSchema.WriteSchema(buffer);
				LengthDelimitedEncoder.WriteField(stream, 3, buffer.ToArray());
			}
		}

		/// <summary>
		/// When the container's bound value uses an authored bound type, primitive fields are
		/// omitted. With includeTempState, temp fields plus non-primitive fields are written;
		/// without it, only non-temp non-primitive fields are written. Otherwise, all fields or
		/// only the non-temp ones are written.
		/// </summary>
		public void WriteStateContainer(Stream stream, StateContainer container, bool includeTempState, DependencyScope scope, long frameId, IValueStack stack)
		{
			IEnumerable<FieldSchema> fields;
			if (_isAuthoringBound && container.BoundValue != null && container.BoundValue.UsesAuthoredBoundType)
			{
				fields = includeTempState
					? _fieldSchemas.Where(field => field.ValueInfo.IsMarkedAsTempField || !field.ValueInfo.DataType.IsPrimitive)
					: _fieldSchemas.Where(field => !field.ValueInfo.IsMarkedAsTempField && !field.ValueInfo.DataType.IsPrimitive);
			}
			else
			{
				fields = (!includeTempState)
					? _fieldSchemas.Where(field => !field.ValueInfo.IsMarkedAsTempField)
					: _fieldSchemas;
			}
			foreach (var fieldSchema in fields)
			{
				fieldSchema.WriteFieldValue(stream, container, scope, frameId, stack);
			}
			// The sequences are written last and cast to uint; ReadStateContainerData rejects a
			// record where either reads back as 0.
			VarintEncoder.WriteField(stream, _loadSequenceTag, (uint)container.LoadSequence);
			VarintEncoder.WriteField(stream, _typeLoadSequenceTag, (uint)container.TypeLoadSequence);
		}

		/// <summary>
		/// Reads fields until sectionLength bytes from the current position have been consumed.
		/// Unknown field numbers are skipped, and empty or unreadable field sections are dropped.
		/// </summary>
		public static ContainerSchema_v11 ReadSchema(Stream stream, uint sectionLength)
		{
			uint tag = 0;
			string containerName = null;
			var fields = new List<FieldSchema>();

			var start = stream.Position;
			var eos = start + sectionLength;

			while (stream.CanRead && stream.Position < eos)
			{
				WireType wireType;
				uint fieldNumber;
				// An unreadable key makes the rest of the section unusable, so the stream is moved
				// to its end.
				if (!WireTypeExtensions.ReadFieldKey(stream, out wireType, out fieldNumber))
				{
					WireTypeExtensions.SkipSection(stream, eos);
					break;
				}

				switch (fieldNumber)
				{
					case 1:
						tag = VarintEncoder.ReadUInt32(stream);
						break;

					case 2:
						var containerNameFromFile = LengthDelimitedEncoder.ReadString(stream);
						containerName = SessionStateSerializer.ConvertDeserializedContainerName(containerNameFromFile);
						break;

					case 3:
						var fieldSectionLength = LengthDelimitedEncoder.ReadFieldLength(stream);
						if (fieldSectionLength > 0)
						{
							var field = FieldSchema.ReadSchema(stream, fieldSectionLength);
							if (field != null)
								fields.Add(field);
						}
						break;

					default:
						WireTypeExtensions.SkipTag(wireType, stream, fieldNumber);
						break;
				}
			}

			// Both a nonzero tag and a name are required; the sequence tags are derived from the
			// kept field count, as in the public constructor.
			if (tag > 0 && containerName != null)
			{
				var loadSequenceTag = (uint)fields.Count + 1;
				return new ContainerSchema_v11(tag, loadSequenceTag, loadSequenceTag + 1, containerName, fields.ToArray());
			}
			WireTypeExtensions.SkipSection(stream, eos);
			return null;
		}

		/// <summary>
		/// Matches each field schema by name against the info's values, passing null where no value
		/// has that name.
		/// </summary>
		public void AlignSchemaWithInfos(IContainerInfo containerInfo)
		{
			_containerInfo = containerInfo;
			if (containerInfo == null)
				return;

			foreach (var fieldSchema in _fieldSchemas)
			{
				var fieldInfo = containerInfo.Values.FirstOrDefault(info => info.Name == fieldSchema.FieldName);
				fieldSchema.AlignSchemaWithInfos(fieldInfo);
			}
		}

		/// <summary>
		/// eos is an absolute stream position. Field number k is read into slot k-1 of the values
		/// array, e.g. field 3 fills index 2. Inactive fields are skipped, so their slots stay
		/// null.
		/// </summary>
		public StateContainerData ReadStateContainerData(Stream stream, long eos)
		{
			if (_containerInfo == null)
			{
				// Information for type was removed and can not be deserialized
				WireTypeExtensions.SkipSection(stream, eos);
				return null;
			}

			uint loadSequence = 0, typeLoadSequence = 0;
			var valuesArray = new object[_fieldSchemas.Length];

			while (stream.CanRead && stream.Position < eos)
			{
				WireType wireType;
				uint fieldNumber;
				if (!WireTypeExtensions.ReadFieldKey(stream, out wireType, out fieldNumber))
				{
					WireTypeExtensions.SkipSection(stream, eos);
					break;
				}

				if (fieldNumber <= _fieldSchemas.Length)
				{
					var fieldSchema = _fieldSchemas[fieldNumber - 1];
					if (fieldSchema.IsActive)
					{
						fieldSchema.ReadFieldValue(stream, valuesArray, fieldNumber - 1);
					}
					else
					{
						WireTypeExtensions.SkipTag(wireType, stream, fieldNumber);
					}
					continue;
				}
				// The wire type is checked as well, so an unexpected encoding under a sequence tag
				// is skipped instead of misread.
				if (fieldNumber == _loadSequenceTag && wireType == WireType.Varint)
				{
					loadSequence = VarintEncoder.ReadUInt32(stream);
				}
				else if (fieldNumber == _typeLoadSequenceTag && wireType == WireType.Varint)
				{
					typeLoadSequence = VarintEncoder.ReadUInt32(stream);
				}
				else
				{
					WireTypeExtensions.SkipTag(wireType, stream, fieldNumber);
				}
			}

			// A record that lacks either nonzero sequence yields null instead of partial data.
			return (loadSequence > 0 && typeLoadSequence > 0)
				? new StateContainerData(this, loadSequence, typeLoadSequence, valuesArray)
				: null;
		}

		/// <summary>
		/// Root containers get the RootSDK origin and all others get Internal; only primitive
		/// values are loaded here, so container references still need reconciling.
		/// </summary>
		public StateContainer CreateStateContainer(DependencyScope scope, long frameId, IValueStack stack, bool isRoot, object[] values, object boundObject)
		{
			var container = scope.Engine.SessionState.CreateContainer(_containerInfo, scope, frameId, isRoot ? EntityOrigin.RootSDK : EntityOrigin.Internal, boundObject, null, false, false, scope.ScopeId);
			LoadContainerPrimitiveValues(container, scope, frameId, stack, values);

			return container;
		}

		/// <summary>
		/// XML content is read before the primitive values are loaded, so values from the stream
		/// are applied over what the XML set.
		/// </summary>
		public StateContainer CreateStateContainer(DependencyScope scope, long frameId, IValueStack stack, object[] values, XmlReader reader)
		{
			var container = scope.Engine.SessionState.CreateContainer(_containerInfo, scope, frameId, EntityOrigin.RootSDK, null, null, false, false, scope.ScopeId);
			container.ReadXml(reader, EntityOrigin.RootSDK, scope, frameId, stack);
			LoadContainerPrimitiveValues(container, scope, frameId, stack, values);
			return container;
		}

		/// <summary>
		/// For a created parent, each non-null container field is linked. A referenced child found
		/// in intraSchemaContainers is appended or set if already created. If not yet created, it
		/// adopts the container the parent already holds at that position, receives its primitive
		/// values and is added to createdContainers. References not found there become deferred
		/// actions. The parent is removed from createdContainers in every case.
		/// </summary>
		public void ReconcileIntraSchemaHierarchicalRelationships(StateContainerData containerData, Dictionary<uint, StateContainerData> intraSchemaContainers, Dictionary<uint, StateContainerData> createdContainers, Dictionary<uint, List<Action<StateContainerData>>> deferredInterSchemaContainerRelationships, DependencyScope scope, long frameId, IValueStack stack)
		{
			if (!containerData.IsCreated)
			{
				createdContainers.Remove(containerData.LoadSequence);
				return;
			}
			foreach(var containerFieldIndex in _containerFieldIndices)
			{
				if (containerData.Values[containerFieldIndex] == null)
					continue;
				var fieldInfo = _fieldSchemas[containerFieldIndex].ValueInfo;
				if (fieldInfo == null)
					continue;
				if (_fieldSchemas[containerFieldIndex].ValueInfo.IsCollection)
				{
					var stateElement = containerData.Container.GetElement(fieldInfo);
					var stateCollection = stateElement.GetValue(scope, frameId, stack) as StateCollection;
					if (stateCollection == null)
						continue;
					// memberIndex advances for every stored reference, matched or not, so the nth
					// stored reference is paired with collection member n.
					var memberIndex = 1; // StateCollections are 1-based
					var collectionMembers = ((IEnumerable<uint>)containerData.Values[containerFieldIndex]).ToArray();
					foreach(var collectionMember in collectionMembers)
					{
						if (intraSchemaContainers.TryGetValue(collectionMember, out StateContainerData childData))
						{
							if (childData.IsCreated)
							{
								stateCollection.Append(childData.Container, scope, frameId, stack);
							}
							else
							{
								// Members beyond the collection's current size are not matched by position.
								var memberContainer = memberIndex <= stateCollection.Count ? stateCollection.GetMember(memberIndex) : null;
								if (memberContainer != null)
								{
									childData.Schema.LoadContainerPrimitiveValues(memberContainer, scope, frameId, stack, childData.Values);
									childData.Container = memberContainer;
									createdContainers[childData.LoadSequence] = childData;
								}
							}
						}
						else
						{
							if (!deferredInterSchemaContainerRelationships.TryGetValue(collectionMember, out List<Action<StateContainerData>> deferredRelationshipActions))
							{
								deferredInterSchemaContainerRelationships[collectionMember] = deferredRelationshipActions = new List<Action<StateContainerData>>();
							}
							deferredRelationshipActions.Add(
								(child) => stateCollection.Append(child.Container, scope, frameId, stack));
						}
						memberIndex++;
					}
				}
				else
				{
					// A non-collection container field stores a single uint reference rather than
					// a list.
					var childRef = (uint)containerData.Values[containerFieldIndex];
					if (intraSchemaContainers.TryGetValue(childRef, out StateContainerData childData))
					{
						if (childData.IsCreated)
						{
							containerData.Container.GetElement(fieldInfo).SetValue(childData.Container, scope, frameId, stack);
						}
						else
						{
							if (containerData.Container.GetElement(fieldInfo).GetValue(scope, frameId, stack) is StateContainer childContainer)
							{
								childData.Schema.LoadContainerPrimitiveValues(childContainer, scope, frameId, stack, childData.Values);
								childData.Container = childContainer;
								createdContainers[childData.LoadSequence] = childData;
							}
						}
					}
					else
					{
						if (!deferredInterSchemaContainerRelationships.TryGetValue(childRef, out List<Action<StateContainerData>> deferredRelationshipActions))
						{
							deferredInterSchemaContainerRelationships[childRef] = deferredRelationshipActions = new List<Action<StateContainerData>>();
						}
						deferredRelationshipActions.Add(
							(child) => ReconcileChildContainer(containerData.Container, child, fieldInfo, scope, frameId, stack));
					}
				}
			}
			createdContainers.Remove(containerData.LoadSequence);
		}

		/// <summary>
		/// Only registers deferred actions, keyed by the referenced uint, to run once that child's
		/// data is available; nothing is linked immediately. Bound containers are skipped unless
		/// the field is temp or its collection members are mapped primitives.
		/// </summary>
		public void CreateDeferredChildRelationships(StateContainerData containerData, Dictionary<uint, List<Action<StateContainerData>>> deferredContainerRelationships, DependencyScope scope, long frameId, IValueStack stack)
		{
			foreach(var containerFieldIndex in _containerFieldIndices)
			{
				var value = containerData.Values[containerFieldIndex];
				if (value == null)
					continue;
				var valueInfo = _fieldSchemas[containerFieldIndex].ValueInfo;
				// The && chain checks valueInfo for null before the casts, so a field without info
				// does not throw here.
				var owningCollectionIsMappedPrimitive = valueInfo != null && valueInfo.IsCollection &&
					((IContainerInfo)((ICollectionInfo)valueInfo.DataType).MemberDataType).IsMappedPrimitiveCollectionMember;
				if (valueInfo == null || containerData.Container == null)
					continue;
				if (containerData.Container.BoundValue != null && !owningCollectionIsMappedPrimitive && !valueInfo.IsMarkedAsTempField)
					continue; // Nothing to do for bound objects

				if (valueInfo.IsCollection)
				{
					var memberIndex = 0;
					var collectionMembers = ((IEnumerable<uint>)value).ToArray();
					foreach(var collectionMember in collectionMembers)
					{
						if (!deferredContainerRelationships.TryGetValue(collectionMember, out var actions))
						{
							deferredContainerRelationships[collectionMember] = actions = new List<Action<StateContainerData>>();
						}
						// Copying memberIndex is needed because the lambda captures the variable,
						// and without the copy every action would see its final value; here
						// indices are 0-based and the member count is passed along.
						var memberIndexCopy = memberIndex;
						var fieldIndexCopy = containerFieldIndex;
						actions.Add(
							child => containerData.CollectCollectionMemberReference(fieldIndexCopy, memberIndexCopy, collectionMembers.Length, child));
						memberIndex++;
					}
				}
				else
				{
					var childRef = (uint)value;
					if (!deferredContainerRelationships.TryGetValue(childRef, out var actions))
					{
						deferredContainerRelationships[childRef] = actions = new List<Action<StateContainerData>>();
					}
					actions.Add(child => ReconcileChildContainer(containerData.Container, child, valueInfo, scope, frameId, stack));
				}
			}
		}

		/// <summary>
		/// For a bound collection whose members are mapped primitives, existing members (1-based
		/// GetMember) only take the load and type-load sequences of the entry at the same position.
		/// The loop runs to collection.Count, so members needs at least that many entries.
		/// Otherwise each member's container is appended in array order.
		/// </summary>
		public void AssignCollectionMembers(StateContainer parent, int fieldIndex, StateContainerData[] members, DependencyScope scope, long frameId, IValueStack stack)
		{
			var fieldInfo = _fieldSchemas[fieldIndex].ValueInfo;
			if (!(((IxbeLix.Runtime.Engine.State.Elements.CollectionElement)parent.GetElement(fieldInfo))
				.GetValue(scope, frameId, stack) is StateCollection collection))
				return;

			if (collection.IsBound && ((IContainerInfo)((ICollectionInfo)fieldInfo.DataType).MemberDataType).IsMappedPrimitiveCollectionMember)
			{
				var count = collection.Count;
				for (var i = 0; i < count; i++)
				{
					var member = collection.GetMember(i + 1);
					member.LoadSequence = (int)members[i].LoadSequence;
					member.TypeLoadSequence = (int)members[i].TypeLoadSequence;
				}
			}
			else
			{
				foreach (var member in members)
				{
					collection.Append(member.Container, scope, frameId, stack);
				}
			}
		}

		public string ContainerName => _containerName;

		public IContainerInfo ContainerInfo => _containerInfo;

		public uint Tag => _tag;

		/// <summary>
		/// Linear search by name returning the 0-based position used as fieldIndex elsewhere, or -1
		/// when no field has that name.
		/// </summary>
		public int GetFieldIndex(string fieldName)
		{
			for (var i = 0; i < _fieldSchemas.Length; i++)
			{
				if (_fieldSchemas[i].FieldName == fieldName)
					return i;
			}
			return -1;
		}
	}
}
