/*
 * Records how one named end point's state containers are written into, and rebuilt from, a
 * protobuf-style stream of numbered fields. The public constructor takes live containers and their
 * schemas for writing. ReadEndPoint builds an instance from the stream, and
 * CreateEndPointContainers then uses it to rebuild the containers. WriteEndPoint writes the name,
 * the serializer kind and the container load sequences, plus a bound-object payload for the
 * BinaryFormatter, XmlSerializer and DataContractSerializer kinds. Those load sequences are the
 * link that CreateEndPointContainers uses to match each payload with the StateContainerData entry
 * of the same load sequence.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Xml;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Utilities.ProtocolBuffers;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.State;

namespace IxbeLix.Runtime.Engine.State.Serialization.RuleSessionState
{
	/// <summary>
	/// An instance from the public constructor has only the write-side fields set, and one from
	/// ReadEndPoint has only the read-side fields set, so each instance suits only one direction.
	/// </summary>
	internal sealed class EndPointState
	{
		#region Fields

		private readonly string _name;
		private readonly EndPointSerializer _serializer;

		/// <summary>
		/// Containers that FindRoots marks as roots for the XML serializers; each root gets its own
		/// XML payload in WriteEndPoint.
		/// </summary>
		private readonly HashSet<StateContainer> _knownRoots;
		/// <summary>
		/// For the XML serializers this array lists the known roots first, so the order of the XML
		/// payloads matches the first load sequences written.
		/// </summary>
		private readonly (ContainerSchema_v11 schema, StateContainer state)[] _containers;

		/// <summary>
		/// Load sequences read from field 3, in the same order that WriteEndPoint wrote the
		/// containers.
		/// </summary>
		private readonly uint[] _loadSequences;
		/// <summary>
		/// Payloads read from field 4: a single object array for BinaryFormatter, or one XML
		/// document per root for the XML serializers.
		/// </summary>
		private readonly List<byte[]> _boundObjectBytes;

		#endregion

		#region Ctor

		public EndPointState(ISchemaEndPointXmlInfo endPointInfo, (ContainerSchema_v11 schema, StateContainer state)[] containers)
		{
			_name = endPointInfo.EndPointName;

			// Any repository serializer value not listed below, including
			// StateContainerXmlSerializer, falls back to StateContainerXmlSerializer.
			switch(endPointInfo.Serializer)
			{
				default:
					_serializer = EndPointSerializer.StateContainerXmlSerializer;
					break;
				case IxbeLix.Repository.Infos.ContainerSerializer.XmlSerializer:
					_serializer = EndPointSerializer.XmlSerializer;
					break;
				case IxbeLix.Repository.Infos.ContainerSerializer.DataContractSerializer:
					_serializer = EndPointSerializer.DataContractSerializer;
					break;
				case IxbeLix.Repository.Infos.ContainerSerializer.BinaryFormatter:
					_serializer = EndPointSerializer.BinaryFormatter;
					break;
			}

			_knownRoots = new HashSet<StateContainer>();

			switch(_serializer)
			{
				case EndPointSerializer.XmlSerializer:
				case EndPointSerializer.DataContractSerializer:
					// Serializing XML with known "roots" will avoid writing types as polymorphic types in XML.
					// Polymorphic serialization of containers with interface types causes the XmlSerializer 
					// to fail because it is asked to serialize interface types.
					var potentialKnownRoots = new HashSet<StateContainer>();
					foreach(var c in containers.Select(pair => pair.state))
					{
						c.FindRoots(potentialKnownRoots,_knownRoots);
					}
					// OrderByDescending on a bool puts roots first and keeps each group's input
					// order. For example, containers A (root), B and C (root) become A, C, B.
					_containers = containers.OrderByDescending(pair => _knownRoots.Contains(pair.state)).ToArray();
					break;
				default:
					_containers = containers;
					break;
			}
		}
		/// <summary>
		/// Used only by ReadEndPoint, so _knownRoots and _containers stay null here.
		/// </summary>
		private EndPointState(string name, EndPointSerializer serializer, uint[] loadSequences, List<byte[]> boundObjectBytes)
		{
			_name = name;
			_serializer = serializer;
			_loadSequences = loadSequences;
			_boundObjectBytes = boundObjectBytes;
		}

		#endregion

		#region Serialization

		/// <summary>
		/// Field layout: 1 is the name, 2 is the serializer kind, and 3 is a packed varint list of
		/// every container's load sequence. Field 4 is present only for the BinaryFormatter and XML
		/// serializer kinds.
		/// </summary>
		public void WriteEndPoint(Stream stream, DependencyScope scope, long frameId, IValueStack stack)
		{
			LengthDelimitedEncoder.WriteField(stream, 1u, _name);
			VarintEncoder.WriteField(stream, 2u, (byte)_serializer);
			switch(_serializer)
			{
				case EndPointSerializer.StateContainerXmlSerializer:
					using(var memory = new MemoryStream())
					{
						// Serialize load sequence to reconnect bytes to containers upon deserialization
						foreach(var container in _containers.Select(pair=>pair.state))
						{
							VarintEncoder.WriteValue(memory, (uint) container.LoadSequence);
						}
						LengthDelimitedEncoder.WriteField(stream, 3u, memory.ToArray());
					}
					break;
				case EndPointSerializer.BinaryFormatter:
					var graph = new List<Object>();
					using(var memory = new MemoryStream())
					{
						// Serialize load sequence to reconnect bytes to containers upon deserialization
						for(var index = 0; index < _containers.Length; index++)
						{
							var c = _containers[index].state;
							VarintEncoder.WriteValue(memory, (uint) c.LoadSequence);
							// Serialize boundValue if available and not a primitive collection member
							Object boundValue = (c.BoundValue != null && !c.ContainerInfo.IsMappedPrimitiveCollectionMember) ? c.BoundValue.Value : null;
							graph.Add(boundValue);
						}
						LengthDelimitedEncoder.WriteField(stream, 3u, memory.ToArray());
					}
					// Serialize the object graph after serializing load seqeuences
					var bf = BinaryFormatterUtility.GetBinaryFormatter();
					using(var memory = new MemoryStream())
					{
						// The whole graph is written as one array in a single field 4, so reading
						// expects exactly one such entry.
						bf.Serialize(memory, graph.ToArray());
						LengthDelimitedEncoder.WriteField(stream, 4u, memory.ToArray());
					}
					break;
				case EndPointSerializer.XmlSerializer:
				case EndPointSerializer.DataContractSerializer:
					using (var memory = new MemoryStream())
					{
						// Serialize load sequence to reconnect bytes to containers upon deserialization
						foreach(var container in _containers.Select(pair=>pair.state))
						{
							VarintEncoder.WriteValue(memory, (uint) container.LoadSequence);
						}
						LengthDelimitedEncoder.WriteField(stream, 3u, memory.ToArray());
					}
					var settings = new XmlWriterSettings {Encoding = Encoding.UTF8, Indent = false};
					// Only roots get a field 4 entry. Because roots were sorted first, the i-th
					// XML entry belongs to the i-th load sequence in field 3.
					foreach(var c in _containers.Where(pair=>_knownRoots.Contains(pair.state)).Select(pair=> pair.state))
					{
						using(var memory = new MemoryStream())
						{
							var writer = XmlWriter.Create(memory, settings);
							c.WriteXml(writer, null, scope, frameId, stack);
							writer.Flush();
							LengthDelimitedEncoder.WriteField(stream, 4u, memory.ToArray());
						}
					}
					break;
			}
		}
		/// <summary>
		/// Each container is buffered and written as a length-delimited field whose number is its
		/// schema's Tag.
		/// </summary>
		public void WriteStateContainers(Stream stream, bool includeTempState, DependencyScope scope, long frameId, IValueStack stack)
		{
			foreach(var (key,value) in _containers)
			{
				using (var memory = new MemoryStream())
				{
					key.WriteStateContainer(memory, value, includeTempState, scope, frameId, stack);
					LengthDelimitedEncoder.WriteField(stream, key.Tag, memory.ToArray());
				}
			}
		}
		#endregion

		#region Deserialization

		/// <summary>
		/// Deserializes an <see cref="EndPointState"/> from a <see cref="Stream"/> populated by <see cref="WriteEndPoint"/>.
		/// </summary>
		/// <param name="stream">The stream to deserialize from.</param>
		/// <param name="eos">The absolute position in the stream where this block's data ends.</param>
		/// <returns>An instance of <see cref="EndPointState"/> that can be used to create the end point's containers.</returns>
		public static EndPointState ReadEndPoint(Stream stream, long eos)
		{	
			var name = (String) null;
			var serializer = EndPointSerializer.StateContainerXmlSerializer;
			var boundObjectLoadSequences = new List<uint>();
			var boundObjectBytes = new List<byte[]>();
			uint field;
			WireType type;
			// Reads fields until eos. Any field left out keeps its default: a null name and the
			// StateContainerXmlSerializer kind.
			while(stream.CanRead && stream.Position < eos)
			{
				// If no field key can be read, the rest of the block up to eos is skipped.
				if(!stream.ReadFieldKey(out type,out field))
				{
					stream.SkipSection(eos);
					break;
				}
				switch(field)
				{
					case 1u:
						name = LengthDelimitedEncoder.ReadString(stream);
						break;
					case 2u:
						serializer = (EndPointSerializer) VarintEncoder.ReadUInt32(stream);
						break;
					case 3u:
						// The length prefix plus the position after reading it gives the absolute
						// end of the packed list. For example, a length of 3 read so that the
						// position is 10 gives an end of 13.
						var len = VarintEncoder.ReadUInt32(stream) + stream.Position;
						while(stream.CanRead && stream.Position < len)
						{
							boundObjectLoadSequences.Add(VarintEncoder.ReadUInt32(stream));
						}
						break;
					case 4u:
						// Field 4 may repeat, once for each XML root, so the entries are collected
						// in order.
						boundObjectBytes.Add(LengthDelimitedEncoder.ReadBytes(stream));
						break;
				}
			}
			return new EndPointState(name, serializer, boundObjectLoadSequences.ToArray(), boundObjectBytes);
		}

		/// <summary>
		/// Creates the state containers of this end point.
		/// </summary>
		public void CreateEndPointContainers(DependencyScope scope, long frameId, IValueStack stack, Dictionary<uint, StateContainerData> containerLoadSequences, Dictionary<uint,List<Action<StateContainerData>>> deferredStateContainerRelationships)
		{
			// Entries for this end point's own load sequences, keyed by load sequence; only the
			// XML path uses them.
			var rootContainers = containerLoadSequences.Values.Where(data => _loadSequences.Contains(data.LoadSequence)) .ToDictionary(data => data.LoadSequence,data=>data);
			switch(_serializer)
			{
				case EndPointSerializer.StateContainerXmlSerializer:
					// Load sequences that have no captured data are skipped without creating a
					// container.
					foreach(var loadSequence in _loadSequences)
					{
						if(containerLoadSequences.TryGetValue(loadSequence, out var data))
						{
							var container = data.Schema.CreateStateContainer(scope, frameId, stack, false, data.Values, null);
							container.LoadSequence = (int) data.LoadSequence;
							container.TypeLoadSequence = (int) data.TypeLoadSequence;
							data.Container = container;
							data.Schema.CreateDeferredChildRelationships(data, deferredStateContainerRelationships, scope, frameId, stack);
						}
					}
					break;
				case EndPointSerializer.BinaryFormatter:
					// Without a graph, no containers are created for this end point.
					if(_boundObjectBytes != null && _boundObjectBytes.Count > 0 && _boundObjectBytes[0] != null)
					{
						object[] graphNodes = null;
						var bf = new BinaryFormatter();
						using (var objectStream = new MemoryStream(_boundObjectBytes[0]))
						{
							// Deserialization runs through
							// TypeUtils.InvokeWithRegisteredAssemblyHandler.
							TypeUtils.InvokeWithRegisteredAssemblyHandler(()=>
							{
								graphNodes = (Object[])bf.Deserialize(objectStream);
							});
						}
						for(var index = 0; index < _loadSequences.Length; index++)
						{
							// Mapped primitive collection members are skipped; their graph slots
							// were written as null.
							if(containerLoadSequences.TryGetValue(_loadSequences[index], out var data) && !data.Schema.ContainerInfo.IsMappedPrimitiveCollectionMember)
							{
								var container =  data.Schema.CreateStateContainer(scope, frameId, stack, false, data.Values, graphNodes[index]);
								container.LoadSequence = (int) data.LoadSequence;
								container.TypeLoadSequence = (int) data.TypeLoadSequence;
								data.Container = container;
								data.Schema.CreateDeferredChildRelationships(data, deferredStateContainerRelationships, scope, frameId, stack);
							}
						}
					}
					break;
				case EndPointSerializer.XmlSerializer:
				case EndPointSerializer.DataContractSerializer:
					if (_boundObjectBytes != null && _boundObjectBytes.Count > 0)
					{
						var remainingContainersById = new Dictionary<uint, StateContainerData>();
						// Index i pairs the i-th XML payload with the i-th load sequence, which
						// relies on the roots-first write order. In the earlier example, payload 0
						// belongs to A and payload 1 to C.
						for(var index = 0; index < _boundObjectBytes.Count; index++)
						{
							if(containerLoadSequences.TryGetValue(_loadSequences[index], out var data))
							{
								StateContainer container;
								using(var memoryStream = new MemoryStream(_boundObjectBytes[index]))
								{
									container = data.Schema.CreateStateContainer(scope, frameId, stack, data.Values, XmlReader.Create(memoryStream));
								}
								container.LoadSequence = (int) data.LoadSequence;
								container.TypeLoadSequence = (int) data.TypeLoadSequence;
								data.Container = container;
								// Every container created here waits for its hierarchical
								// relationships to be reconciled below.
								remainingContainersById[data.LoadSequence]=data;
							}
						}

						// Nothing in this method removes entries, so the loop ends only when the
						// reconcile calls have emptied the dictionary.
						while (remainingContainersById.Count > 0)
						{
							// A snapshot is iterated so that the reconcile call can change the
							// dictionary during the pass.
							foreach(var data in remainingContainersById.ToArray().Select(pair=> pair.Value))
							{
								data.Schema.ReconcileIntraSchemaHierarchicalRelationships(data,rootContainers,remainingContainersById,deferredStateContainerRelationships,scope,frameId,stack);
							}
						}
					}
					break;
			}
		}

		#endregion
	}
}
