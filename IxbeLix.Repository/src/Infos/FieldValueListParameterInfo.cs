using System;

namespace IxbeLix.Repository.Infos
{
	/// <summary>
	/// One parameter a field passes to its value list: the parameter's name and the expression that
	/// gives its value.
	/// </summary>
	internal class FieldValueListParameterInfo : IInfo, IDefInfo, IFieldValueListParameterInfo
	{
		public int InfoId { get; set; }

		public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
		}

		ISourceDefInfo IFieldValueListParameterInfo.SourceDefInfo
		{
			get { return SourceDefInfo; }
		}

		public SourceDefInfo SourceDefInfo { get; set; }

		void IDefInfo.SetSourceDefInfo(SourceDefInfo sourceDefInfo)
		{
			SourceDefInfo = sourceDefInfo;
		}

		public Guid SourceDefGuid
		{
			get { return SourceDefInfo != null ? SourceDefInfo.SourceDefGuid : Guid.Empty; }
		}

		public string SourceExpression { get; set; }

		public string ParameterName { get; set; }
	}
}
