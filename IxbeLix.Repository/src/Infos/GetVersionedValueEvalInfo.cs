/*
 * Models a versioned value as one version index eval plus an ordered list of per-version value
 * evals, kept in a collection owned by the node. The collection caches a read-only view, which the
 * interface property hands out, and drops that cache on each change while setting the node's
 * has-members flag. Usage tracking records the index eval and every value as consumed. Trace
 * detail is taken from the first value whose evaluation appears among the traced child frames.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Repository.Infos
{
	internal class ReadOnlyGetVersionedValueEvalInfoVersionValuesCollection : ReadOnlyInfoCollection<IEvalInfo>, IGetVersionedValueEvalInfoVersionValuesCollection
	{
		internal ReadOnlyGetVersionedValueEvalInfoVersionValuesCollection(List<IEvalInfo> inner)
			: base(inner)
		{
		}
	}

	/// <summary>
	/// The constructor reads the parent's Provider, so it can only be called once the parent has
	/// been given its provider, as happens in the parent's Initialize.
	/// </summary>
	internal class GetVersionedValueEvalInfoVersionValuesCollection : InfoCollection<EvalInfo, IEvalInfo>
	{
		private ReadOnlyGetVersionedValueEvalInfoVersionValuesCollection _readOnlyCopy;

		public GetVersionedValueEvalInfoVersionValuesCollection(GetVersionedValueEvalInfo parentInfo)
			: base(parentInfo.Provider, null)
		{
			this.GetVersionedValueEvalInfo = parentInfo;
		}

		public ReadOnlyGetVersionedValueEvalInfoVersionValuesCollection ReadOnly
		{
			get
			{
				if (_readOnlyCopy == null)
				{
					// The view is a snapshot taken on first request and reused until the next
					// change clears it.
					_readOnlyCopy = new ReadOnlyGetVersionedValueEvalInfoVersionValuesCollection(ToReadOnlyList());
				}
				return _readOnlyCopy;
			}
		}

		protected override void _onCollectionChanged(CollectionChangeEventArgs e)
		{
			// The flag only ever becomes true here, even after the collection is emptied.
			this.GetVersionedValueEvalInfo.VersionValues_HasMembers = true;
			// Dropping the cache makes the next ReadOnly call snapshot the current items instead
			// of stale ones.
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}

		public GetVersionedValueEvalInfo GetVersionedValueEvalInfo { get; private set; }
	}

	/// <summary>
	/// Versioned value: a version index eval picks one of several per-version value evals.
	/// </summary>
	internal class GetVersionedValueEvalInfo : EvalInfo, IGetVersionedValueEvalInfo
	{
		private GetVersionedValueEvalInfoVersionValuesCollection _versionValues;

		protected override void Initialize()
		{
			base.Initialize();
			// Created only after base.Initialize, because the collection's constructor reads this
			// node's Provider.
			_versionValues = new GetVersionedValueEvalInfoVersionValuesCollection(this);
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);

			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, this.VersionIndexEvalInfo);
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, this.VersionValues.Cast<IInfo>());
		}

		#region IGetVersionedValueEvalInfo Members

		IEvalInfo IGetVersionedValueEvalInfo.VersionIndexEvalInfo
		{
			get { return this.VersionIndexEvalInfo; }
		}

		IGetVersionedValueEvalInfoVersionValuesCollection IGetVersionedValueEvalInfo.VersionValues
		{
			get { return this.VersionValues.ReadOnly; }
		}

		#endregion

		public EvalInfo VersionIndexEvalInfo { get; set; }

		public GetVersionedValueEvalInfoVersionValuesCollection VersionValues
		{
			get { return _versionValues; }
		}
		public bool VersionValues_HasMembers { get; set; }

		public override string ExpressionSyntax
		{
			get
			{
				// Note the space after the first comma; the values are joined with plain commas.
				return string.Format("_getVersionedValue({0}, {1})",
					this.VersionIndexEvalInfo.ExpressionSyntax,
					string.Join(",", VersionValues.Select(value => value.ExpressionSyntax)));
			}
		}

		/// <summary>
		/// Values are checked in list order and each is matched by comparing its InfoId with the
		/// StateValueId of the child frames, so only one value contributes detail, e.g. with values
		/// v0 and v1 where only v1 ran, v1's argument frame supplies the result.
		/// </summary>
		protected override TraceEventEvaluationDetail CreateEvaluationDetailPairs(IInfoResolver infoResolver, IxbeLix.Runtime.Tracing.Frames.ITraceFrame evalFunctionArgFrame, IxbeLix.Runtime.Tracing.Frames.ITraceFrame evalFunctionFrame, TraceEventEvaluationDetailSourceKey sourceKey)
		{
			// don't need to include this frame
			foreach (EvalInfo versionValue in VersionValues)
			{
				// find result frame
				var result = evalFunctionFrame.GetEvalFuncChildPairs().FirstOrDefault(child => child.EvaluateFunctionFrame.StateValueId == versionValue.InfoId);
				if (result != null)
				{
					return GetEvaluationDetailPairs(infoResolver, result.EvaluateFunctionArgumentFrame, sourceKey);
				}
			}

			// If no version value was traced, empty detail is returned.
			return TraceEventEvaluationDetail.Empty;
		}

	}
}
