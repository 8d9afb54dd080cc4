/*
 * Holds one send-mail attachment: its file-name expression text, the EvalInfo that
 * SendMailActionInfo.Build compiles from it, and the source definition it came from. Setting the
 * provider through IRequiresInfoProvider is what triggers Initialize.
 */
using System;

namespace IxbeLix.Repository.Infos
{
	internal class SendMailAttachmentInfo : IRequiresInfoProvider, IInfo, ISendMailAttachmentInfo, IDefInfo
	{
		protected IRuleAppInfoProvider _provider;

		protected virtual void Initialize()
		{
		}

		public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, FileNameEval);
		}

		#region IRequiresInfoProvider

		void IRequiresInfoProvider.SetInfoProvider(IRuleAppInfoProvider provider)
		{
			_provider = provider;
			// Initialize runs after _provider is assigned, so an override of it can already use
			// Provider.
			Initialize();
		}

		public IRuleAppInfoProvider Provider { get { return _provider; } }

		#endregion

		#region IInfo

		public int InfoId { get; set; }

		#endregion

		#region ISendMailAttachmentInfo

		ISourceDefInfo ISendMailAttachmentInfo.SourceDefInfo { get { return SourceDefInfo; } }
		IEvalInfo ISendMailAttachmentInfo.FileNameEval { get { return FileNameEval; } }

		#endregion

		#region IDefInfo

		/// <summary>
		/// Returns Guid.Empty while no source definition is linked.
		/// </summary>
		public Guid SourceDefGuid { get { return SourceDefInfo != null ? SourceDefInfo.SourceDefGuid : Guid.Empty; } }

		void IDefInfo.SetSourceDefInfo(SourceDefInfo sourceDefInfo)
		{
			SourceDefInfo = sourceDefInfo;
		}

		#endregion

		#region Properties

		public SourceDefInfo SourceDefInfo { get; set; }
		public string FileNameExpression { get; set; }
		public EvalInfo FileNameEval { get; set; }

		#endregion

		public override string ToString()
		{
			// For example, the expression x gives "(x)", and a null expression gives "()".
			return string.Format("({0})", FileNameExpression);
		}
	}
}
