/*
 * Models an eval node that picks a version index from an effective date, an optional created date
 * and a list of supplemental version dates. GetVersionIndexEvalInfo owns a VersionDates collection
 * that sets the parent's VersionDates_HasMembers flag and drops its cached read-only view on every
 * change. SetVersionDateEvalsFromContext fills the date evals from the active context's version
 * selection formulas, and ExpressionSyntax renders them followed by each version date.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Repository.Infos
{
	internal class ReadOnlyGetVersionIndexEvalInfoVersionDatesCollection : ReadOnlyInfoCollection<IVersionInfo>, IGetVersionIndexEvalInfoVersionDatesCollection
	{
		internal ReadOnlyGetVersionIndexEvalInfoVersionDatesCollection(List<IVersionInfo> inner)
			: base(inner)
		{
		}
	}

	internal class GetVersionIndexEvalInfoVersionDatesCollection : InfoCollection<VersionDateInfo, IVersionInfo>
	{
		/// <summary>
		/// The read-only view is built lazily from ToReadOnlyList and cleared on change, so the
		/// next read shows the current items.
		/// </summary>
		private ReadOnlyGetVersionIndexEvalInfoVersionDatesCollection _readOnlyCopy;

		public GetVersionIndexEvalInfoVersionDatesCollection(GetVersionIndexEvalInfo parentInfo)
			: base(parentInfo.Provider, null)
		{
			this.GetVersionIndexEvalInfo = parentInfo;
		}

		public ReadOnlyGetVersionIndexEvalInfoVersionDatesCollection ReadOnly
		{
			get
			{
				if (_readOnlyCopy == null)
				{
					_readOnlyCopy = new ReadOnlyGetVersionIndexEvalInfoVersionDatesCollection(ToReadOnlyList());
				}
				return _readOnlyCopy;
			}
		}

	    protected override void _onCollectionChanged(CollectionChangeEventArgs e)
	    {
	        // Any change, a removal included, sets the flag to true, and the cache is cleared
	        // before the base notification runs.
	        this.GetVersionIndexEvalInfo.VersionDates_HasMembers = true;
	        _readOnlyCopy = null;
	        base._onCollectionChanged(e);
	    }

	    public GetVersionIndexEvalInfo GetVersionIndexEvalInfo { get; private set; }
	}

	internal sealed class GetVersionIndexEvalInfo : EvalInfo, IGetVersionIndexEvalInfo
	{
		private GetVersionIndexEvalInfoVersionDatesCollection _versionDates;

		protected override void Initialize()
		{
			base.Initialize();
			_versionDates = new GetVersionIndexEvalInfoVersionDatesCollection(this);
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);

			// Both date evals and each version date are recorded as consumed.
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, this.EffectiveDateEval);
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, this.CreatedDateEval);
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, this.VersionDates.Cast<IInfo>());
		}

		#region IGetVersionIndexEvalInfo Members

		IEvalInfo IGetVersionIndexEvalInfo.EffectiveDateEval
		{
			get { return this.EffectiveDateEval; }
		}

		IEvalInfo IGetVersionIndexEvalInfo.CreatedDateEval
		{
			get { return this.CreatedDateEval; }
		}

		IGetVersionIndexEvalInfoVersionDatesCollection IGetVersionIndexEvalInfo.VersionDates
		{
			get { return this.VersionDates.ReadOnly; }
		}

		#endregion

		public EvalInfo EffectiveDateEval { get; set; }
		public EvalInfo CreatedDateEval { get; set; }

		public GetVersionIndexEvalInfoVersionDatesCollection VersionDates
		{
			get { return _versionDates; }
		}
		public bool VersionDates_HasMembers { get; set; }

		public override string ExpressionSyntax
		{
			get
			{
				StringBuilder result = new StringBuilder();

				result.Append(this.FunctionSyntax);
				result.Append("(");
				// EffectiveDateEval must be set before this is read; e.g. syntax V, effective E,
				// created C and one version date give "V(E,C,Version(...))".
				result.Append(this.EffectiveDateEval.ExpressionSyntax);
				if (this.UseCreatedDate)
				{
					result.Append(",");
					result.Append(this.CreatedDateEval.ExpressionSyntax);
				}

				foreach (VersionDateInfo versionDateInfo in this.VersionDates)
				{
					result.Append(",");
					result.Append(versionDateInfo.ToString());
				}

				result.Append(")");

				return result.ToString();
			}
		}

		public bool UseCreatedDate
		{
			// The created date is in use exactly when CreatedDateEval has been assigned.
			get { return this.CreatedDateEval != null;  }
		}

		public void SetVersionDateEvalsFromContext(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext)
		{
			// A mode other than the two handled leaves both evals unchanged; only the
			// created-and-effective mode sets CreatedDateEval, which turns on UseCreatedDate.
			VersionSelectionFormulasInfo versionSelectionFormulas = schemaContext.ActiveContext.GetVersionSelectionFormulas(engine);
			switch (versionSelectionFormulas.VersionSelectionMode)
			{
				case VersionSelectionMode.UseEffectiveDates:
					EffectiveDateEval = engine.BuildEvalInfo(taskFrame, schemaContext, versionSelectionFormulas.EffectiveDateExpression);
					break;
				case VersionSelectionMode.UseCreatedAndEffectiveDates:
					EffectiveDateEval = engine.BuildEvalInfo(taskFrame, schemaContext, versionSelectionFormulas.EffectiveDateExpression);
					CreatedDateEval = engine.BuildEvalInfo(taskFrame, schemaContext, versionSelectionFormulas.CreatedDateExpression);
					break;
			}
		}
	}
}
