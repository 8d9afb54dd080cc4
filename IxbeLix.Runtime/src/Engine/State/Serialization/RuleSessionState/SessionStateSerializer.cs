/*
 * Converts rule session state to and from a tagged binary test scenario stream, and spots legacy
 * XML scenarios only so it can report their version. Serialize refreshes state, then writes a
 * version 11 schema followed by the session state. Deserialize peeks a fixed-size header to choose
 * the version 10 or version 11 reader, then reads the schema and the state in that same order. If
 * the peeked bytes are not a binary header, UnionStream replays them ahead of the remaining input
 * so an XmlReader sees the whole document. ContainerSchema_v10 reads each container's fields into
 * a new container, but it defers links to child containers: callbacks are keyed by child id, and
 * collection members are gathered into CollectionMemberRelationship objects to be appended later
 * through AssignCollectionMembers.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Utilities.ProtocolBuffers;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.State;

namespace IxbeLix.Runtime.Engine.State.Serialization.RuleSessionState {
    /// <summary>
    /// Entry points and version detection for test scenario streams, plus the '$Member'/'.Member'
    /// container name mapping shared by the schema readers and writers.
    /// </summary>
    internal static class SessionStateSerializer {
        /// <summary>
        /// Serialize always writes through TestScenarioSchema_v11, which matches this value.
        /// </summary>
        public const byte CurrentVersion = 11;
        /// <summary>
        /// Deserialize hands a version equal to this value to the v10 reader, and any other version
        /// that gets past its check to the v11 reader.
        /// </summary>
        public const byte FirstNonXmlVersion = 10;
        public const string TestScenarioHeader = "IxbeLixTestScenario";

        /// <summary>
        /// Returns the RuntimeSchemaVersion attribute of the root element, but only when the root
        /// is named RuleSessionState and the attribute parses as a uint; otherwise it returns 0.
        /// </summary>
        private static uint FindLegacyXmlTestScenarioSchemaVersion(Stream stream) {
            using (var xrValidated = XmlReader.Create(stream)) {
                xrValidated.MoveToContent();
                uint legacyXmlVersion;
                if (xrValidated.LocalName == "RuleSessionState" && uint.TryParse(xrValidated.GetAttribute("RuntimeSchemaVersion"), out legacyXmlVersion))
                    return legacyXmlVersion;
            }

            return 0;
        }

        /// <summary>
        /// Returns true with the version when the binary header is present. Returns false with
        /// version 0 on a short read, or false with the legacy version and a replay stream for
        /// legacy XML. Throws in every other case.
        /// </summary>
        private static bool ReadTestScenarioVersion(Stream stream, out Stream xmlStream, out uint version) {
            // The total is 1 key byte, 1 length byte and 19 bytes of TestScenarioHeader. This
            // relies on the header staying 19 characters long, so that its length fits in a single
            // varint byte.
            const int headerLength = 21;
            // reading based on test scenario header serialized memory stream write
            // (1 << 3) | 2 ==> fieldnumber 1, wiretype string
            // TestScenarioHeader string value length, TestScenarioHeader
            // (2 << 3) | 0 ==> fieldnumber 2, wiretype 0
            // N, uint value

            // here, header length was hard coded to the expected length of the header:
            // 1 key
            // 1 header length
            // 19 header string
            byte[] headerBytes = new byte[headerLength];
            // Keeps the peeked bytes so they can be replayed through UnionStream if the input
            // turns out to be XML.
            var firstStream = new MemoryStream(headerBytes.Length);
            // A stream that yields fewer than 21 bytes from this one Read returns false with
            // version 0, which Deserialize then rejects with the XML-based message showing version
            // '0'.
            int read = stream.Read(headerBytes, 0, headerLength);
            xmlStream = null;
            if (read != headerLength) {
                version = 0;
                return false;
            }

            firstStream.Write(headerBytes, 0, read);

            // Rewind to the beginning of the memory stream
            firstStream.Position = 0;
            
            WireType wt = default;
            uint keyType = default;
            // The first byte must decode to field 1 with the length-delimited wire type, which is
            // key byte 10.
            bool firstBytes = firstStream.ReadFieldKey(out wt, out keyType) && keyType == 1 && wt == WireType.LengthDelimited;
            // The string is read even when the key check failed, so header holds whatever those
            // bytes decode to, and that text appears in the error below.
            string header = LengthDelimitedEncoder.ReadString(firstStream);
            if (!firstBytes || header != TestScenarioHeader) {
                //try rewinding to the beginning of the memory stream
                firstStream.Position = 0;

                //we have a non-testscenario file, so we're going to give the legacy version a shot.
                var unionStream = new UnionStream(firstStream, stream);
                    
                // A root element other than RuleSessionState, or a missing or non-numeric
                // attribute, gives 0 and leads to the exception below.
                version = FindLegacyXmlTestScenarioSchemaVersion(unionStream);
                if (version > 0) {
                    // Deserialize gets false plus the legacy version and uses that version in its
                    // rejection message.
                    xmlStream = unionStream;
                    return false;
                }
                throw new RuleException(
                    $"Invalid TestScenario: Expecting header '{TestScenarioHeader}', but found '{header}'.");
            }
            
            WireType testScenarioVersionKeyTypeWireType = default;
            uint testScenarioVersionKeyType = default;
            // Reads from the original stream, not the memory copy, because the 21 header bytes are
            // already consumed; the next key must be field 2 with the varint wire type.
            if (!stream.ReadFieldKey(out testScenarioVersionKeyTypeWireType, out testScenarioVersionKeyType) || testScenarioVersionKeyTypeWireType != WireType.Varint || testScenarioVersionKeyType != 2) {
                throw new RuleException("Invalid TestScenario: Unable to find TestScenario version.");
            }            
            // The schema for this version begins right after this varint, so Deserialize can keep
            // reading from the same stream.
            version = VarintEncoder.ReadUInt32(stream);
            return true;
        }

        /// <summary>
        /// State is refreshed before writing so the written values are current. The schema must be
        /// written before the session state because Deserialize reads them in that order from one
        /// stream.
        /// </summary>
        public static void Serialize(Stream output, DependencyScope scope, long frameId, IValueStack stack, string rootTestElementId, bool includeTempFieldsAndRuleSetActivations) {
            StateRefresh.RefreshAll(scope, frameId, stack);
            // The flag only chooses the feature set; the schema class is version 11 either way.
            var features = includeTempFieldsAndRuleSetActivations ? TestScenarioFeatures.TempState : TestScenarioFeatures.scenario2018;
            ITestScenarioSchema testSchema = new TestScenarioSchema_v11(scope,  frameId, features);
            testSchema.WriteSchema(output);
            testSchema.WriteSessionState(output, rootTestElementId);
        }

        /// <summary>
        /// Returns the root test element id that was stored with the state. Every failure path
        /// throws a RuleException instead of returning null.
        /// </summary>
        public static string Deserialize(Stream input, DependencyScope scope, long frameId) {
            uint testScenarioSchemaVersion;

            ITestScenarioSchema testScenarioSchema;
            string rootTestElementId;
            Stream xmlStream;

            // Proceeds when the binary header was found, or when a version of at least 10 came
            // back without it; versions below 10 reach the throw below.
            if (ReadTestScenarioVersion(input, out xmlStream, out testScenarioSchemaVersion) || testScenarioSchemaVersion >= FirstNonXmlVersion) {
                if (testScenarioSchemaVersion == FirstNonXmlVersion) {
                    if (!TestScenarioSchema_v10.TryReadSchema(input, scope, frameId, out testScenarioSchema)) {
                        throw new RuleException("Error loading test scenario: Invalid schema.");
                    }
                }
                else {
                    if (!TestScenarioSchema_v11.TryReadSchema(input, scope, frameId, out testScenarioSchema)) {
                        throw new RuleException("Error loading test scenario: Invalid schema.");
                    }
                }
            } else {
                throw new RuleException($"Unable to load XML based .testscenario files. Found testscenario schema version '{testScenarioSchemaVersion}'.");
            }

            // The session state follows the schema directly, so it is read from the position where
            // TryReadSchema stopped.
            if (!testScenarioSchema.TryReadSessionState(input, out rootTestElementId)) {
                throw new RuleException("Error loading test scenario: Invalid state.");
            }

            return rootTestElementId;
        }

        // these methods handle the change from '.' -> '$' for member container names:
        public static string ConvertContainerNameForSerialization(string containerName) {
            // For example, "Order$Member" is written as "Order.Member". Every occurrence in the
            // name is replaced.
            return containerName.Replace("$Member", ".Member");
        }

        public static string ConvertDeserializedContainerName(string containerName) {
            // The reverse mapping: "Order.Member" read back becomes "Order$Member".
            return containerName.Replace(".Member", "$Member");
        }
    }

    /// <summary>
    /// A read-only, forward-only stream that returns the memory copy first and then the rest of the
    /// original input. _current moves from the first stream to the last one once, and never moves
    /// back.
    /// </summary>
    internal sealed class UnionStream : Stream {
        // When a testscenario doesn't exist in new format, it is assumed that the stream is the legacy xml format instead.
        // We peek at the initial bytes of the stream to determine this.
        // unfortunately, one cannot unpeek, so the first 20 bytes cannot be read by the XmlReader.
        // We mitigate this by simulating an unpeek: by copying those bytes to memory, then chaining the Streams together.
        private readonly MemoryStream _firstStream;
        /// <summary>
        /// The original input. Its position should already be just past the peeked bytes, so that
        /// no seek is needed when reading switches over to it.
        /// </summary>
        private readonly Stream _lastStream;
        private Stream _current;
        /// <summary>
        /// Reports Position from whichever stream is currently being read. When the input started
        /// at offset 0, the memory offsets 0–20 and the input offsets from 21 on line up as one
        /// continuous position.
        /// </summary>
        private Func<long> getPosition;
        public UnionStream(MemoryStream firstStream, Stream lastStream) {
            _firstStream = firstStream;
            _lastStream = lastStream;
            _current = _firstStream;
            getPosition = () => _firstStream.Position;
        }
        public override bool CanRead => _current.CanRead;
        public override bool CanSeek => _current.CanSeek;
        public override bool CanWrite => _current.CanWrite;
        public override void Flush() => _current.Flush();
        public override long Length => _firstStream.Length + _lastStream.Length;
        /// <summary>
        /// Values below the memory length move within the copy; larger values are set as absolute
        /// positions on the input. The stream used by Read is left unchanged.
        /// </summary>
        public override long Position {
            get => getPosition();
            set {
                if (value < _firstStream.Length) {
                    _firstStream.Position = value;
                    getPosition = () => _firstStream.Position;
                } else {
                    _lastStream.Position = value;
                    getPosition = () => _lastStream.Position;
                }
            }
        }
        /// <summary>
        /// Example: with 21 buffered bytes at position 0 and count 4096, the 21 bytes are copied,
        /// then up to 4075 more come from the input, and _current switches to it. With count 10,
        /// only 10 bytes come from memory.
        /// </summary>
        public override int Read(byte[] buffer,
                                int offset,
                                int count) {
            if (_current == _firstStream) {
                var read = 0;
                // Uses >= so that a request for exactly the remaining bytes also switches over;
                // the following input Read may then return 0.
                if (count >= _firstStream.Length - _firstStream.Position) {
                    read = _firstStream.Read(buffer, offset, (int)(_firstStream.Length- _firstStream.Position));

                    // Seeks only when the input is not already at the end of the peeked bytes, so
                    // a non-seekable input works when it sits at offset 21.
                    if (_lastStream.Position != _firstStream.Length) {
                        _lastStream.Position =  _firstStream.Length;
                    }
                    getPosition = () => _lastStream.Position;

                    read += _lastStream.Read(buffer, offset + read, count - read);
                    _current = _lastStream;
                } else {
                    read += _firstStream.Read(buffer, offset, count);
                }
                
                return read;
            }
            return _lastStream.Read(buffer, offset, count);
        }
        /// <summary>
        /// The stream is only read forward by XmlReader, so seeking is not supported.
        /// </summary>
        public override long Seek(long offset,
                                SeekOrigin origin) {
            throw new NotImplementedException("Cannot Seek() on a UnionStream.");
        }
        public override void SetLength(long value) {
            throw new NotImplementedException("Cannot SetLength() on a UnionStream.");
        }
        public override void Write(byte[] buffer,
                                int offset,
                                int count) {
            throw new NotImplementedException("Cannot Write() to a UnionStream.");
        }
    }

    /// <summary>
    /// Holds one parent container's collection children, indexed by field index and then by stored
    /// position. The children are filled in by deferred callbacks and appended later through
    /// Schema.AssignCollectionMembers.
    /// </summary>
    internal sealed class CollectionMemberRelationship {
        public readonly ContainerSchema_v10 Schema;
        public readonly StateContainer ParentContainer;
        /// <summary>
        /// An entry stays null when its field is not a collection or when none of its member ids
        /// was resolved.
        /// </summary>
        public readonly StateContainer[][] MemberSets;

        public CollectionMemberRelationship(ContainerSchema_v10 schema, StateContainer parentContainer, StateContainer[][] memberSets) {
            Schema = schema;
            ParentContainer = parentContainer;
            MemberSets = memberSets;
        }
    }

    /// <summary>
    /// Describes one container type in the stream. Field tags run 1..N in field order, N+1 holds
    /// the load sequence, N+2 the type load sequence, and N+3 the bound object XML when present.
    /// </summary>
    internal sealed class ContainerSchema_v10 {
        private readonly uint _tag;
        private readonly string _containerName;
        /// <summary>
        /// Set only by the info-based constructor; schemas built by ReadSchema leave it null.
        /// </summary>
        private readonly System.Collections.Generic.IEnumerable<StateContainer> _stateContainers;
        private readonly FieldSchema[] _fieldSchemas;
        private readonly uint _loadSequenceTag;
        private readonly uint _typeLoadSequenceTag;
        private readonly uint _boundObjectTag;
        /// <summary>
        /// Not readonly because AlignSchemaWithInfos replaces it; a null value makes
        /// ReadStateContainer skip containers of this type.
        /// </summary>
        private IContainerInfo _containerInfo;

        /// <summary>
        /// Sets only single-valued fields; children of collection fields are added through
        /// AssignCollectionMembers instead.
        /// </summary>
        private static void ReconcileChildContainer(StateContainer parent, StateContainer child, DependencyScope scope, long frameId, IValueStack stack, FieldSchema fieldSchema) {
            if (!fieldSchema.ValueInfo.IsCollection)
                parent.GetElement(fieldSchema.ValueInfo).SetValue(child, scope, frameId, stack);
        }

        /// <summary>
        /// Appends members in stored order for each field index that has a set. A field whose
        /// current value is not a StateCollection is skipped.
        /// </summary>
        public void AssignCollectionMembers(StateContainer parent, StateContainer[][] memberSets, DependencyScope scope, long frameId, IValueStack stack) {
            for (var i = 0; i < memberSets.Length; i++) {
                if (memberSets[i] != null) {
                    var valueInfo = _fieldSchemas[i].ValueInfo;

                    if (!(parent.GetElement(valueInfo).GetValue(scope, frameId, stack) is StateCollection collection))
                        continue;
                    foreach (var member in memberSets[i]) {
                        collection.Append(member, scope, frameId, stack);
                    }
                }
            }
        }

        /// <summary>
        /// Example: three fields get tags 1–3, the load sequence gets 4, the type load sequence
        /// gets 5, and the bound object gets 6 only for object-bound containers; otherwise it stays
        /// 0 and is never written.
        /// </summary>
        public ContainerSchema_v10(uint tag, IContainerInfo containerInfo,
            System.Collections.Generic.IEnumerable<StateContainer> containers) {
            _tag = tag;
            _containerInfo = containerInfo;
            _containerName = containerInfo.Name;
            _stateContainers = containers;
            // Independent rule sets take their fields from the first rule set's parameters.
            // Otherwise, OrderBy puts non-collection fields before collection fields (false sorts
            // before true) and keeps their relative order.
            _fieldSchemas = containerInfo.IsIndependentRuleSet
                ? containerInfo.RuleSets.First().Parameters.Select((IRuleSetParameterInfo parameter, int index) => new FieldSchema((uint)(index + 1), parameter)).ToArray()
                : containerInfo.Fields.OrderBy(@field => @field.IsCollection).Select((IFieldInfo @field, int index) => new FieldSchema((uint)(index + 1), @field)).ToArray();
            var currTag = (uint)_fieldSchemas.Length;
            _loadSequenceTag = ++currTag;
            _typeLoadSequenceTag = ++currTag;
            if (containerInfo.IsObjectBound) {
                _boundObjectTag = ++currTag;
            }
        }

        /// <summary>
        /// Used by ReadSchema; the tags are passed in already derived from the field count.
        /// </summary>
        public ContainerSchema_v10(uint tag, uint loadSequenceTag, uint containerTypeLoadSequenceTag, uint boundObjectTag, string containerName, FieldSchema[] fields) {
            _tag = tag;
            _containerName = containerName;
            _fieldSchemas = fields;
            _loadSequenceTag = loadSequenceTag;
            _typeLoadSequenceTag = containerTypeLoadSequenceTag;
            _boundObjectTag = boundObjectTag;
        }

        /// <summary>
        /// Matches each field to a container value by name. A field with no value of the same name
        /// gets null, and a null info detaches the whole schema.
        /// </summary>
        public void AlignSchemaWithInfos(IContainerInfo containerInfo) {
            _containerInfo = containerInfo;
            if (containerInfo == null) {
                return;
            }
            foreach (var fieldSchema in _fieldSchemas) {
                var valueInfo = containerInfo.Values.FirstOrDefault(info => info.Name == fieldSchema.FieldName);
                fieldSchema.AlignSchemaWithInfos(valueInfo);
            }
        }

        /// <summary>
        /// Layout: field 1 is the tag, field 2 is the container name in '.Member' form, and each
        /// field schema is a repeated field 3.
        /// </summary>
        public void WriteSchema(Stream stream) {
            VarintEncoder.WriteField(stream, 1, _tag);
            LengthDelimitedEncoder.WriteField(stream, 2, SessionStateSerializer.ConvertContainerNameForSerialization(_containerName));
            foreach (FieldSchema fieldSchema in _fieldSchemas) {
                //write in a sub-stream to determine length, so we only have to skip data we don't recognize later
                var memoryStream = new MemoryStream();
                fieldSchema.WriteSchema(memoryStream);
                LengthDelimitedEncoder.WriteField(stream, 3, memoryStream.ToArray());
            }
        }

        /// <summary>
        /// Reads key/value pairs until sectionLength bytes are consumed. The three trailing tags
        /// are derived from the field count, e.g. 3 fields give 4, 5 and 6, which matches the
        /// writer's numbering.
        /// </summary>
        public static ContainerSchema_v10 ReadSchema(Stream stream, uint sectionLength) {
            uint tag = 0;
            string containerName = null;
            var fieldSchemaList = new System.Collections.Generic.List<FieldSchema>();
            // The section end is an absolute position, so the stream must report Position.
            var endOfSection = stream.Position + sectionLength;
            WireType wireType = default;
            uint keyType = default;
            while (stream.CanRead && stream.Position < endOfSection) {
                // An unreadable key causes the rest of the section to be skipped.
                if (!stream.ReadFieldKey(out wireType, out keyType)) {
                    stream.SkipSection(endOfSection);
                    break;
                }
                switch (keyType) {
                    //case 1: the container tag as a uint.
                    case 1: tag = VarintEncoder.ReadUInt32(stream); break;
                    //case 2: "ContainerName" like "FooContainer$Member" represented as a string.
                    case 2: containerName = SessionStateSerializer.ConvertDeserializedContainerName(LengthDelimitedEncoder.ReadString(stream)); break;
                    //case 3: "fields"  encoded as an embedded message that begins as fieldNumber 1: tag.
                    case 3: // FieldSchema
                        var length = LengthDelimitedEncoder.ReadFieldLength(stream);
                        // Empty field entries, and entries the FieldSchema reader rejects, are not
                        // added.
                        if (length > 0) {
                            var fs = FieldSchema.ReadSchema(stream, length);
                            if (fs != null)
                                fieldSchemaList.Add(fs);
                        }
                        break;
                    default: wireType.SkipTag(stream, keyType); continue;
                }
            }
            // Both a non-zero tag and a name are required. Otherwise the stream moves to the
            // section end and null is returned, so the caller can continue with the next section.
            if (tag > 0 && containerName != null) {
                var currTag = (uint) fieldSchemaList.Count;
                return new ContainerSchema_v10(tag, ++currTag, ++currTag, ++currTag, containerName, fieldSchemaList.ToArray());
            }
            stream.Position = endOfSection;
            return null;
        }

        /// <summary>
        /// Writes the field values first, then the two load sequences, and finally the optional
        /// bound object XML, each under the tags set up in the constructor.
        /// </summary>
        public void WriteStateContainer(Stream stream, DependencyScope scope, long frameId, IValueStack stack, StateContainer container, bool includeTempState) {
            // The bound object is written only when this schema has a bound object tag and the
            // container's bound value uses an authored bound type.
            var writeBoundObject = _boundObjectTag > 0 && container.BoundValue != null &&
                                   container.BoundValue.UsesAuthoredBoundType;
            // Temp fields are dropped unless includeTempState is set, and they are also dropped
            // whenever the bound object is written.
            foreach (var field in includeTempState ? _fieldSchemas : _fieldSchemas.Where(field=>!field.ValueInfo.IsMarkedAsTempField)) {
                if (writeBoundObject && field.ValueInfo.IsMarkedAsTempField) {
                    continue;
                }
                field.WriteFieldValue(stream, container, scope, frameId, stack);
            }
            // The int sequences are cast to uint. The reader treats a zero in either one as a
            // container that was not stored.
            VarintEncoder.WriteField(stream, _loadSequenceTag, (uint)container.LoadSequence);
            VarintEncoder.WriteField(stream, _typeLoadSequenceTag, (uint)container.TypeLoadSequence);

            if (!writeBoundObject) return;
            // The bound value is written as XML and wrapped as a single length-delimited field.
            using (var boundObjectStream = new MemoryStream()) {
                var xmlWriter = XmlWriter.Create(boundObjectStream);
                container.WriteXml(xmlWriter, null, scope, frameId, stack);
                // Flushing puts the XML bytes into the memory stream before ToArray copies them.
                xmlWriter.Flush();
                LengthDelimitedEncoder.WriteField(stream, _boundObjectTag, boundObjectStream.ToArray());
            }
        }

        /// <summary>
        /// Builds one container from containerLength bytes. Links to children are added to the two
        /// deferred collections rather than resolved here, because a child may appear later in the
        /// stream.
        /// </summary>
        public StateContainer ReadStateContainer(Stream stream, DependencyScope scope, long frameId, IValueStack stack, System.Collections.Generic.Dictionary<uint, System.Collections.Generic.List<Action<StateContainer>>> deferredContainerRelationships, System.Collections.Generic.List<CollectionMemberRelationship> deferredCollectionMemberRelationships, uint containerLength) {
            var endOfSection = stream.Position + containerLength;
            // Without aligned info, the container's bytes are skipped and null is returned.
            if (_containerInfo == null) {
                stream.SkipSection(endOfSection);
                return null;
            }

            var loadSequence = (uint)0;
            var containerTypeLoadSequence = (uint)0;
            byte[] boundObject = null;

            // Holds one slot per field, indexed by field number minus 1.
            var storedValues = new object[_fieldSchemas.Length];

            uint fieldNumber = default;
            WireType wireType = default;
            while (stream.CanRead && stream.Position < endOfSection) {
                if (!stream.ReadFieldKey(out wireType, out fieldNumber)) {
                    stream.SkipSection(endOfSection);
                    break;
                }
                // Field numbers 1..N are positional. Inactive fields and unknown or mistyped tags
                // are skipped by wire type.
                if (fieldNumber > 0 && fieldNumber <= _fieldSchemas.Length) {
                    var fieldSchema = _fieldSchemas[fieldNumber - 1];
                    if (fieldSchema.IsActive)
                        fieldSchema.ReadFieldValue(stream, storedValues, fieldNumber - 1);
                    else
                        wireType.SkipTag(stream, fieldNumber);
                }
                else if (fieldNumber == _loadSequenceTag && wireType == WireType.Varint)
                    loadSequence = VarintEncoder.ReadUInt32(stream);
                else if (fieldNumber == _typeLoadSequenceTag && wireType == WireType.Varint)
                    containerTypeLoadSequence = VarintEncoder.ReadUInt32(stream);
                else if (fieldNumber == _boundObjectTag && wireType == WireType.LengthDelimited)
                    boundObject = LengthDelimitedEncoder.ReadBytes(stream);
                else
                    wireType.SkipTag(stream, fieldNumber);
            }

            // Both sequences must be non-zero. For example, a container stored without tag N+2
            // yields null.
            if (loadSequence > 0 && containerTypeLoadSequence > 0) {
                var container = scope.Engine.SessionState.CreateContainer(_containerInfo, scope, frameId, EntityOrigin.Internal, null, null, false, false, createdByScopeId: scope.ScopeId);
                container.LoadSequence = (int)loadSequence;
                container.TypeLoadSequence = (int)containerTypeLoadSequence;

                // The bound object XML is applied before the field values, so fields read from the
                // stream are set afterwards.
                if (boundObject != null) {
                    using (var valueReader = XmlReader.Create(new MemoryStream(boundObject))) {
                        container.ReadXml(valueReader, EntityOrigin.RootSDK, scope, frameId, stack);
                    }
                }

                // This one object is shared by all collection callbacks registered below.
                var collectionMembers = new CollectionMemberRelationship(this, container, new StateContainer[_fieldSchemas.Length][]);

                for (var fieldIndex = 0; fieldIndex < _fieldSchemas.Length; fieldIndex++) {
                    var fieldSchema = _fieldSchemas[fieldIndex];

                    var value = storedValues[fieldIndex];
                    // Skips fields with no stored value and fields that found no matching info
                    // during alignment.
                    if (value == null || fieldSchema.ValueInfo == null)
                        continue;

                    // Container fields hold child container ids rather than values: a single id,
                    // or a sequence of ids for collections.
                    if (fieldSchema.IxbeLixType == IxbeLixDataType.CONTAINER) {
                        // We're dealing with a child concept of this current container.  Hook up a modification
                        // event that will populate the value -- either as a single container property, or as
                        // an element in a collection.

                        var containerId = fieldSchema.ValueInfo.IsCollection
                            ? ((System.Collections.Generic.IEnumerable<uint>)value).ToArray()
                            : new[] { (uint)value };

                        for (var vIndex = 0; vIndex < containerId.Length; vIndex++) {
                            var childContainerId = containerId[vIndex];

                            // Callbacks are kept in lists keyed by child id, so several parents
                            // can wait on the same child.
                            if (!deferredContainerRelationships.TryGetValue(childContainerId, out var callbacksForId))
                                deferredContainerRelationships[childContainerId] = callbacksForId = new System.Collections.Generic.List<Action<StateContainer>>();

                            // If relating to a collection, track the relationship containerId + vIndex so that the
                            // collection can be populated in the order originally loaded.

                            if (fieldSchema.ValueInfo.IsCollection) {
                                // Copies the loop indexes so each closure keeps its own field and
                                // position.
                                var fIndex = fieldIndex;
                                var vIdx = vIndex;
                                callbacksForId.Add(child => {
                                    var memberSet = collectionMembers.MemberSets[fIndex];
                                    if (memberSet == null) {
                                        // The set is sized to the id count so each child lands in
                                        // its stored position; for example, ids [7, 3] put child 7
                                        // at slot 0 and child 3 at slot 1.
                                        collectionMembers.MemberSets[fIndex] = memberSet = new StateContainer[containerId.Length];
                                    }
                                    memberSet[vIdx] = child;
                                });
                            }
                            else {
                                // A single-valued child is assigned directly once it is resolved.
                                callbacksForId.Add(child => ReconcileChildContainer(container, child, scope, frameId, stack, fieldSchema));
                            }
                        }
                    }
                    else {
                        container.GetElement(fieldSchema.ValueInfo).SetValue(value, scope, frameId, stack);
                        // A calculated field also has its working memory reset at the session's
                        // next reset checkpoint, after its value has been set.
                        if (fieldSchema.ValueInfo.IsCalculatedField) {
                            container.GetElement(fieldSchema.ValueInfo).ResetWorkingMemory(false,
                                container.SessionState.NextResetCheckpoint(),
                                scope, frameId);
                        }
                    }
                }

                // Added for every loaded container, even one with no collection fields, whose
                // member sets then stay null.
                deferredCollectionMemberRelationships.Add(collectionMembers);
                // Assigned again after the fields and the bound XML have been applied, so the
                // container ends up with the load sequence read from the stream.
                container.LoadSequence = (int)loadSequence;

                return container;
            }

            return null;
        }

        public uint Tag {
            get {
                return _tag;
            }
        }
        public string ContainerName {
            get {
                return _containerName;
            }
        }
        /// <summary>
        /// Null for schemas built by ReadSchema.
        /// </summary>
        public System.Collections.Generic.IEnumerable<StateContainer> StateContainers {
            get {
                return _stateContainers;
            }
        }
    }
}
