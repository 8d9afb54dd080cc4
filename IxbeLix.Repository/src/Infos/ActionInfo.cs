/*
 * Marks logic elements as actions. It reports IsAction as true and has no child logic unless a
 * subclass overrides ContainsChildLogic. It shows in detail statistics exactly when it shows in
 * the execution log. It gives subclasses a helper that builds each aspect on its own, so that one
 * aspect's error is recorded and the later aspects still run.
 */
namespace IxbeLix.Repository.Infos
{
	#region Using Directives

	using System.Security;
	using IxbeLix.Repository;
	using IxbeLix.Repository.Infos;
	using IxbeLix.Repository.Infos.Builders;
	using IxbeLix.Repository.Vocabulary;
		using IxbeLix.Repository.RuleElements;

	using IxbeLix.Runtime.Tracing.Events;
	using IxbeLix.Runtime.Tracing.Frames;
	
	#endregion

	#region Info Class
	internal abstract class ActionInfo : LogicInfo, IActionInfo
	{
		#region Explicit IInfoMethods
		protected override void Initialize()
		{
			base.Initialize();
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
		}
		#endregion
		
		#region Render Methods

		public override bool ShowAsElementInDetailStats
		{
			get { return ShowInExecutionLog; }
		}
		#endregion

		#region IActionInfo Compliance
		/// <summary>
		/// Defaults to false; a subclass that holds nested logic must override this to report it.
		/// </summary>
		public virtual bool ContainsChildLogic
		{
			get { return false; }
		}
		#endregion

		#region Value Info Augments
		public override bool IsAction
		{
			get { return true; }
		}
		#endregion

		#region Build Support
		/// <summary>
		/// Builds one aspect of the action; a build error is recorded against this action under the
		/// aspect's name, so the other aspects still get built.
		/// </summary>
		protected void BuildAspectWithErrorCheck(BuildEngine engine, string aspectName, System.Action buildAspect)
		{
			try
			{
				buildAspect();
			}
			catch (BuildException exc)
			{
				// Only BuildException is caught and recorded; any other exception escapes and ends
				// the whole build of this action.
				engine.RecordAuthoringError(this, aspectName, exc);
			}
		}
		#endregion
	}
	#endregion
}
