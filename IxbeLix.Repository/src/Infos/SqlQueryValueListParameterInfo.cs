/*
 * Binds one parameter of a source SQL query to a literal ParameterValue or marks it pass-through;
 * the interface exposes QueryParameter as IParameterInfo.
 */
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Repository.Infos
{
	internal class SqlQueryValueListParameterInfo : IInfo, ISqlQueryValueListParameterInfo
	{
		protected virtual void Initialize()
		{
		}

		public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
		}

		public int InfoId { get; set; }

		IParameterInfo ISqlQueryValueListParameterInfo.QueryParameter
		{
			get { return this.QueryParameter; }
		}

		public ParameterInfo QueryParameter { get; set; }
		public string ParameterValue { get; set; }
		public bool IsPassThru { get; set; }
	}
}
