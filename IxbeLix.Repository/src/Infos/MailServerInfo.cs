/*
 * Represents an outgoing mail server as a data info holding only its name and server address. The
 * nested loader adds a new info to the rule application's data infos, ties it to its source
 * definition and copies those two values, with no validation.
 */
using IxbeLix.Common;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.EndPoints;

namespace IxbeLix.Repository.Infos
{
	internal class MailServerInfo : DataInfo, IRequiresInfoProvider, IMailServerInfo
	{
		protected override void Initialize ()
		{
			base.Initialize();
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
		}

		public string ServerAddress { get; set; }

		protected override string GetIconName()
		{
			// The icon is fixed and does not depend on the server address.
			return "SendMailServer";
		}

		public override bool RequiresVersionDatesToResolve
		{
			get { return false; }
		}

		public class SendMailServerDefLoader
		{
			public static void LoadMailServerDef(InfoLoadEngine engine, SendMailServerDef mailServerDef)
			{
				var mailServer = engine.RuleAppInfo.DataInfos.AddNew<MailServerInfo>();
				engine.CreateSourceDefInfo(mailServerDef, mailServer);
				mailServer.Name = mailServerDef.Name;
				mailServer.ServerAddress = mailServerDef.ServerAddress;
			}
		}
    }
}
