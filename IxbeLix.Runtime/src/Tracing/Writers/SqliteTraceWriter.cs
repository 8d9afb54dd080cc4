/*
 * Records a rule execution trace into a newly created SQLite file in two phases and returns a
 * reader over a copy of that file. BeginTrace creates the file and commits the empty schema on a
 * short-lived connection. It then opens a long-lived connection and transaction for the CONFIG
 * row, the instrumentation type map, and every BeginFrame and RecordAspect row. EndTrace stamps
 * the frame count and total duration, and Close commits that transaction and, unless disposing,
 * indexes frames and aspects. CreateExecutionTrace reads the frames back, passes this writer to a
 * TraceEventFactory as its ITraceEventWriter, flushes buffered events in batches on a separate
 * connection, indexes them and copies the file. Dispose closes without indexing and deletes the
 * trace file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using IxbeLix.Authoring.Threading;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Instrumentation;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;
using IxbeLix.Runtime.Tracing.Readers;

namespace IxbeLix.Runtime.Tracing.Writers
{
    /// <summary>
    /// Writes an IxbeLix runtime execution trace to a SQLite database file, which can be read back in with the <see cref="SqliteTraceReader"/>.
    /// </summary>
    internal sealed class SqliteTraceWriter : ITraceWriter, IDisposable, ITraceEventWriter
    {
        /// <summary>
        /// Written into CONFIG.Version of every trace file this class creates.
        /// </summary>
        internal const int SqliteTraceWriterVersion = 3;
        /// <summary>
        /// Filled with eight hex digits of the session id's hash code by GetTraceFilePath.
        /// </summary>
        private const string TraceFileNameTemplate = "RuleTrace-{0}.db";
        /// <summary>
        /// Filled with eight hex digits of a fresh Guid's hash code, so each call to
        /// CreateExecutionTrace copies to a differently named reader file.
        /// </summary>
        private const string TraceReaderFileNameTemplate = "TraceReader-{0}.db";
        /// <summary>
        /// Threshold compared against _pendingRecords; because the check is strictly greater-than
        /// and the counter is bumped after each add, a batch is flushed on the 5002nd buffered
        /// record, not the 5000th.
        /// </summary>
        private const int EventRecordBufferSize = 5000;

        #region tables
        public static class Tables
        {
            public static class CONFIG
            {
                /// <summary>
                /// Holds a single row per trace file: the writer version, the serialized rule
                /// application def and the frame and event totals.
                /// </summary>
                private const string TableName = "CONFIG";
                
                /// <summary>
                /// Both counts start at -1 in the inserted row; EndTrace replaces FrameCount and
                /// WriteTraceEvents replaces EventCount, so a negative value means that phase has
                /// not yet finished.
                /// </summary>
                public const int FrameCountDefault = -1;
                public const int EventCountDefault = -1;
                /// <summary>
                /// RootFrameId and EndTrace are nullable because the insert leaves them unfilled;
                /// EndTrace is set later by UpdateFrameCount.
                /// </summary>
                public static readonly string Create = "CREATE TABLE CONFIG (Version int NOT NULL, RuleApplicationDefId uniqueidentifier NOT NULL, RootFrameId bigint, Timestamp bigint NOT NULL, BeginTrace datetime NOT NULL, EndTrace datetime NULL, FrameCount int NOT NULL, EventCount int NOT NULL, RuleApplicationDef ntext NOT NULL);";
                public static readonly string Insert = "INSERT INTO [CONFIG] (Version,RuleApplicationDefId,RootFrameId,Timestamp,BeginTrace,FrameCount,EventCount,RuleApplicationDef) VALUES (@0,@1,@2,@3,@4,@5,@6,@7);";
                /// <summary>
                /// Neither update has a WHERE clause, so each touches every CONFIG row; BeginTrace
                /// inserts exactly one, so this amounts to updating that row.
                /// </summary>
                public static readonly string UpdateFrameCount = "UPDATE [CONFIG] SET EndTrace = @0, FrameCount = @1;";
                public static readonly string UpdateEventCount = "UPDATE [CONFIG] SET EventCount = @0;";
                public static readonly string QueryRuleAppDef = "SELECT RuleApplicationDef FROM CONFIG;";
                public static readonly string QueryFrameCount = "SELECT FrameCount FROM CONFIG;";
                public static readonly string QueryEventCount = "SELECT EventCount FROM CONFIG;";
                public static readonly string QueryRootFrameId = "SELECT RootFrameId FROM CONFIG;";
                // ReSharper disable UnusedMember.Local
                public static class Columns
                {
                    public const string Version = "Version";
                    public const string RuleApplicationDefId = "RuleApplicationDefId";
                    public const string Timestamp = "Timestamp";
                    public const string RootFrameId = "RootFrameId";
                    public const string BeginTrace = "BeginTrace";
                    public const string EndTrace = "EndTrace";
                    public const string FrameCount = "FrameCount";
                    public const string EventCount = "EventCount";
                    public const string RuleApplicationDef = "RuleApplicationDef";
                }
                // ReSharper restore UnusedMember.Local
            }
            
            /// <summary>
            /// One row per frame, written by BeginFrame; Timestamp holds ticks relative to the
            /// trace start and InstrumentationType holds the index defined by INSTRUMENTATION_TYPE,
            /// not the enum value.
            /// </summary>
            public static class FRAME
            {
                public const string TableName = "FRAME";
                public static readonly string Create = "CREATE TABLE FRAME (Timestamp bigint NOT NULL, FrameId bigint NOT NULL, ParentFrameId bigint, InstrumentationType int NOT NULL, ContainerId uniqueidentifier NOT NULL, InfoId int NOT NULL);";
                public static readonly string Insert = "INSERT INTO [FRAME] (Timestamp,FrameId,ParentFrameId,InstrumentationType,ContainerId,InfoId) VALUES (@0,@1,@2,@3,@4,@5)";
                /// <summary>
                /// The outer join yields one row per aspect, repeating the frame columns, and a
                /// single row with null aspect columns for a frame with no aspects; rows are
                /// ordered by relative frame timestamp.
                /// </summary>
                public static readonly string QueryGetAllFrames = "SELECT F.Timestamp, F.FrameId, F.ParentFrameId, F.InstrumentationType, F.ContainerId, F.InfoId, A.AspectName, A.AspectType, A.AspectValue FROM FRAME F LEFT OUTER JOIN ASPECT A ON F.FrameId = A.FrameId ORDER BY F.Timestamp;";
                public static readonly string QueryGetFrame = "SELECT F.Timestamp, F.FrameId, F.ParentFrameId, F.InstrumentationType, F.ContainerId, F.InfoId FROM FRAME F WHERE FrameId = @0;";
                public static readonly string QueryGetChildFrames = "SELECT F.Timestamp, F.FrameId, F.ParentFrameId, F.InstrumentationType, F.ContainerId, F.InfoId FROM FRAME F WHERE ParentFrameId = @0;";
                /// <summary>
                /// Created only after all frames are written (see WriteFrameIndices), so inserts
                /// during tracing do not pay for index maintenance; the unique index fails if a
                /// frame id was written twice.
                /// </summary>
                public static readonly string CreateFrameIndex = "CREATE UNIQUE INDEX [IX_FRAME_FrameId] ON FRAME (FrameId);";
                public static readonly string CreateParentFrameIndex = "CREATE INDEX [IX_FRAME_ParentFrameId] ON FRAME (ParentFrameId);";
                // ReSharper disable UnusedMember.Local
                public static class Columns
                {
                    public const string Timestamp = "Timestamp";
                    public const string FrameId = "FrameId";
                    public const string ParentFrameId = "ParentFrameId";
                    public const string InstrumentationType = "InstrumentationType";
                    public const string ContainerId = "ContainerId";
                    public const string InfoId = "InfoId";
                }
                // ReSharper restore UnusedMember.Local
            }

            public static class ASPECT
            {
                /// <summary>
                /// Length of the longest LogicInfoArgument name, used as the declared nvarchar size
                /// and as the size of the name parameter on _aspectCmd; SQLite itself does not
                /// enforce declared lengths.
                /// </summary>
                public static readonly int MaxAspectNameLength = Enum.GetNames(typeof(LogicInfoArgument)).Max(value => value.Length);
                /// <summary>
                /// Length of the longest TraceDataType name, used the same way for the AspectType
                /// column.
                /// </summary>
                public static readonly int MaxAspectTypeLength = Enum.GetNames(typeof(TraceDataType)).Max(value => value.Length);
                public const string TableName = "ASPECT";
                /// <summary>
                /// Built from the Columns constants, so the column order here must stay in step
                /// with the literal Insert statement below.
                /// </summary>
                public static readonly string Create = String.Format("CREATE TABLE {0} ({1} bigint NOT NULL, {2} bigint NOT NULL, {3} nvarchar({4}) NOT NULL, {5} nvarchar({6}) NOT NULL, {7} ntext NULL);", 
                    TableName, Tables.ASPECT.Columns.Timestamp, Tables.ASPECT.Columns.FrameId, Tables.ASPECT.Columns.AspectName, Tables.ASPECT.MaxAspectNameLength, Tables.ASPECT.Columns.AspectType, Tables.ASPECT.MaxAspectTypeLength, Tables.ASPECT.Columns.AspectValue);
                public static readonly string Insert = "INSERT INTO [ASPECT] (Timestamp,FrameId,AspectName,AspectType,AspectValue) VALUES (@0,@1,@2,@3,@4)";
                public static readonly string QueryGetAspect = "SELECT A.Timestamp, A.AspectName, A.AspectType, A.AspectValue FROM ASPECT A WHERE FrameId = @0 AND AspectName = @1;";
                public static readonly string QueryGetAllAspects = "SELECT A.Timestamp, A.AspectName, A.AspectType, A.AspectValue FROM ASPECT A WHERE FrameId = @0;";
                public static readonly string CreateFrameIndex = "CREATE INDEX [IX_ASPECT_FrameId] ON ASPECT (FrameId);";
                // ReSharper disable UnusedMember.Local
                public static class Columns
                {
                    public const string Timestamp = "Timestamp";
                    public const string FrameId = "FrameId";
                    public const string AspectName = "AspectName";
                    public const string AspectType = "AspectType";
                    public const string AspectValue = "AspectValue";
                }
                // ReSharper restore UnusedMember.Local
            }

            /// <summary>
            /// Name/value pairs attached to an event by EventId; the bracketed identifiers quote
            /// Name and Value as column names.
            /// </summary>
            public static class EVENT_ATTRIBUTE
            {
                private static readonly string TableName = "EVENT_ATTRIBUTE";
                public static readonly string Create = "CREATE TABLE " + TableName + " (EventId int NOT NULL, [Name] nvarchar(30) NOT NULL, [Value] ntext NULL);";
                public static readonly string Insert = "INSERT INTO [" + TableName + "] (EventId,[Name],[Value]) VALUES (@0,@1,@2);";
                public static readonly string QueryGetAllAttributes = "SELECT EventId,[Name],[Value] FROM " + TableName + " WHERE EventId = @0;";
                public static readonly string CreateEventIndex = "CREATE INDEX [IX_EVENT_ATTRIBUTE_EventId] ON " + TableName + " (EventId);";
                // ReSharper disable UnusedMember.Local
                public static class Columns
                {
                    public const string EventId = "EventId";
                    public const string AttributeName = "[Name]";
                    public const string Value = "[Value]";
                }
                // ReSharper restore UnusedMember.Local
            }

            /// <summary>
            /// Evaluation details attached to an event; Data holds the bytes produced by
            /// SerializeEvalDetail in WritePendingEventRecords.
            /// </summary>
            public static class EVENT_EVALUATION
            {
                private static readonly string TableName = "EVENT_EVALUATION";
                public static readonly string Create = "CREATE TABLE " + TableName + " (EventId int NOT NULL, RootFrameId bigint NOT NULL, DisplayName ntext NOT NULL, Data binary NOT NULL);";
                public static readonly string Insert = "INSERT INTO [" + TableName + "] (EventId,RootFrameId,DisplayName,Data) VALUES (@0,@1,@2,@3);";
                public static readonly string QueryGetAllEvaluations = "SELECT EventId,RootFrameId,DisplayName,Data FROM " + TableName + " WHERE EventId = @0;";
                public static readonly string CreateEventIndex = "CREATE INDEX [IX_EVENT_EVALUATION_EventId] ON " + TableName + " (EventId);";
                // ReSharper disable UnusedMember.Local
                public static class Columns
                {
                    public const string EventId = "EventId";
                    public const string RootFrameId = "RootFrameId";
                    public const string DisplayName = "DisplayName";
                    public const string Data = "Data";
                }
                // ReSharper restore UnusedMember.Local
            }

            /// <summary>
            /// One row per generated trace event, written only in the event phase on
            /// _eventConnection.
            /// </summary>
            public static class EVENT
            {
                /// <summary>
                /// Length of the longest TraceActivityType name; activity types are stored as their
                /// enum name, so this bounds the TraceActivityType column and the matching insert
                /// parameter.
                /// </summary>
                public static readonly int MaxActivityTypeLength = Enum.GetNames(typeof(TraceActivityType)).Max(value => value.Length);
                private static readonly string TableName = "EVENT";
                /// <summary>
                /// Sixteen placeholders: fifteen column names plus {11}, which is the length of the
                /// TraceActivityType column rather than a name.
                /// </summary>
                public static readonly string Create = String.Format("CREATE TABLE {0} ({1} int NOT NULL, {2} int NOT NULL, {3} bigint NOT NULL, {4} bigint NOT NULL, {5} ntext NOT NULL, {6} ntext NULL, {7} bit NOT NULL, {8} uniqueidentifier NOT NULL, {9} ntext NULL, {10} nvarchar({11}) NOT NULL, {12} int NOT NULL, {13} int NOT NULL, {14} ntext NULL, {15} ntext NOT NULL);", 
                    TableName, Tables.EVENT.Columns.EventId, Tables.EVENT.Columns.ParentEventId, Tables.EVENT.Columns.Timestamp, Tables.EVENT.Columns.EventFrameId, Tables.EVENT.Columns.DisplayName, Tables.EVENT.Columns.Result, Tables.EVENT.Columns.ValueChanged, Tables.EVENT.Columns.SourceDefId, Tables.EVENT.Columns.StateIdentifier, Tables.EVENT.Columns.TraceActivityType, Tables.EVENT.MaxActivityTypeLength, Tables.EVENT.Columns.AttributeCount, Tables.EVENT.Columns.EvaluationCount, Tables.EVENT.Columns.Context, Tables.EVENT.Columns.NestedEventId);
                public static readonly string Insert = "INSERT INTO [" + TableName + "] (EventId,ParentEventId,Timestamp,EventFrameId,DisplayName,Result,ValueChanged,SourceDefId,StateIdentifier,TraceActivityType,AttributeCount,EvaluationCount,Context,NestedEventId) VALUES (@0,@1,@2,@3,@4,@5,@6,@7,@8,@9,@10,@11,@12,@13);";
                public static readonly string QueryGetAllEvents = "SELECT EventId,ParentEventId,Timestamp,EventFrameId,DisplayName,Result,ValueChanged,SourceDefId,StateIdentifier,TraceActivityType,AttributeCount,EvaluationCount,Context,NestedEventId FROM [" + TableName + "];";
                public static readonly string QueryGetPagedEvents = "SELECT EventId,ParentEventId,Timestamp,EventFrameId,DisplayName,Result,ValueChanged,SourceDefId,StateIdentifier,TraceActivityType,AttributeCount,EvaluationCount,Context,NestedEventId FROM [" + TableName + "] WHERE EventId BETWEEN @0 AND @1;";
                public static readonly string CreateEventIndex = "CREATE UNIQUE INDEX [IX_EVENT_EventId] ON " + TableName + " (EventId);";
                public static readonly string CreateSourceDefIdIndex = "CREATE INDEX [IX_EVENT_SourceDefId] ON " + TableName + " (SourceDefId);";

                public static readonly string QueryGetFilteredFromClause = " FROM [" + TableName + "] WHERE DisplayName LIKE @0 OR Result LIKE @0 OR StateIdentifier LIKE @0;";
                public static readonly string QueryGetSpecificDefFromClause = " FROM [" + TableName + "] WHERE SourceDefId = @0;";
                /// <summary>
                /// Count and paged queries share one FROM/WHERE clause, so the count always agrees
                /// with the rows the matching select returns.
                /// </summary>
                public static readonly string QueryGetFilteredEventCount = "SELECT COUNT(EventId) " + Tables.EVENT.QueryGetFilteredFromClause;
                public static readonly string QuerySpecificDefEventCount = "SELECT COUNT(EventId) " + Tables.EVENT.QueryGetSpecificDefFromClause;
                public static readonly string QueryGetFilteredPagedEvents = "SELECT EventId,ParentEventId,Timestamp,EventFrameId,DisplayName,Result,ValueChanged,SourceDefId,StateIdentifier,TraceActivityType,AttributeCount,EvaluationCount,Context,NestedEventId " + Tables.EVENT.QueryGetFilteredFromClause;
                public static readonly string QuerySpecificDefPagedEvents = "SELECT EventId,ParentEventId,Timestamp,EventFrameId,DisplayName,Result,ValueChanged,SourceDefId,StateIdentifier,TraceActivityType,AttributeCount,EvaluationCount,Context,NestedEventId " + Tables.EVENT.QueryGetSpecificDefFromClause;

                // ReSharper disable UnusedMember.Local
                public static class Columns
                {
                    public const string EventId = "EventId";
                    public const string ParentEventId = "ParentEventId";
                    public const string Timestamp = "Timestamp";
                    public const string EventFrameId = "EventFrameId";
                    public const string DisplayName = "DisplayName";
                    public const string Result = "Result";
                    public const string ValueChanged = "ValueChanged";
                    public const string SourceDefId = "SourceDefId";
                    public const string StateIdentifier = "StateIdentifier";
                    public const string TraceActivityType = "TraceActivityType";
                    public const string AttributeCount = "AttributeCount";
                    public const string EvaluationCount = "EvaluationCount";
                    public const string Context = "Context";
                    public const string NestedEventId = "NestedEventId";
                }
                // ReSharper restore UnusedMember.Local
            }

            /// <summary>
            /// Maps each InstrumentationType to a compact integer: its position in the array from
            /// Enum.GetValues. That integer is what FRAME.InstrumentationType stores, and this
            /// table records the integer-to-name pairs so a reader can map them back.
            /// </summary>
            public static class INSTRUMENTATION_TYPE
            {
                /// <summary>
                /// Enum.GetValues orders values by their underlying number, so an enum with values
                /// 0, 5 and 10 would be stored as 0, 1 and 2.
                /// </summary>
                public static InstrumentationType[] IntToType = (InstrumentationType[]) Enum.GetValues(typeof (InstrumentationType));
                /// <summary>
                /// Filled once by the static constructor and read by BeginFrame for every frame.
                /// </summary>
                public static Dictionary<InstrumentationType, int> TypeToInt;
                private static readonly string TableName = "INSTRUMENTATION_TYPE";
                public static readonly int MaxInstrumentationTypeLength = Enum.GetNames(typeof(InstrumentationType)).Max(value => value.Length);
                public static readonly string Create = String.Format("CREATE TABLE {0} ({1} int NOT NULL, {2} nvarchar({3}) NOT NULL);", 
                    TableName, Tables.INSTRUMENTATION_TYPE.Columns.Id, Tables.INSTRUMENTATION_TYPE.Columns.TypeName, Tables.INSTRUMENTATION_TYPE.MaxInstrumentationTypeLength);
                public static readonly string Insert = "INSERT INTO [" + TableName + "] (Id,[Name]) VALUES (@0,@1);";
                public static readonly string QueryGetAllTypes = "SELECT Id,[Name] FROM [" + TableName + "];";

                /// <summary>
                /// Inverts IntToType so BeginFrame can turn a type into its index with one
                /// dictionary lookup.
                /// </summary>
                static INSTRUMENTATION_TYPE()
                {
                    TypeToInt = new Dictionary<InstrumentationType, int>(IntToType.Length);
                    for (var i = 0; i < IntToType.Length; i++)
                    {
                        TypeToInt[IntToType[i]] = i;
                    }
                }

                // ReSharper disable UnusedMember.Local
                public static class Columns
                {
                    public const string Id = "Id";
                    public const string TypeName = "[Name]";
                }
                // ReSharper restore UnusedMember.Local
            }
        }

        /// <summary>
        /// SQLite primary result codes, used in CreateExecutionTrace to tell busy or locked errors
        /// apart from other failures by comparing against SQLiteException.ErrorCode.
        /// </summary>
        internal enum SQLiteErrorCode
        {
            Ok = 0, //SQLITE_OK
            Error = 1, //SQLITE_ERROR
            Internal = 2, //SQLITE_INTERNAL 
            Perm = 3, //SQLITE_PERM 
            Abort = 4, //SQLITE_ABORT 
            Busy = 5, //SQLITE_BUSY 
            Locked = 6, //SQLITE_LOCKED 
            NoMem = 7, //SQLITE_NOMEM 
            ReadOnly = 8, //SQLITE_READONLY 
            Interrupt = 9, //SQLITE_INTERRUPT 
            IOErr = 10, //SQLITE_IOERR 
            Corrupt = 11, //SQLITE_CORRUPT 
            NotFound = 12, //SQLITE_NOTFOUND 
            Full = 13, //SQLITE_FULL 
            CantOpen = 14, //SQLITE_CANTOPEN 
            Protocol = 15, //SQLITE_PROTOCOL 
            Empty = 16, //SQLITE_EMPTY 
            Schema = 17, //SQLITE_SCHEMA 
            TooBig = 18, //SQLITE_TOOBIG 
            Constraint = 19, //SQLITE_CONSTRAINT 
            Mismatch = 20, //SQLITE_MISMATCH 
            Misuse = 21, //SQLITE_MISUSE 
            NOLFS = 22, //SQLITE_NOLFS 
            Auth = 23, //SQLITE_AUTH 
            Format = 24, //SQLITE_FORMAT 
            Range = 25, //SQLITE_RANGE 
            NotADatabase = 26, //SQLITE_NOTADB 
            Row = 100, //SQLITE_ROW 
            Done = 101, //SQLITE_DONE 
        }
        #endregion

        /// <summary>
        /// Counts every event passed to AddEvent over the writer's lifetime; it is never reset and
        /// is separate from the factory's count written to CONFIG.
        /// </summary>
        public int EventCounter { get; private set; }
        /// <summary>
        /// Buffered event rows waiting for the next WritePendingEventRecords; cleared only after a
        /// successful commit.
        /// </summary>
        private readonly List<TraceEvent> _events;
        private readonly List<TraceEventAttribute> _attributes;
        private readonly List<TraceEventEvaluation> _evaluations;
        /// <summary>
        /// Number of records added since the last flush, counting events, attributes and
        /// evaluations together.
        /// </summary>
        private int _pendingRecords;
        private RuleApplicationDef _ruleAppDef;
        /// <summary>
        /// Passed to the TraceEventFactory to control whether superfluous events are generated.
        /// </summary>
        private bool _inculdeSuperfluousEvents;
        /// <summary>
        /// Set by BeginTrace and reused by every short-lived connection, the temporary reader and
        /// the event phase.
        /// </summary>
        private string _connectionString;
        /// <summary>
        /// Open from BeginTrace until Close, holding _frameTx for every frame and aspect insert.
        /// </summary>
        private SQLiteConnection _frameConnection;
        /// <summary>
        /// Exists only while WriteTraceEvents runs; it is disposed and set back to null in its
        /// finally block.
        /// </summary>
        private SQLiteConnection _eventConnection;
        /// <summary>
        /// A single transaction spans the whole frame phase and is committed only in Close.
        /// </summary>
        private SQLiteTransaction _frameTx;
        private SQLiteCommand _frameCmd;
        private SQLiteCommand _aspectCmd;
        private SQLiteCommand _insertEventCmd;
        private SQLiteCommand _insertAttributeCmd;
        private SQLiteCommand _insertEvaluationCmd;
        /// <summary>
        /// Path of the trace file; it stays null until BeginTrace, and Dispose deletes the file at
        /// this path.
        /// </summary>
        private string _dbPath;
        /// <summary>
        /// Read by FrameCount, written into CONFIG by EndTrace and used as the progress value while
        /// frames are written.
        /// </summary>
        private int _frameCount;
        /// <summary>
        /// Trace start; frame and aspect timestamps are stored as ticks relative to this value.
        /// </summary>
        private DateTime _startTime;
        private IInfoResolver _resolver;
        /// <summary>
        /// Total trace length in ticks, set by EndTrace and used as the denominator of
        /// event-generation progress.
        /// </summary>
        private long _totalDurationTicks;

        public SqliteTraceWriter()
        {
            _events = new List<TraceEvent>();
            _attributes = new List<TraceEventAttribute>();
            _evaluations = new List<TraceEventEvaluation>();
        }

        /// <summary>
        /// Closing with isDisposing true commits whatever frames were written but skips index
        /// creation. File.Exists returns false for a null path, so a writer that never began
        /// tracing deletes nothing.
        /// </summary>
        public void Dispose()
        {
            Close(true);
            if (File.Exists(_dbPath))
            {
                FileUtility.TryDeleteFileSystemInfo(new FileInfo(_dbPath));
            }
        }

        /// <summary>
        /// Local time formatted as month/day/year with 24-hour time and milliseconds, stored in the
        /// BeginTrace and EndTrace columns.
        /// </summary>
        private static string CurrentTimestamp
        {
            get
            {
                return DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss.fff");
            }
        }

        /// <summary>
        /// Prepares the three event-phase insert commands on the given connection with typed
        /// parameters in each insert's column order. No transaction is attached here because
        /// WritePendingEventRecords assigns a new one to each command per batch.
        /// </summary>
        private void InitEventWriter(SQLiteConnection eventConnection)
        {
            _insertEventCmd = new SQLiteCommand(Tables.EVENT.Insert, eventConnection);
            _insertEventCmd.Parameters.Add(new SQLiteParameter("@0", DbType.Int32));
            _insertEventCmd.Parameters.Add(new SQLiteParameter("@1", DbType.Int32));
            _insertEventCmd.Parameters.Add(new SQLiteParameter("@2", DbType.Int64));
            _insertEventCmd.Parameters.Add(new SQLiteParameter("@3", DbType.Int64));
            _insertEventCmd.Parameters.Add(new SQLiteParameter("@4", DbType.String));
            _insertEventCmd.Parameters.Add(new SQLiteParameter("@5", DbType.String));
            _insertEventCmd.Parameters.Add(new SQLiteParameter("@6", DbType.Boolean));
            _insertEventCmd.Parameters.Add(new SQLiteParameter("@7", DbType.Guid));
            _insertEventCmd.Parameters.Add(new SQLiteParameter("@8", DbType.String));
            // Fixed-length string sized to the longest TraceActivityType name, since the activity
            // type is written as its enum name.
            _insertEventCmd.Parameters.Add(new SQLiteParameter("@9", DbType.StringFixedLength, Tables.EVENT.MaxActivityTypeLength));
            _insertEventCmd.Parameters.Add(new SQLiteParameter("@10", DbType.Int32));
            _insertEventCmd.Parameters.Add(new SQLiteParameter("@11", DbType.Int32));
            _insertEventCmd.Parameters.Add(new SQLiteParameter("@12", DbType.String));
            _insertEventCmd.Parameters.Add(new SQLiteParameter("@13", DbType.String));
            _insertAttributeCmd = new SQLiteCommand(Tables.EVENT_ATTRIBUTE.Insert, eventConnection);
            _insertAttributeCmd.Parameters.Add(new SQLiteParameter("@0", DbType.Int32));
            _insertAttributeCmd.Parameters.Add(new SQLiteParameter("@1", DbType.String));
            _insertAttributeCmd.Parameters.Add(new SQLiteParameter("@2", DbType.String));
            _insertEvaluationCmd = new SQLiteCommand(Tables.EVENT_EVALUATION.Insert, eventConnection);
            _insertEvaluationCmd.Parameters.Add(new SQLiteParameter("@0", DbType.Int32));
            _insertEvaluationCmd.Parameters.Add(new SQLiteParameter("@1", DbType.Int64));
            _insertEvaluationCmd.Parameters.Add(new SQLiteParameter("@2", DbType.String));
            _insertEvaluationCmd.Parameters.Add(new SQLiteParameter("@3", DbType.Binary));
        }

        /// <summary>
        /// Creates an empty database file, creating its directory first if needed, and returns a
        /// connection string pointing at it. Path.GetDirectoryName returns null for a root or null
        /// path, which is reported as DirectoryNotFoundException.
        /// </summary>
        private static string CreateDatabase(string dbPath)
        {
            string directory = Path.GetDirectoryName(dbPath);
            if (directory == null)
            {
                throw new DirectoryNotFoundException("Invalid directory in path '" + dbPath + "'.");
            }
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            // This must run before any connection opens, because every later connection is built
            // from the string returned here.
            SQLiteConnection.CreateFile(dbPath);

            SQLiteConnectionStringBuilder connectionStringBuilder = new SQLiteConnectionStringBuilder()
            {
                DataSource = dbPath
            };

            return connectionStringBuilder.ToString();
        }

        /// <summary>
        /// establish database
        /// </summary>
        private static void WriteTableStructure(string connectionString)
        {
            // use own connection to avoid locking issues (i.e., configTxn needs to be committed to ensure UI cancellation behavior
            //   only executed once and to be picked up in fresh connections).
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                // All seven tables are created in one transaction, so a failure leaves none of
                // them behind.
                conn.Open();
                using (SQLiteTransaction configTxn = conn.BeginTransaction())
                {
                    using (SQLiteCommand createConfig = new SQLiteCommand(Tables.CONFIG.Create, conn, configTxn))
                    {
                        createConfig.ExecuteNonQuery();
                    }
                    using (SQLiteCommand createFrameTable = new SQLiteCommand(Tables.FRAME.Create, conn, configTxn))
                    {
                        createFrameTable.ExecuteNonQuery();
                    }
                    using (SQLiteCommand createAspectTable = new SQLiteCommand(Tables.ASPECT.Create, conn, configTxn))
                    {
                        createAspectTable.ExecuteNonQuery();
                    }
                    using (SQLiteCommand createEventTable = new SQLiteCommand(Tables.EVENT.Create, conn, configTxn))
                    {
                        createEventTable.ExecuteNonQuery();
                    }
                    using (SQLiteCommand createEventAttributeTable = new SQLiteCommand(Tables.EVENT_ATTRIBUTE.Create, conn, configTxn))
                    {
                        createEventAttributeTable.ExecuteNonQuery();
                    }
                    using (SQLiteCommand createEventEvaluationTable = new SQLiteCommand(Tables.EVENT_EVALUATION.Create, conn, configTxn))
                    {
                        createEventEvaluationTable.ExecuteNonQuery();
                    }
                    using (SQLiteCommand createInstrumentationTypeTable = new SQLiteCommand(Tables.INSTRUMENTATION_TYPE.Create, conn, configTxn))
                    {
                        createInstrumentationTypeTable.ExecuteNonQuery();
                    }
                    configTxn.Commit();
                }
            }
        }

        /// <summary>
        /// Writes the single CONFIG row and the instrumentation type map inside _frameTx, so they
        /// become durable only when Close commits. _frameConnection and _frameTx must already be
        /// open, which BeginTrace ensures.
        /// </summary>
        private void InitializeDbConfigTable(DateTime timestamp, Guid sessionId)
        {
            using (SQLiteCommand configCmd = new SQLiteCommand(Tables.CONFIG.Insert, _frameConnection, _frameTx))
            {
                configCmd.Parameters.Add(new SQLiteParameter("@0", SqliteTraceWriterVersion));
                configCmd.Parameters.Add(new SQLiteParameter("@1", _ruleAppDef.Guid));
                // No value is assigned to @2, so RootFrameId is left unset by this insert.
                configCmd.Parameters.Add(new SQLiteParameter("@2", DbType.AnsiString));
                configCmd.Parameters.Add(new SQLiteParameter("@3", timestamp.Ticks));
                configCmd.Parameters.Add(new SQLiteParameter("@4", CurrentTimestamp));
                configCmd.Parameters.Add(new SQLiteParameter("@5", Tables.CONFIG.FrameCountDefault));
                configCmd.Parameters.Add(new SQLiteParameter("@6", Tables.CONFIG.EventCountDefault));
                // The rule application def is stored as XML text so the reader can rebuild it from
                // the file alone.
                StringBuilder sb = new StringBuilder();
                using (XmlWriter xmlWriter = XmlWriter.Create(sb))
                {
                    XmlSerializer serializer = new XmlSerializer(_ruleAppDef.GetType());
                    // Serializing under the invariant culture keeps numbers and dates in the XML
                    // independent of the current thread's culture.
                    using (CultureUtility.SwitchThreadCultureToInvariant())
                    {
                        serializer.Serialize(xmlWriter, _ruleAppDef);
                    }
                }
                configCmd.Parameters.Add(new SQLiteParameter("@7", sb.ToString()));
                configCmd.ExecuteNonQuery();
            }

            // Write instrumentation type map to database.
            using (SQLiteCommand instrumentationTypeCmd = new SQLiteCommand(Tables.INSTRUMENTATION_TYPE.Insert, _frameConnection, _frameTx))
            {
                instrumentationTypeCmd.Parameters.Add(new SQLiteParameter("@0", DbType.Int32));
                instrumentationTypeCmd.Parameters.Add(new SQLiteParameter("@1", DbType.StringFixedLength, Tables.INSTRUMENTATION_TYPE.MaxInstrumentationTypeLength));
                // Inserts one row per enum value, pairing the index that BeginFrame stores with
                // the value's name.
                for (var intlInstrumentationType = 0; intlInstrumentationType < Tables.INSTRUMENTATION_TYPE.IntToType.Length; intlInstrumentationType++)
                {
                    instrumentationTypeCmd.Parameters[0].Value = intlInstrumentationType;
                    instrumentationTypeCmd.Parameters[1].Value = Tables.INSTRUMENTATION_TYPE.IntToType[intlInstrumentationType].ToString();
                    instrumentationTypeCmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Creates the two commands reused for every frame and aspect, both bound to
        /// _frameConnection and _frameTx; BeginFrame and RecordAspect only change parameter values
        /// and execute them.
        /// </summary>
        private void PrepareTraceFrameInsertStatements()
        {
            _frameCmd = new SQLiteCommand(Tables.FRAME.Insert, _frameConnection, _frameTx);
            _frameCmd.Parameters.Add(new SQLiteParameter("@0", DbType.Int64));
            _frameCmd.Parameters.Add(new SQLiteParameter("@1", DbType.Int64));
            _frameCmd.Parameters.Add(new SQLiteParameter("@2", DbType.Int64));
            _frameCmd.Parameters.Add(new SQLiteParameter("@3", DbType.Int32));
            _frameCmd.Parameters.Add(new SQLiteParameter("@4", DbType.Guid));
            _frameCmd.Parameters.Add(new SQLiteParameter("@5", DbType.Int32));
            _aspectCmd = new SQLiteCommand(Tables.ASPECT.Insert, _frameConnection, _frameTx);
            _aspectCmd.Parameters.Add(new SQLiteParameter("@0", DbType.Int64));
            _aspectCmd.Parameters.Add(new SQLiteParameter("@1", DbType.Int64));
            _aspectCmd.Parameters.Add(new SQLiteParameter("@2", DbType.StringFixedLength, Tables.ASPECT.MaxAspectNameLength));
            _aspectCmd.Parameters.Add(new SQLiteParameter("@3", DbType.StringFixedLength, Tables.ASPECT.MaxAspectTypeLength));
            _aspectCmd.Parameters.Add(new SQLiteParameter("@4", DbType.String));
        }

        /// <summary>
        /// Builds the frame and aspect indices after the frame transaction has been committed.
        /// Called from Close only when not disposing. The progress value passed here is the frame
        /// count, not a percentage.
        /// </summary>
        private void WriteFrameIndices()
        {
            UpdateProgress(_frameCount, "Indexing trace frames...");

            // use own connection to avoid locking issues (i.e., configTxn needs to be committed to ensure UI cancellation behavior
            //   only executed once and to be picked up in fresh connections).
            using (SQLiteConnection conn = new SQLiteConnection(_connectionString))
            {
                conn.Open();
                using (SQLiteTransaction indexTxn = conn.BeginTransaction())
                {
                    using (SQLiteCommand createFrameIndex = new SQLiteCommand(Tables.FRAME.CreateFrameIndex, conn, indexTxn))
                    {
                        createFrameIndex.ExecuteNonQuery();
                    }
                    using (SQLiteCommand createParentFrameIndex = new SQLiteCommand(Tables.FRAME.CreateParentFrameIndex, conn, indexTxn))
                    {
                        createParentFrameIndex.ExecuteNonQuery();
                    }
                    using (SQLiteCommand createAspectIndex = new SQLiteCommand(Tables.ASPECT.CreateFrameIndex, conn, indexTxn))
                    {
                        createAspectIndex.ExecuteNonQuery();
                    }
                    indexTxn.Commit();
                }
            }
        }

        /// <summary>
        /// Flushes all buffered events, then attributes, then evaluations in one transaction on
        /// _eventConnection. If any insert throws, the transaction is disposed uncommitted, which
        /// rolls the batch back, and the buffers keep their contents.
        /// </summary>
        private void WritePendingEventRecords()
        {
            using (SQLiteTransaction txn = _eventConnection.BeginTransaction())
            {
                _insertEventCmd.Transaction = txn;
                foreach (TraceEvent traceEvent in _events)
                {
                    _insertEventCmd.Parameters[0].Value = traceEvent.EventId;
                    _insertEventCmd.Parameters[1].Value = traceEvent.ParentEventId;
                    _insertEventCmd.Parameters[2].Value = traceEvent.Timestamp.Ticks;
                    _insertEventCmd.Parameters[3].Value = traceEvent.EventFrameId;
                    _insertEventCmd.Parameters[4].Value = traceEvent.DisplayName;
                    // Result, StateIdentifier and Context map null to DBNull because their columns
                    // allow nulls; DisplayName is passed as is because its column is NOT NULL.
                    _insertEventCmd.Parameters[5].Value = (object)traceEvent.Result ?? DBNull.Value;
                    // Stored as 1 or 0 for the bit column.
                    _insertEventCmd.Parameters[6].Value = traceEvent.ValueChanged ? 1 : 0;
                    _insertEventCmd.Parameters[7].Value = traceEvent.SourceDefId;
                    _insertEventCmd.Parameters[8].Value = (object)traceEvent.StateIdentifier ?? DBNull.Value;
                    // Stored as the enum name, which is why the column and parameter are sized by
                    // MaxActivityTypeLength.
                    _insertEventCmd.Parameters[9].Value = traceEvent.ActivityType.ToString();
                    _insertEventCmd.Parameters[10].Value = traceEvent.AttributeCount;
                    _insertEventCmd.Parameters[11].Value = traceEvent.EvaluationCount;
                    _insertEventCmd.Parameters[12].Value = (object)traceEvent.Context ?? DBNull.Value;
                    _insertEventCmd.Parameters[13].Value = traceEvent.NestedEventId;
                    _insertEventCmd.ExecuteNonQuery();
                }
                _insertAttributeCmd.Transaction = txn;
                foreach (TraceEventAttribute eventAttribute in _attributes)
                {
                    _insertAttributeCmd.Parameters[0].Value = eventAttribute.EventId;
                    _insertAttributeCmd.Parameters[1].Value = eventAttribute.Name;
                    _insertAttributeCmd.Parameters[2].Value = (object)eventAttribute.Value ?? DBNull.Value;
                    _insertAttributeCmd.ExecuteNonQuery();
                }
                _insertEvaluationCmd.Transaction = txn;
                foreach (TraceEventEvaluation eventEvaluation in _evaluations)
                {
                    _insertEvaluationCmd.Parameters[0].Value = eventEvaluation.EventId;
                    _insertEvaluationCmd.Parameters[1].Value = eventEvaluation.RootFrameId;
                    _insertEvaluationCmd.Parameters[2].Value = eventEvaluation.DisplayName;
                    // Each evaluation detail is serialized into a fresh memory stream, and the
                    // resulting byte array becomes the binary Data value.
                    using (MemoryStream stream = new MemoryStream())
                    {
                        eventEvaluation.EvaluationDetail.SerializeEvalDetail(stream);
                        _insertEvaluationCmd.Parameters[3].Value = stream.ToArray();
                    }
                    _insertEvaluationCmd.ExecuteNonQuery();
                }
                txn.Commit();
                // Progress is reported from the last buffered event's timestamp; an empty batch
                // commits nothing and reports nothing.
                if (_events.Any())
                {
                    UpdateTraceEventGenerationProgress(_events.Last().Timestamp.Ticks, "Generating trace events...");
                }
                _events.Clear();
                _attributes.Clear();
                _evaluations.Clear();
            }
        }

        /// <summary>
        /// Called after each buffered record. The counter runs 1, 2, … up to 5001 and, on the next
        /// add, the whole buffer of 5002 records is written and the counter returns to 0.
        /// </summary>
        private void CheckPendingEventRecordBuffer()
        {
            if (_pendingRecords > EventRecordBufferSize)
            {
                WritePendingEventRecords();
                _events.Clear();
                _attributes.Clear();
                _evaluations.Clear();
                _pendingRecords = 0;
            }
            else
            {
                _pendingRecords++;
            }
        }

        /// <summary>
        /// Buffers the event and counts it; the event reaches the database only when the buffer
        /// threshold is passed or when WriteTraceEvents flushes the remainder.
        /// </summary>
        void ITraceEventWriter.AddEvent(TraceEvent traceEvent)
        {
            _events.Add(traceEvent);
            EventCounter++;
            CheckPendingEventRecordBuffer();
        }

        /// <summary>
        /// Attributes share the same buffer threshold as events, so a mix of records can trigger a
        /// flush.
        /// </summary>
        void ITraceEventWriter.AddAttribute(TraceEventAttribute attribute)
        {
            _attributes.Add(attribute);
            CheckPendingEventRecordBuffer();
        }

        void ITraceEventWriter.AddEvaluation(TraceEventEvaluation evaluation)
        {
            _evaluations.Add(evaluation);
            CheckPendingEventRecordBuffer();
        }

        /// <summary>
        /// Runs the event phase over an already written frame trace. It opens a dedicated
        /// connection and prepares the insert commands, then hands this writer to a
        /// TraceEventFactory together with the trace's root frame. It flushes whatever is still
        /// buffered and records the factory's event count in CONFIG.
        /// </summary>
        private void WriteTraceEvents(IExecutionTrace trace)
        {
            // use own connection to avoid locking issues (i.e., configTxn needs to be committed to ensure UI cancellation behavior
            //   only executed once and to be picked up in fresh connections).
            _eventConnection = new SQLiteConnection(_connectionString);
            try
            {
                _eventConnection.Open();
                InitEventWriter(_eventConnection);
                UpdateTraceEventGenerationProgress(_startTime.Ticks, "Generating trace events...");
                // This writer is passed as the factory's ITraceEventWriter, so records given to
                // AddEvent, AddAttribute and AddEvaluation land in this writer's buffers.
                TraceEventFactory factory = new TraceEventFactory(_resolver, _inculdeSuperfluousEvents, this);
                factory.Generate(trace.GetRootFrame());
                // Writes the last partial batch, which is never large enough to have triggered a
                // flush.
                WritePendingEventRecords();
                // Runs without an explicit transaction on the event connection; once it completes,
                // EventCount is no longer negative, which tells CreateExecutionTrace the events
                // already exist.
                using (SQLiteCommand cmd = new SQLiteCommand(Tables.CONFIG.UpdateEventCount, _eventConnection))
                {
                    cmd.Parameters.Add(new SQLiteParameter("@0", factory.EventCount));
                    cmd.ExecuteNonQuery();
                }
            }
            finally
            {
                // Dispose of the insert event commands here instead of neccessarily in the Close() method because this method is the only place they are used.
                _insertEventCmd?.Dispose();
                _insertAttributeCmd?.Dispose();
                _insertEvaluationCmd?.Dispose();
                _eventConnection.Dispose();
                _eventConnection = null;
            }
        }

        /// <summary>
        /// Builds the event, source-def and child-table indices on a fresh connection after all
        /// event rows are committed.
        /// </summary>
        private void WriteTraceEventIndices()
        {
            UpdateProgress(100, "Indexing trace events...");

            // use own connection to avoid locking issues (i.e., configTxn needs to be committed to ensure UI cancellation behavior
            //   only executed once and to be picked up in fresh connections).
            using (SQLiteConnection conn = new SQLiteConnection(_connectionString))
            {
                conn.Open();
                using (SQLiteTransaction indexTxn = conn.BeginTransaction())
                {
                    using (SQLiteCommand createEventIndex = new SQLiteCommand(Tables.EVENT.CreateEventIndex, conn, indexTxn))
                    {
                        createEventIndex.ExecuteNonQuery();
                    }
                    using (SQLiteCommand createSourceDefIdIndex = new SQLiteCommand(Tables.EVENT.CreateSourceDefIdIndex, conn, indexTxn))
                    {
                        createSourceDefIdIndex.ExecuteNonQuery();
                    }
                    using (SQLiteCommand createEventAttributeIndex = new SQLiteCommand(Tables.EVENT_ATTRIBUTE.CreateEventIndex, conn, indexTxn))
                    {
                        createEventAttributeIndex.ExecuteNonQuery();
                    }
                    using (SQLiteCommand createEventEvaluationIndex = new SQLiteCommand(Tables.EVENT_EVALUATION.CreateEventIndex, conn, indexTxn))
                    {
                        createEventEvaluationIndex.ExecuteNonQuery();
                    }
                    indexTxn.Commit();
                }
            }
        }

        public event ProgressUpdateEventHandler ProgressUpdated;

        /// <summary>
        /// The first argument is a frame count in some callers and a percentage in others,
        /// depending on the phase.
        /// </summary>
        private void UpdateProgress(int frameNumber, string message)
        {
            if (ProgressUpdated != null)
            {
                ProgressUpdated(this, new ProgressUpdateEventArgs(frameNumber, message));
            }
        }

        /// <summary>
        /// Converts a tick value to a percentage of the trace length. For example, with a
        /// 2,000,000-tick trace, 500,000 ticks reports 25. A zero duration divides by 1 to avoid
        /// division by zero.
        /// </summary>
        private void UpdateTraceEventGenerationProgress(long eventTicks, string message)
        {
            UpdateProgress((int)(100 * eventTicks / (_totalDurationTicks == 0 ? 1 : _totalDurationTicks)), message);
        }

        /// <summary>
        /// Bumps the frame total and reports progress at 1000, 2000 and each later multiple of 1000
        /// frames.
        /// </summary>
        private void IncrementFrameCounter()
        {
            // increment and update the progress bar every 1,000 frames
            // this is a thread safe increment
            Interlocked.Increment(ref _frameCount);
            if (_frameCount % 1000 == 0)
            {
                UpdateProgress(_frameCount, "Writing trace frames...");
            }
        }

        /// <summary>
        /// Chooses the temp category by hosting mode and names the file from the session id's hash
        /// code. The same session id always yields the same path, so a later trace for that session
        /// reuses the file name.
        /// </summary>
        public static string GetTraceFilePath(Guid sessionId, bool hostedInProcess)
        {
            if (!hostedInProcess)
            {
                // If debugger is hosted out-of-process, then put the trace file in the "shared" location.  We hash the GUID session id into a string and append it to the file name to make it unique.
                return Path.Combine(TempStore.GetTempPath(TempStore.TempFileCategory.ExternalTrace),
                    String.Format(TraceFileNameTemplate, sessionId.GetHashCode().ToString("X8")));
            }
            // If debugger is hosted in-process, then put the trace file in the normal temp storage location.  We hash the GUID session id into a string and append it to the file name to make it unique.
            return Path.Combine(TempStore.GetTempPath(TempStore.TempFileCategory.ExecutionTrace),
                String.Format(TraceFileNameTemplate, sessionId.GetHashCode().ToString("X8")));
        }

        #region ITraceWriter Members

        #region Trace Methods

        /// <summary>
        /// Must be called once before any frame or aspect is recorded. It creates the file and
        /// commits the schema on a separate connection, then opens the frame connection and its
        /// transaction and writes the CONFIG row and the type map inside that transaction. A second
        /// call while the frame connection is open throws RuleException.
        /// </summary>
        public void BeginTrace(DateTime timestamp, IInfoResolver resolver, Guid sessionId, bool includeSuperfluousTraceEvents, CancellationToken cancelToken)
        {
            if (_frameConnection != null)
            {
                throw new RuleException("TraceWriter already begun tracing.");
            }
            _startTime = timestamp;
            _resolver = resolver;
            _ruleAppDef = _resolver.GetRuleApplicationDef();
            _inculdeSuperfluousEvents = includeSuperfluousTraceEvents;

            // The file is always placed in the in-process temp location here, regardless of how
            // the caller is hosted.
            _dbPath = GetTraceFilePath(sessionId, true);
                // true hosted in process means the trace must be initialized in the same process (hosted in process means debugger is running inside IDE process)

            _connectionString = CreateDatabase(_dbPath);
            // The schema is committed before the frame connection opens, so later connections see
            // the tables even if the frame transaction is never committed.
            WriteTableStructure(_connectionString);
            _frameConnection = new SQLiteConnection(_connectionString);
            _frameConnection.Open();
            _frameTx = _frameConnection.BeginTransaction();
            InitializeDbConfigTable(timestamp, sessionId);
            PrepareTraceFrameInsertStatements();
        }

        /// <summary>
        /// Writes the end time and the final frame count into CONFIG inside the still-open frame
        /// transaction and stores the trace length for progress reporting. Nothing here commits;
        /// Close does that.
        /// </summary>
        public void EndTrace(DateTime timestamp)
        {
            // update number of frames now that we know it
            using (SQLiteCommand cmd = new SQLiteCommand(Tables.CONFIG.UpdateFrameCount, _frameConnection, _frameTx))
            {
                cmd.Parameters.Add(new SQLiteParameter("@0", CurrentTimestamp));
                cmd.Parameters.Add(new SQLiteParameter("@1", FrameCount));
                cmd.ExecuteNonQuery();
            }
            // The difference between end and start in ticks becomes the denominator used by
            // UpdateTraceEventGenerationProgress.
            _totalDurationTicks = (timestamp.Ticks - _startTime.Ticks);
        }

        #endregion

        #region Frame Methods

        /// <summary>
        /// Inserts one FRAME row through the prepared command in the open frame transaction;
        /// BeginTrace must have run, or _frameCmd is null.
        /// </summary>
        public void BeginFrame(DateTime timestamp, InstrumentationType type, long frameId, long parentFrameId, Guid containerId, int infoId)
        {
            // Stored relative to the trace start: a frame 1.5 ms after the start is stored as
            // 15,000 ticks.
            _frameCmd.Parameters[0].Value = (timestamp - _startTime).Ticks;
            _frameCmd.Parameters[1].Value = frameId;
            _frameCmd.Parameters[2].Value = parentFrameId;
            // Stores the type's index from INSTRUMENTATION_TYPE rather than its enum value; a type
            // missing from the map throws KeyNotFoundException.
            _frameCmd.Parameters[3].Value = Tables.INSTRUMENTATION_TYPE.TypeToInt[type];
            _frameCmd.Parameters[4].Value = containerId;
            _frameCmd.Parameters[5].Value = infoId;
            _frameCmd.ExecuteNonQuery();
            IncrementFrameCounter();
        }

        /// <summary>
        /// Frames are recorded only when they begin; nothing is written when a frame ends.
        /// </summary>
        public void EndFrame(DateTime timestamp, InstrumentationType type, long frameId, long parentFrameId)
        {
        }

        #endregion

        #region Aspect Methods

        /// <summary>
        /// Inserts one ASPECT row tied to a frame id through the prepared command in the frame
        /// transaction. Its timestamp is relative to the trace start, as in BeginFrame, and a null
        /// value is stored as a database null.
        /// </summary>
        public void RecordAspect(DateTime timestamp, long frameId, string name, string value, TraceDataType dataType)
        {
            _aspectCmd.Parameters[0].Value = (timestamp - _startTime).Ticks;
            _aspectCmd.Parameters[1].Value = frameId;
            _aspectCmd.Parameters[2].Value = name;
            _aspectCmd.Parameters[3].Value = dataType;
            _aspectCmd.Parameters[4].Value = (object)value ?? DBNull.Value;
            _aspectCmd.ExecuteNonQuery();
        }

        #endregion

        #region Lifecycle Methods

        /// <summary>
        /// Commits and releases the frame phase. The prepared commands are disposed first, then the
        /// transaction is committed and the connection disposed. Frame indices are built only when
        /// isDisposing is false. A second call, or a call before BeginTrace, returns immediately
        /// because _frameConnection is null.
        /// </summary>
        public void Close(bool isDisposing)
        {
            if (_frameConnection == null)
            {
                return;
            }

            // must dispose of these guys first or the commit will throw a SQLite step error because there wil le a connection open
            if (_frameCmd != null)
            {
                _frameCmd.Dispose();
                _frameCmd = null;
            }
            if (_aspectCmd != null)
            {
                _aspectCmd.Dispose();
                _aspectCmd = null;
            }

            // Commit frame write transaction here instead of the more natural EndTrace method because if the trace is abandoned in the middle of writing the trace file,
            // the rest of the EndTrace method will not execute, and the trace frames (but not events) will be orphaned from its parent config information which is required by
            // the trace viewer at playback, e.g., to reconstitute rule application def, to display a trace instance, etc.  By putting the commit up here, we ensure that all
            // of our traces are self-sufficient even when the IDE terminates before completion.

            if (_frameTx != null)
            {
                _frameTx.Commit();
                _frameTx.Dispose();
                _frameTx = null;
            }

            _frameConnection.Dispose();
            _frameConnection = null;

            // we want to index at the end of the trace, but NOT at the close of a pending trace write
            // if the user aborts the trace and indexes don't exist, no big deal and we save the index writing time
            if (!isDisposing)
            {
                // Runs after the frame connection is gone, on its own connection, so index
                // creation sees the committed frame rows.
                WriteFrameIndices();
            }
        }

        #endregion

        #region Trace Reader

        public int FrameCount
        {
            get { return _frameCount; }
        }

        /// <summary>
        /// Call after Close so the frame rows are committed. It opens a temporary reader on the
        /// trace file and generates and indexes events only when that reader reports a negative
        /// event count. It then copies the file and returns a reader over the copy, leaving the
        /// original free to be written again.
        /// </summary>
        public IExecutionTrace CreateExecutionTrace()
        {
            UpdateProgress(0, "Generating trace events...");
            try
            {
                using (SqliteTraceReader tempTraceReader = new SqliteTraceReader(_connectionString, _resolver))
                {
                    // CONFIG.EventCount stays at its -1 default until WriteTraceEvents completes,
                    // so events are generated once per file and skipped on later calls.
                    if (tempTraceReader.GetEventCount() < 0)
                    {
                        WriteTraceEvents(tempTraceReader);
                        UpdateProgress(100, "Indexing trace events...");
                        WriteTraceEventIndices();
                    }
                }
                // create a new trace file to read from
                // this insures that we can once again write a the existing trace file if 
                // the user decides to run the rule app again
                string tempTraceFile = Path.Combine(TempStore.GetTempPath(TempStore.TempFileCategory.ExecutionTrace), 
                    String.Format(TraceReaderFileNameTemplate, Guid.NewGuid().GetHashCode().ToString("X8")));
                // File.Copy without overwrite throws if the destination already exists.
                File.Copy(_dbPath, tempTraceFile);
                UpdateProgress(100, "Trace event generation complete.");
                FileInfo fi = new FileInfo(tempTraceFile);
                return new SqliteTraceReader(fi, _resolver, true);
            }
            catch (SQLiteException se)
            {
                UpdateProgress(100, "Trace event generation failed.");
                // Busy and locked errors are rethrown as a plain Exception with a short message,
                // keeping the original as the inner exception; other SQLite errors propagate
                // unchanged.
                if (se.ErrorCode == (int)SQLiteErrorCode.Busy || se.ErrorCode == (int)SQLiteErrorCode.Locked)
                {
                    throw new Exception("The database is locked.", se);
                }
                throw;
            }
            catch
            {
                // Any other failure also reports failed progress before propagating, so a progress
                // display does not stay stuck.
                UpdateProgress(100, "Trace event generation failed.");
                throw;
            }
        }

        #endregion

        #endregion
    }
}
