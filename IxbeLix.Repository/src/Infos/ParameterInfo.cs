/*
 * Describes one parameter: its name, index, data type and ADO.NET direction, with the provider
 * stored and Initialize run afterward. It records a type usage so that usage tables link the
 * parameter to its data type.
 */
using System.Data;

namespace IxbeLix.Repository.Infos
{
	class ParameterInfo : IRequiresInfoProvider, IInfo, IParameterInfo
	{
		protected IRuleAppInfoProvider _provider;
		protected virtual void Initialize() { }

		public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			infoUsageTable.AddUsage(this, InfoUsageType.UsesType, ParameterType);
		}

		void IRequiresInfoProvider.SetInfoProvider(IRuleAppInfoProvider provider)
		{
			_provider = provider;
			Initialize();
		}

		public IRuleAppInfoProvider Provider
		{
			get { return _provider; }
		}

		public int InfoId { get; set; }

		IDataTypeInfo IParameterInfo.ParameterType
		{
			get { return ParameterType; }
		}

		public string ParameterName { get; set; }

		public int ParameterIndex { get; set; }

		public DataTypeInfo ParameterType { get; set; }

		public ParameterDirection ParameterDirection { get; set; }

		/// <summary>
		/// True for Output and InputOutput; Input and ReturnValue give false.
		/// </summary>
		public bool IsUsedAsOutputParameter
		{
			get
			{
				if (ParameterDirection == ParameterDirection.Output)
					return true;
				if (ParameterDirection == ParameterDirection.InputOutput)
					return true;
				return false;
			}
		}
	}
}
