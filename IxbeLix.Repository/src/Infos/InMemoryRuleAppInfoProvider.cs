/*
 * Keeps every info object for one RuleApplicationDef in an in-memory list indexed by ids from a
 * shared counter, with a tracking record per id that holds its build state. The constructor
 * creates the single RuleApplicationInfo through NewInfo, which also sets the lazy accessor read
 * by RuleApplicationInfo, Errors, HasErrors and GetSourceDefInfo; any later request for another
 * one is refused. XML schema sets are built on first request and then kept: one exported from the
 * def itself, and one for each end point name. ReadOnlyInfoCollection lets callers enumerate and
 * search a list through an interface type.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Schema;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.SchemaOperations;
using IxbeLix.Repository.Vocabulary;

namespace IxbeLix.Repository.Infos
{
	internal class InMemoryRuleAppInfoProvider : IRuleAppInfoProvider
	{
		/// <summary>
		/// Keyed by info id; the build-state methods throw InvalidOperationException for any id
		/// that is missing here.
		/// </summary>
		private readonly Dictionary<int, InfoTrackingRecord> _infosTrackingRecords = new Dictionary<int, InfoTrackingRecord>();
		/// <summary>
		/// Slot n holds the info with id n; slots 0 and 1 are never given an id and stay null.
		/// </summary>
		private readonly List<IInfo> _infos = new List<IInfo>();
		private Lazy<RuleApplicationInfo> _innerRuleAppInfo;
		private readonly RuleApplicationDef _ruleAppDef;
		private readonly ConcurrentDictionary<string, XmlSchemaSet> _xmlSchemaSets;
		private readonly Lazy<XmlSchemaSet> _unboundXmlSchemaSet;

		public static InMemoryRuleAppInfoProvider CreateNew(RuleApplicationDef ruleAppDef)
		{
			return new InMemoryRuleAppInfoProvider(ruleAppDef);
		}

		/// <summary>
		/// Both counters start at 1 and are advanced with Interlocked.Increment, so the first id or
		/// sequence number handed out is 2.
		/// </summary>
		private int _nextValueLoadSeq = 1;
		private int _nextInfoId = 1;

		private InMemoryRuleAppInfoProvider(RuleApplicationDef ruleAppDef)
		{
			_ruleAppDef = ruleAppDef;
			_xmlSchemaSets = new ConcurrentDictionary<string, XmlSchemaSet>();
			_unboundXmlSchemaSet = new Lazy<XmlSchemaSet>(() =>
			{
				var exporter = new XmlSchemaExport();
				String xsd;
				exporter.ExportInternalSchemaToXsd(_ruleAppDef, out xsd, false);
				var xmlSchematSet = new XmlSchemaSet();
				using (var xsdReader = XmlReader.Create(new StringReader(xsd)))
				{
					xmlSchematSet.Add(XmlSchema.Read(xsdReader, null));
				}
				return xmlSchematSet;
			});
			// Going through NewInfo gives it an id, a slot and a tracking record, and it sets
			// _innerRuleAppInfo, which every member that reads RuleApplicationInfo depends on.
			var ruleAppInfo = NewInfo<RuleApplicationInfo>();
			ruleAppInfo.RuleApplicationInfoUniqueId = Guid.NewGuid();
		}

		#region IRuleAppInfoProvider Members

		public RuleApplicationInfo RuleApplicationInfo
		{
			get { return _innerRuleAppInfo.Value; }
		}

		public SourceDefInfo GetSourceDefInfo(Guid defGuid)
		{
			return _innerRuleAppInfo.Value.GetSourceDefInfo(defGuid);
		}

		public RuleApplicationDef GetRuleApplicationDef()
		{
			return _ruleAppDef;
		}

		public IQueryable<ValueInfo> GetValuesOfDataType(DataTypeInfo dataTypeInfo)
		{
			List<ValueInfo> values = new List<ValueInfo>();

			// A value is kept only while its own ParentContainer is being scanned, so a value
			// listed under another container is not collected there.
			foreach (ContainerInfo container in this.Containers)
			{
				ContainerInfo currentContainer = container;
				values.AddRange(
					container.Values.Where(info => info.DataType == dataTypeInfo && info.ParentContainer == currentContainer));
			}

			return values.AsQueryable();
		}

		public int GetNextValueLoadSeq()
		{
			return Interlocked.Increment(ref _nextValueLoadSeq);
		}

		internal int GetNextInfoId()
		{
			return Interlocked.Increment(ref _nextInfoId);
		}

		public TInfo NewInfo<TInfo>()
			where TInfo : class, IInfo
		{
			var infoId = GetNextInfoId();
			// The id is taken before this check, so a refused call still uses up one id.
			if (typeof (TInfo) == typeof (RuleApplicationInfo) && _innerRuleAppInfo != null)
				throw new InvalidOperationException(
					"Cannot create new RuleApplicationInfo on this provider instance; context rule application is already set.");

			var newInfo = (TInfo) Activator.CreateInstance(typeof (TInfo));
			newInfo.InfoId = infoId;
			// Pads the list with nulls up to the new id; for example, the first call gets id 2 and
			// grows an empty list to three entries, then fills slot 2.
			while (_infos.Count <= infoId)
			{
				_infos.Add(null);
			}
			_infos[infoId] = newInfo;
			if (typeof (TInfo) == typeof (RuleApplicationInfo))
				_innerRuleAppInfo = new Lazy<RuleApplicationInfo>(() => (RuleApplicationInfo) _infos[infoId]);

			var newTrackingRecord = new InfoTrackingRecord();
			newTrackingRecord.InfoId = infoId;
			newTrackingRecord.InfoTypeName = typeof (TInfo).Name;
			_infosTrackingRecords[infoId] = newTrackingRecord;

			// The info is already stored and tracked by this point, so setup code can reach it by
			// id through GetInfo or the build-state methods.
			if (newInfo is IRequiresInfoProvider)
				((IRequiresInfoProvider) newInfo).SetInfoProvider(this);

			if (newInfo is IInitializeNewInfo)
				((IInitializeNewInfo) newInfo).InitializeNewInfo(this);
			return newInfo;
		}

		public TInfo GetInfo<TInfo>(int infoId)
			where TInfo : class, IInfo
		{
			// Ids past the end and padded slots give null; a stored info of another type throws
			// InvalidCastException.
			return infoId >= _infos.Count ? null : (TInfo) _infos[infoId];
		}

		public IQueryable<TInfo> GetInfos<TInfo>()
			where TInfo : class, IInfo
		{
			// OfType skips both the null slots and infos of other types.
			return _infos.OfType<TInfo>().AsQueryable();
		}

		public IQueryable<ContainerInfo> Containers
		{
			get { return GetInfos<ContainerInfo>(); }
		}

		private InfoTrackingRecord GetInfoTrackingRecordFor(int infoId)
		{
			InfoTrackingRecord trackingRecord;
			if (_infosTrackingRecords.TryGetValue(infoId, out trackingRecord))
			{
				return trackingRecord;
			}
			throw new InvalidOperationException("No tracking record exists for requested info.");
		}

		public bool IsBuilt(int infoId)
		{
			return GetInfoTrackingRecordFor(infoId).IsBuilt;
		}

		public bool IsBuilding(int infoId)
		{
			return GetInfoTrackingRecordFor(infoId).IsBuilding;
		}

		/// <summary>
		/// Starting a build clears IsBuilt, so an info counts as built only after
		/// CompletedBuilding.
		/// </summary>
		public void StartedBuilding(int infoId)
		{
			var trackingRecord = GetInfoTrackingRecordFor(infoId);
			trackingRecord.IsBuilding = true;
			trackingRecord.IsBuilt = false;
		}

		public void CompletedBuilding(int infoId)
		{
			var trackingRecord = GetInfoTrackingRecordFor(infoId);
			trackingRecord.IsBuilding = false;
			trackingRecord.IsBuilt = true;
		}

		public bool HasErrors
		{
			get { return RuleApplicationInfo.HasErrors; }
		}

		public void SaveChanges()
		{
		}

		public XmlSchemaSet GetXmlSchemaDefSchemaSet(string endPointName)
		{
			// A null name selects the schema exported from the def, which the Lazy builds once.
			// Other names are cached by name. Only XmlSchemaDef and DatabaseConnection end points
			// yield a set; any other end point throws RuleException.
			return endPointName == null ? _unboundXmlSchemaSet.Value :
				_xmlSchemaSets.GetOrAdd(endPointName, name =>
				{
					var endPoint = GetRuleApplicationDef().EndPoints[name];
					var xsd = endPoint as XmlSchemaDef;
					if (xsd != null)
						return XsdLoader.GetXmlSchemaSet(xsd);
					var conn = endPoint as DatabaseConnection;
					if (conn != null)
						return XsdLoader.GetXmlSchemaSet(conn);
					throw new RuleException($"Unable to retrieve XML schema for unhanded EndPoint '{endPoint.Name}' ({endPoint.GetType().Name}).");
				});
		}

		public IQueryable<BuildErrorInfo> Errors
		{
			get { return _innerRuleAppInfo.Value.Errors.AsQueryable(); }
		}

		public InfoUsageTable GetInfoUsageTable()
		{
			InfoUsageTable result = new InfoUsageTable();
			// Null slots are skipped, and each stored info adds its usages to the one shared
			// table.
			foreach (var info in _infos)
			{
				if (info != null)
				{
					info.AppendInfoUsages(result);
				}
			}
			return result;
		}
		#endregion
	}

	//Used to expose a list of composed of one or more derived types to another assembly class
	//that accesses the collection by way of base-type interface.
	internal class ReadOnlyInfoCollection<TInfoInterface> : IInfoCollection<TInfoInterface>
		where TInfoInterface : IInfo
	{
		/// <summary>
		/// This is the caller's list and not a copy, so later changes to it show through this view.
		/// </summary>
		protected readonly List<TInfoInterface> _innerCollection;

		public ReadOnlyInfoCollection(List<TInfoInterface> innerCollection)
		{
			_innerCollection = innerCollection;
		}

		#region IInfoCollection Members
		TInfoInterface IInfoCollection<TInfoInterface>.GetMember(Func<TInfoInterface, bool> predicate)
		{
			return _innerCollection.AsQueryable().FirstOrDefault(predicate);
		}
		public int Count
		{
			get { return _innerCollection.Count; }
		}
		#endregion

		#region IEnumerable Implementation

		IEnumerator<TInfoInterface> IEnumerable<TInfoInterface>.GetEnumerator()
		{
			return _innerCollection.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _innerCollection.GetEnumerator();
		}
		#endregion
	}
}
