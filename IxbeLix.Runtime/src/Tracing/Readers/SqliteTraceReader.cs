using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using IxbeLix.Common.Instrumentation;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Platforms;
using IxbeLix.Runtime.Engine.Instrumentation.Tracing;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;
using IxbeLix.Runtime.Tracing.Writers;

namespace IxbeLix.Runtime.Tracing.Readers
{
    /// <summary>
    /// Reads an execution trace back from the SQLite database written by the <see cref="SqliteTraceWriter"/>.
    /// Frames, aspects and events are queried from the file on demand; nothing but the instrumentation
    /// type map is held in memory.
    /// </summary>
    internal sealed class SqliteTraceReader : IExecutionTrace, ITraceFrameNavigator, ITraceEventReader, ITraceEventNavigator
    {
        private const string TraceXmlNamespaceUri = "http://schemas.vendor.example/XmlSchema/Schema";
        private const string QueryVersion = "SELECT Version FROM CONFIG;";
        private const string QueryEventStateIds = "SELECT F.ContainerId, F.InfoId, E.StateIdentifier FROM [EVENT] E JOIN FRAME F ON F.FrameId = E.EventFrameId WHERE E.StateIdentifier IS NOT NULL;";
        private const string QueryElementIds = "SELECT F.ContainerId, F.InfoId, A.AspectValue FROM ASPECT A JOIN FRAME F ON F.FrameId = A.FrameId WHERE A.AspectName = @0 AND A.AspectValue IS NOT NULL;";

        private static readonly TraceEventAttribute[] EmptyAttributeArray = new TraceEventAttribute[0];
        private static readonly TraceEventEvaluation[] EmptyEvaluationArray = new TraceEventEvaluation[0];

        private readonly string _dbPath;
        private readonly bool _deleteFileOnDispose;
        private readonly Lazy<IInfoResolver> _resolver;
        private readonly Lazy<RuleApplicationDef> _ruleAppDef;
        private readonly Lazy<Dictionary<int, InstrumentationType>> _instrumentationTypes;
        private readonly Lazy<Dictionary<Tuple<Guid, int>, string>> _storedStateIds;
        private SQLiteConnection _connection;

        /// <summary>
        /// Reads a trace file saved on its own. The rule application def stored in the file is
        /// compiled when the frames first need a resolver; no session state exists for a saved
        /// trace, so state container names resolve to empty strings, and state ids are those the
        /// file stores.
        /// </summary>
        public SqliteTraceReader(FileInfo traceFile, bool deleteFileOnDispose)
            : this(GetConnectionString(traceFile), null, deleteFileOnDispose)
        {
        }

        /// <summary>
        /// Reads a trace file with the resolver of the session that wrote it.
        /// </summary>
        public SqliteTraceReader(FileInfo traceFile, IInfoResolver resolver, bool deleteFileOnDispose)
            : this(GetConnectionString(traceFile), resolver, deleteFileOnDispose)
        {
        }

        /// <summary>
        /// Reads the trace the writer is still working on; the file is left in place.
        /// </summary>
        public SqliteTraceReader(string connectionString, IInfoResolver resolver)
            : this(connectionString, resolver, false)
        {
        }

        /// <summary>
        /// The connection opens here and stays open until Dispose; every query of this reader runs
        /// on it. The reader owns the file only when deleteFileOnDispose is true.
        /// </summary>
        private SqliteTraceReader(string connectionString, IInfoResolver resolver, bool deleteFileOnDispose)
        {
            // The path comes from the connection string, so the live-trace constructor also has a
            // path for Manifest, the export package and deletion.
            _dbPath = new SQLiteConnectionStringBuilder(connectionString).DataSource;
            _deleteFileOnDispose = deleteFileOnDispose;
            _connection = new SQLiteConnection(connectionString);
            _connection.Open();

            // With a resolver, the def comes from it and the XML in CONFIG is never read. Without
            // one, the XML is deserialized on first use.
            _ruleAppDef = new Lazy<RuleApplicationDef>(() => resolver != null ? resolver.GetRuleApplicationDef() : ReadRuleApplicationDef());
            // CreateResolver reads _ruleAppDef, so nothing is compiled until frames, XML output or
            // evaluation details first need a resolver.
            _resolver = resolver != null
                ? new Lazy<IInfoResolver>(() => resolver)
                : new Lazy<IInfoResolver>(CreateResolver);
            _instrumentationTypes = new Lazy<Dictionary<int, InstrumentationType>>(ReadInstrumentationTypes);
            // The map is read once, on first use. Rows the writer adds after that are not in it.
            _storedStateIds = new Lazy<Dictionary<Tuple<Guid, int>, string>>(ReadStoredStateIds);
        }

        private static string GetConnectionString(FileInfo traceFile)
        {
            return new SQLiteConnectionStringBuilder { DataSource = traceFile.FullName }.ToString();
        }

        public void Dispose()
        {
            // The connection is disposed before the file is deleted below, so the file is not held
            // open. The null check lets Dispose run twice.
            if (_connection != null)
            {
                _connection.Dispose();
                _connection = null;
            }
            // A decompressed or copied file belongs to this reader and is removed with it.
            if (_deleteFileOnDispose && File.Exists(_dbPath))
            {
                FileUtility.TryDeleteFileSystemInfo(new FileInfo(_dbPath));
            }
        }

        #region Queries

        private SQLiteCommand CreateCommand(string sql, params object[] parameters)
        {
            var cmd = new SQLiteCommand(sql, _connection);
            // Parameters are named @0, @1 and so on in argument order, matching the placeholders
            // in the queries (QueryElementIds uses @0).
            for (var i = 0; i < parameters.Length; i++)
            {
                cmd.Parameters.Add(new SQLiteParameter("@" + i, parameters[i]));
            }
            return cmd;
        }

        private object ExecuteScalar(string sql, params object[] parameters)
        {
            using (var cmd = CreateCommand(sql, parameters))
            {
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// All rows are copied into the list before the reader and command are disposed, so nothing
        /// keeps reading from the file after return.
        /// </summary>
        private List<T> ReadRows<T>(Func<SQLiteDataReader, T> readRow, string sql, params object[] parameters)
        {
            var rows = new List<T>();
            using (var cmd = CreateCommand(sql, parameters))
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    rows.Add(readRow(reader));
                }
            }
            return rows;
        }

        private static string GetNullableString(SQLiteDataReader reader, int ordinal)
        {
            // A SQL NULL becomes null rather than going to GetString.
            return reader.IsDBNull(ordinal) ? null : reader.GetString(ordinal);
        }

        /// <summary>
        /// The CONFIG row holds -1 until the writer has stored the count.
        /// </summary>
        public int GetEventCount()
        {
            // SQLite returns integers as long, and Convert narrows them. If no CONFIG row exists,
            // the null scalar converts to 0.
            return Convert.ToInt32(ExecuteScalar(SqliteTraceWriter.Tables.CONFIG.QueryEventCount));
        }

        private RuleApplicationDef ReadRuleApplicationDef()
        {
            var xml = (string)ExecuteScalar(SqliteTraceWriter.Tables.CONFIG.QueryRuleAppDef);
            var serializer = new XmlSerializer(typeof(RuleApplicationDef));
            // Read under the invariant culture, as it was written.
            using (CultureUtility.SwitchThreadCultureToInvariant())
            using (var reader = new StringReader(xml))
            {
                return (RuleApplicationDef)serializer.Deserialize(reader);
            }
        }

        private IInfoResolver CreateResolver()
        {
            var ruleAppInfo = BuildEngine.BuildRuleApplicationInfo(_ruleAppDef.Value, PlatformValidation.IxbeLix);
            // An empty session state: the containers of the traced session are not in the file.
            var sessionState = new SessionState(Guid.Empty, () => null, () => ruleAppInfo, null, null, () => null);
            return new InMemoryInfoResolver(ruleAppInfo, sessionState);
        }

        /// <summary>
        /// Frames store the index of their instrumentation type; the file carries its own map from
        /// index to type name, so a file stays readable when the enum changes order.
        /// </summary>
        private Dictionary<int, InstrumentationType> ReadInstrumentationTypes()
        {
            // A stored name the enum no longer has makes Enum.Parse throw, and a repeated index
            // makes ToDictionary throw. Either way no map is built.
            return ReadRows(reader => new KeyValuePair<int, string>(reader.GetInt32(0), reader.GetString(1)),
                    SqliteTraceWriter.Tables.INSTRUMENTATION_TYPE.QueryGetAllTypes)
                .ToDictionary(pair => pair.Key, pair => (InstrumentationType)Enum.Parse(typeof(InstrumentationType), pair.Value));
        }

        /// <summary>
        /// The state ids the writer stored, keyed by container and info: the state identifier of
        /// each event on its event frame, and the element id aspect of each value frame.
        /// </summary>
        private Dictionary<Tuple<Guid, int>, string> ReadStoredStateIds()
        {
            Func<SQLiteDataReader, KeyValuePair<Tuple<Guid, int>, string>> readRow =
                reader => new KeyValuePair<Tuple<Guid, int>, string>(Tuple.Create(reader.GetGuid(0), reader.GetInt32(1)), reader.GetString(2));
            var stateIds = new Dictionary<Tuple<Guid, int>, string>();
            // Event state ids are added first and element ids second. Where both have the same
            // container and info, the element id is kept. The aspect name is matched as the enum's
            // name text.
            foreach (var pair in ReadRows(readRow, QueryEventStateIds).Concat(ReadRows(readRow, QueryElementIds, InstrumentationPayloadNames.ElementId.ToString())))
            {
                // The indexer is used instead of Add so that repeated keys overwrite rather than
                // throw.
                stateIds[pair.Key] = pair.Value;
            }
            return stateIds;
        }

        /// <summary>
        /// The state id the file stores for the frame's container and info; else the resolver's.
        /// </summary>
        private string ResolveStateId(ITraceFrame frame)
        {
            string stateId;
            // The key pairs the frame's container with its info id, as ContainerId and InfoId do
            // in both queries. The resolver is asked only when the file stores nothing; for a
            // saved trace its session state is empty.
            return _storedStateIds.Value.TryGetValue(Tuple.Create(frame.StateContainerId, frame.StateValueId), out stateId)
                ? stateId
                : _resolver.Value.ResolveStateId(frame.StateContainerId, frame.StateValueId);
        }

        private V4TraceFrame ReadFrame(SQLiteDataReader reader)
        {
            // Frames get the Lazy, not its value, so building a frame never compiles the def. A
            // NULL in column 2 reads as 0. An index in column 3 that the file's type table lacks
            // throws KeyNotFoundException.
            return new V4TraceFrame(
                this,
                _resolver,
                TimeSpan.FromTicks(reader.GetInt64(0)),
                reader.GetInt64(1),
                reader.IsDBNull(2) ? 0 : reader.GetInt64(2),
                _instrumentationTypes.Value[reader.GetInt32(3)],
                reader.GetGuid(4),
                reader.GetInt32(5));
        }

        private static ITraceAspect ReadAspect(SQLiteDataReader reader)
        {
            // The data type is read as text through GetValue, so a stored name and a stored number
            // both parse; Enum.Parse accepts either.
            return new V4TraceAspect(reader.GetString(1), GetNullableString(reader, 3),
                (TraceDataType)Enum.Parse(typeof(TraceDataType), Convert.ToString(reader.GetValue(2))));
        }

        /// <summary>
        /// Every event query must select these fourteen columns in this order, since all of them
        /// are read through this method.
        /// </summary>
        private static TraceEvent ReadEvent(SQLiteDataReader reader)
        {
            return new TraceEvent
            {
                EventId = reader.GetInt32(0),
                ParentEventId = reader.GetInt32(1),
                Timestamp = TimeSpan.FromTicks(reader.GetInt64(2)),
                EventFrameId = reader.GetInt64(3),
                DisplayName = reader.GetString(4),
                Result = GetNullableString(reader, 5),
                ValueChanged = reader.GetBoolean(6),
                SourceDefId = reader.GetGuid(7),
                StateIdentifier = GetNullableString(reader, 8),
                ActivityType = (TraceActivityType)Enum.Parse(typeof(TraceActivityType), reader.GetString(9)),
                AttributeCount = reader.GetInt32(10),
                EvaluationCount = reader.GetInt32(11),
                Context = GetNullableString(reader, 12),
                NestedEventId = GetNullableString(reader, 13)
            };
        }

        private static TraceEventEvaluation ReadEvaluation(SQLiteDataReader reader)
        {
            TraceEventEvaluationDetail detail;
            // The detail is deserialized as the row is read, and GetEvaluationDetail then returns
            // it without another query.
            using (var stream = new MemoryStream((byte[])reader.GetValue(3)))
            {
                detail = TraceEventEvaluationDetail.DeserializeEvalDetail(stream);
            }
            return new TraceEventEvaluation(reader.GetInt64(1), reader.GetString(2), detail) { EventId = reader.GetInt32(0) };
        }

        /// <summary>
        /// A pattern without '*' is a substring search, as in the in-memory trace; '*' becomes the
        /// LIKE wildcard.
        /// </summary>
        private static string ToLikePattern(string filterPattern)
        {
            // With "abc", the pattern becomes "%abc%". With "ab*c", it becomes "ab%c", which is
            // anchored at both ends. A '%' or '_' typed by the caller passes through as a LIKE
            // wildcard.
            var pattern = filterPattern.Contains('*') ? filterPattern : string.Format("*{0}*", filterPattern);
            return pattern.Replace('*', '%');
        }

        /// <summary>
        /// Paging is 1-based, with the start clamped into 1..count and the length trimmed to the
        /// end, as in the in-memory trace.
        /// </summary>
        private static TraceEvent[] Page(IList<TraceEvent> events, int startIndex, int length)
        {
            // With 10 events, start 8 and length 5, the length is trimmed to 3, giving events 8 to
            // 10. Start 0 is treated as 1. An empty list gives an empty array.
            if (startIndex < 1)
                startIndex = 1;

            if (startIndex > events.Count)
                startIndex = events.Count;

            if (length < 1)
                length = 1;

            if (startIndex + length - 1 > events.Count)
                length = events.Count - startIndex + 1;

            return events.Skip(startIndex - 1).Take(Math.Max(length, 0)).ToArray();
        }

        #endregion

        #region IExecutionTrace Members

        public TraceManifest Manifest
        {
            get
            {
                // Each access runs the version, frame count and event count queries. Reading
                // RuleApplicationDef.Name also loads the def if it is not yet loaded.
                var version = Convert.ToInt32(ExecuteScalar(QueryVersion));
                return new TraceManifest(version, GetType().AssemblyQualifiedName, Path.GetFileName(_dbPath), RuleApplicationDef.Name, FrameCount, GetEventCount());
            }
        }

        public ITraceFrame GetRootFrame()
        {
            // These forward to the explicit implementations, which hold the queries.
            return ((ITraceFrameNavigator)this).GetRootFrame();
        }

        public ITraceFrame GetFrame(long frameId)
        {
            return ((ITraceFrameNavigator)this).GetFrame(frameId);
        }

        public string GetXml(TraceFrameXmlWriterSettings settings)
        {
            var sb = new StringBuilder();
            // The writer is disposed before the builder is read, so all output has been flushed
            // into it.
            using (var writer = XmlWriter.Create(sb, settings.XmlWriterSettings))
            {
                WriteXml(writer, settings);
            }
            return sb.ToString();
        }

        public string GetXml()
        {
            return GetXml(new TraceFrameXmlWriterSettings());
        }

        public void WriteXml(string path, TraceFrameXmlWriterSettings settings)
        {
            // FileMode.Create overwrites an existing file, and FileShare.None keeps others out
            // while it is written.
            using (var stream = File.Open(path, FileMode.Create, FileAccess.Write, FileShare.None))
            using (var writer = XmlWriter.Create(stream, settings.XmlWriterSettings))
            {
                WriteXml(writer, settings);
            }
        }

        public void WriteXml(string path)
        {
            WriteXml(path, new TraceFrameXmlWriterSettings());
        }

        /// <summary>
        /// Writes the frames nested as they were traced, each with its aspects, in the layout of
        /// the in-memory trace.
        /// </summary>
        public void WriteXml(XmlWriter writer, TraceFrameXmlWriterSettings settings)
        {
            writer.WriteStartElement("IxbeLixTrace", TraceXmlNamespaceUri);
            writer.WriteAttributeString("version", TraceFrameXmlWriterSettings.IxbeLixTraceFrameXmlVersion.ToString());
            // Reading the resolver here compiles the def of a saved trace if that has not happened
            // yet.
            writer.WriteAttributeString("ruleApplication", _resolver.Value.RuleApplicationName);
            writer.WriteAttributeString("ruleAppId", XmlConvert.ToString(_resolver.Value.RuleApplicationDefId));

            writer.WriteStartElement("Frames", TraceXmlNamespaceUri);
            var root = GetRootFrame();
            // A trace with no frames still writes an empty Frames element.
            if (root != null)
            {
                WriteFrameXml(writer, settings, root);
            }
            writer.WriteEndElement(); // Frames
            writer.WriteEndElement(); // IxbeLixTrace
        }

        private void WriteFrameXml(XmlWriter writer, TraceFrameXmlWriterSettings settings, ITraceFrame frame)
        {
            writer.WriteStartElement("Frame", TraceXmlNamespaceUri);

            if (settings.IncludeFrameId)
                writer.WriteAttributeString("id", XmlConvert.ToString(frame.FrameId));

            if (settings.IncludeTimestamp)
                writer.WriteAttributeString("timestamp", XmlConvert.ToString(frame.Timestamp));

            writer.WriteAttributeString("type", frame.FrameType);

            // A StateValueId of 0 means the frame has no info, so no defId is written.
            if (settings.IncludeSourceDefId && frame.StateValueId != 0)
                writer.WriteAttributeString("defId", XmlConvert.ToString(_resolver.Value.ResolveSourceDefId(frame.StateValueId)));

            // A stateId is written only for frames that have both a container and a value key.
            if (settings.IncludeStateId && frame.StateContainerId != Guid.Empty && frame.StateValueKey != null)
                writer.WriteAttributeString("stateId", ResolveStateId(frame));

            foreach (var aspect in ((ITraceFrameNavigator)this).GetAspects(frame))
            {
                writer.WriteStartElement("Aspect", TraceXmlNamespaceUri);
                writer.WriteAttributeString("name", aspect.Name);
                writer.WriteAttributeString("type", aspect.DataType.ToString());
                writer.WriteString(aspect.Value);
                writer.WriteEndElement(); // Aspect
            }

            // Each frame costs one aspect query and one child query, and the recursion is as deep
            // as the frames are nested.
            foreach (var child in ((ITraceFrameNavigator)this).GetChildFrames(frame))
            {
                WriteFrameXml(writer, settings, child);
            }

            writer.WriteEndElement(); // Frame
        }

        /// <summary>
        /// Packs the trace file and its manifest into one compressed file, which
        /// <see cref="ExecutionTrace.Load"/> reads back.
        /// </summary>
        public void WriteExportPackage(string path)
        {
            TraceManifest.CompressTraceFile(new FileInfo(_dbPath), path, Manifest);
        }

        public int FrameCount
        {
            get { return Convert.ToInt32(ExecuteScalar(SqliteTraceWriter.Tables.CONFIG.QueryFrameCount)); }
        }

        public RuleApplicationDef RuleApplicationDef
        {
            get { return _ruleAppDef.Value; }
        }

        public ITraceEventReader EventReader
        {
            get { return this; }
        }

        #endregion

        #region ITraceFrameNavigator Members

        /// <summary>
        /// The writer leaves RootFrameId empty, and the root frame then is the request's frame,
        /// written first with no parent (0); frame ids go on across the requests of a session.
        /// </summary>
        ITraceFrame ITraceFrameNavigator.GetRootFrame()
        {
            var rootFrameId = ExecuteScalar(SqliteTraceWriter.Tables.CONFIG.QueryRootFrameId);
            // ExecuteScalar gives null when there is no row and DBNull for a NULL column. Both
            // mean no root id is stored.
            return rootFrameId == null || rootFrameId is DBNull
                ? ReadRows(ReadFrame, SqliteTraceWriter.Tables.FRAME.QueryGetChildFrames, 0L).FirstOrDefault()
                : GetFrame(Convert.ToInt64(rootFrameId));
        }

        ITraceFrame ITraceFrameNavigator.GetFrame(long frameId)
        {
            return ReadRows(ReadFrame, SqliteTraceWriter.Tables.FRAME.QueryGetFrame, frameId).FirstOrDefault();
        }

        ITraceFrameCollection ITraceFrameNavigator.GetChildFrames(ITraceFrame frame)
        {
            var childFrames = ReadRows(ReadFrame, SqliteTraceWriter.Tables.FRAME.QueryGetChildFrames, frame.FrameId);
            // Frames with no children share the empty collection.
            return childFrames.Count > 0 ? new V4TraceFrameCollection(childFrames) : V4TraceFrameCollection.Empty;
        }

        ITraceAspect ITraceFrameNavigator.GetAspect(ITraceFrame frame, string aspectName)
        {
            return ReadRows(ReadAspect, SqliteTraceWriter.Tables.ASPECT.QueryGetAspect, frame.FrameId, aspectName).FirstOrDefault();
        }

        ITraceAspectCollection ITraceFrameNavigator.GetAspects(ITraceFrame frame)
        {
            // Of these members, only GetAspects accepts a null frame, and it returns an empty
            // collection for one.
            return frame != null
                ? new V4TraceAspectCollection(ReadRows(ReadAspect, SqliteTraceWriter.Tables.ASPECT.QueryGetAllAspects, frame.FrameId))
                : V4TraceAspectCollection.Empty;
        }

        #endregion

        #region ITraceEventReader Members

        int ITraceEventReader.EventCount
        {
            get { return GetEventCount(); }
        }

        ITraceEventCollection ITraceEventReader.GetAllEvents()
        {
            return new TraceEventCollection(RuleApplicationDef, GetEventCount(), this, this, this);
        }

        ITraceEventCollection ITraceEventReader.GetFilteredEvents(string filterPattern)
        {
            // The count uses the same LIKE pattern as the event queries below, so the count and
            // the rows agree.
            var count = Convert.ToInt32(ExecuteScalar(SqliteTraceWriter.Tables.EVENT.QueryGetFilteredEventCount, ToLikePattern(filterPattern)));
            return new TraceEventCollection(RuleApplicationDef, count, this, this, this, filterPattern);
        }

        ITraceEventCollection ITraceEventReader.GetFilteredEvents(Guid sourceDefId)
        {
            var count = Convert.ToInt32(ExecuteScalar(SqliteTraceWriter.Tables.EVENT.QuerySpecificDefEventCount, sourceDefId));
            return new TraceEventCollection(RuleApplicationDef, count, this, this, this, sourceDefId);
        }

        TraceEventAttribute[] ITraceEventReader.GetAttributes(TraceEvent traceEvent)
        {
            // A zero count stored on the event row saves the query.
            if (traceEvent.AttributeCount == 0)
                return EmptyAttributeArray;

            return ReadRows(reader => new TraceEventAttribute(reader.GetInt32(0), reader.GetString(1), GetNullableString(reader, 2)),
                SqliteTraceWriter.Tables.EVENT_ATTRIBUTE.QueryGetAllAttributes, traceEvent.EventId).ToArray();
        }

        TraceEventEvaluation[] ITraceEventReader.GetEvaluations(TraceEvent traceEvent)
        {
            if (traceEvent.EvaluationCount == 0)
                return EmptyEvaluationArray;

            return ReadRows(ReadEvaluation, SqliteTraceWriter.Tables.EVENT_EVALUATION.QueryGetAllEvaluations, traceEvent.EventId).ToArray();
        }

        /// <summary>
        /// Evaluations read from the file carry their stored detail; any other is built again from
        /// its root frame.
        /// </summary>
        TraceEventEvaluationDetail ITraceEventReader.GetEvaluationDetail(TraceEventEvaluation evaluation)
        {
            return evaluation.EvaluationDetail
                ?? EvalInfo.GetEvaluationDetailPairs(_resolver.Value, GetFrame(evaluation.RootFrameId), new TraceEventEvaluationDetailSourceKey());
        }

        #endregion

        #region ITraceEventNavigator Members

        IEnumerable<TraceEvent> ITraceEventNavigator.GetUnfilteredEvents()
        {
            return ReadRows(ReadEvent, SqliteTraceWriter.Tables.EVENT.QueryGetAllEvents).ToArray();
        }

        IEnumerable<TraceEvent> ITraceEventNavigator.GetUnfilteredEvents(int startIndex, int length)
        {
            // This clamps like Page, but against the stored count, so no rows are read before the
            // id range is known. A live trace whose count is not yet stored has a count of -1.
            var eventCount = GetEventCount();

            if (startIndex < 1)
                startIndex = 1;

            if (startIndex > eventCount)
                startIndex = eventCount;

            if (length < 1)
                length = 1;

            if (startIndex + length - 1 > eventCount)
                length = eventCount - startIndex + 1;

            // Event ids are dense and in sequence, so a page is an id range.
            return ReadRows(ReadEvent, SqliteTraceWriter.Tables.EVENT.QueryGetPagedEvents, startIndex, startIndex + length - 1).ToArray();
        }

        IEnumerable<TraceEvent> ITraceEventNavigator.GetFilteredEvents(string filterPattern)
        {
            // Filtered queries return every match. Paging is done in memory by Page, because the
            // ids of matching events are not a dense range.
            return ReadRows(ReadEvent, SqliteTraceWriter.Tables.EVENT.QueryGetFilteredPagedEvents, ToLikePattern(filterPattern)).ToArray();
        }

        IEnumerable<TraceEvent> ITraceEventNavigator.GetFilteredEvents(string filterPattern, int startIndex, int length)
        {
            return Page(ReadRows(ReadEvent, SqliteTraceWriter.Tables.EVENT.QueryGetFilteredPagedEvents, ToLikePattern(filterPattern)), startIndex, length);
        }

        IEnumerable<TraceEvent> ITraceEventNavigator.GetFilteredEvents(Guid sourceDefId)
        {
            // As with the text filter, all matching events are read first and then paged in
            // memory.
            return ReadRows(ReadEvent, SqliteTraceWriter.Tables.EVENT.QuerySpecificDefPagedEvents, sourceDefId).ToArray();
        }

        IEnumerable<TraceEvent> ITraceEventNavigator.GetFilteredEvents(Guid sourceDefId, int startIndex, int length)
        {
            return Page(ReadRows(ReadEvent, SqliteTraceWriter.Tables.EVENT.QuerySpecificDefPagedEvents, sourceDefId), startIndex, length);
        }

        #endregion
    }
}
