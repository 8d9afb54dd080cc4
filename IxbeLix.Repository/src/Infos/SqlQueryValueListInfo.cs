/*
 * Models a value list filled from a SQL query, together with the bindings for that query's
 * parameters. SqlQueryValueListInfo creates its parameter collection in Initialize. Every change
 * to that collection sets Parameters_HasMembers and drops the cached read-only view, which the
 * interface Parameters property rebuilds on demand. The info reports that it consumes its source
 * query and takes its version-date requirement from that query.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Repository.Infos
{
	internal class ReadOnlySqlQueryValueListInfoParametersCollection : ReadOnlyInfoCollection<ISqlQueryValueListParameterInfo>, ISqlQueryValueListInfoParametersCollection
	{
		internal ReadOnlySqlQueryValueListInfoParametersCollection(List<ISqlQueryValueListParameterInfo> inner) : base(inner)
		{
		}
	}

	internal class SqlQueryValueListInfoParametersCollection : InfoCollection<SqlQueryValueListParameterInfo, ISqlQueryValueListParameterInfo>
	{
		private ReadOnlySqlQueryValueListInfoParametersCollection _readOnlyCopy;
		public SqlQueryValueListInfo SqlQueryValueListInfo { get; private set; }
		public SqlQueryValueListInfoParametersCollection(SqlQueryValueListInfo parentInfo) : base(parentInfo.Provider, null)
		{
			this.SqlQueryValueListInfo = parentInfo;
		}

		public ReadOnlySqlQueryValueListInfoParametersCollection ReadOnly
		{
			get
			{
				if (_readOnlyCopy == null)
				{
					_readOnlyCopy = new ReadOnlySqlQueryValueListInfoParametersCollection(this.ToReadOnlyList());
				}
				return _readOnlyCopy;
			}
		}

		protected override void _onCollectionChanged(CollectionChangeEventArgs e)
		{
			this.SqlQueryValueListInfo.Parameters_HasMembers = true;
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
	}

	internal class SqlQueryValueListInfo : ValueListInfo, ISqlQueryValueListInfo
	{
		private SqlQueryValueListInfoParametersCollection _parameters;

		protected override void Initialize()
		{
			base.Initialize();
			_parameters = new SqlQueryValueListInfoParametersCollection(this);
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);

			// Records the source query as consumed, so usage tracking links this list to it.
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, this.SourceQuery);
		}

		ISqlQueryInfo ISqlQueryValueListInfo.SourceQuery
		{
			get
			{
				return this.SourceQuery;
			}
		}

		ISqlQueryValueListInfoParametersCollection ISqlQueryValueListInfo.Parameters
		{
			get
			{
				return this.Parameters.ReadOnly;
			}
		}

		public string ValueColumnName { get; set; }
		public string DisplayNameColumnName { get; set; }

		public SqlQueryInfo SourceQuery { get; set; }
		public SqlQueryValueListInfoParametersCollection Parameters
		{
			get
			{
				return _parameters;
			}
		}

		public bool Parameters_HasMembers { get; set; }

		protected override string GetIconName()
		{
			return "QueryValueList";
		}

		public override bool RequiresVersionDatesToResolve
		{
			// Delegates to SourceQuery, so SourceQuery must be set before this is read.
			get { return this.SourceQuery.RequiresVersionDatesToResolve; }
		}

		public int ExpectedPassThruParameterCount
		{
			get
			{
				// Skips enumeration when nothing has ever been added to Parameters.
				if (!Parameters_HasMembers)
				{
					return 0;
				}

				// Counts the bindings marked pass-through; for example, three parameters with one
				// IsPassThru gives 1.
				return Parameters.Where(p => p.IsPassThru).Count();
			}
		}

		public override bool IsQueryValueList
		{
			get
			{
				return true;
			}
		}
	}
}
