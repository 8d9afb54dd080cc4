/*
 * Holds one input of a REST service action: its name, resolved primitive type, raw source formula
 * and, once the parent action builds, the compiled eval. The loader fills the first three fields.
 * The parent's Build sets InputValueSourceEvalInfo, and AppendInfoUsages reports that eval as
 * consumed.
 */
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Repository.Infos
{
	internal class ExecuteRestServiceActionInputValueInfo : Info, IExecuteRestServiceActionInputInfo
	{
		protected virtual void Initialize() { }

		public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, InputValueSourceEvalInfo);
		}

		public int InfoId { get; set; }

		#region IExecuteResetServiceActionInputInfo members
		IDataTypeInfo IExecuteRestServiceActionInputInfo.InputType => InputType;

		IEvalInfo IExecuteRestServiceActionInputInfo.InputValueSourceEvalInfo => InputValueSourceEvalInfo;
		#endregion IExecuteResetServiceActionInputInfo members

		public string InputName { get; set; }

		public DataTypeInfo InputType { get; set; }

		public string InputValueSourceExpression { get; set; }

		public EvalInfo InputValueSourceEvalInfo { get; set; }
	}
}
