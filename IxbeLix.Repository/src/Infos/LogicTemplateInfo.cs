/*
 * Holds a logic template's identity for the info graph: its id, template names and the source
 * definition it came from. The provider is attached through SetInfoProvider, which stores it and
 * then calls Initialize. The source definition arrives through IDefInfo.SetSourceDefInfo and is
 * exposed both as the concrete type and, explicitly, as ISourceDefInfo.
 */
namespace IxbeLix.Repository.Infos
{
	#region Using Directives

	using System;
	using System.Security;
	using IxbeLix.Repository;
	using IxbeLix.Repository.Infos;
	using IxbeLix.Repository.Infos.Builders;
	using IxbeLix.Repository.Vocabulary;
		using IxbeLix.Repository.RuleElements;

	using IxbeLix.Runtime.Tracing.Events;
	using IxbeLix.Runtime.Tracing.Frames;
	
	#endregion

	/// <summary>
	/// Definition-side record of a reusable logic template, tied to its source definition.
	/// </summary>
	internal class LogicTemplateInfo : IRequiresInfoProvider, IInfo, IDefInfo, ILogicTemplateInfo
	{
		#region Private Fields
		protected IRuleAppInfoProvider _provider;
		#endregion
		#region Explicit IInfoMethods
		protected virtual void Initialize()
		{
		}

		public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
		}
		#endregion
		#region Explicit IRequiresInfoProvider Methods

		/// <summary>
		/// Stores the provider before calling Initialize, so any override of Initialize can read
		/// Provider.
		/// </summary>
		void IRequiresInfoProvider.SetInfoProvider(IRuleAppInfoProvider provider)
		{
			_provider = provider;
			Initialize();
		}

		public IRuleAppInfoProvider Provider
		{
			get { return _provider; }
		}
		#endregion
		#region Public Properties
		public int InfoId {
			get;
			set;
		}
	
		
		
		
		/// <summary>
		/// Reads the guid from the source definition each time instead of storing a copy, so
		/// replacing SourceDefInfo changes this value too.
		/// </summary>
		public Guid SourceDefGuid
		{
			// Returns Guid.Empty while no source definition is set.
			get { return this.SourceDefInfo != null ? this.SourceDefInfo.SourceDefGuid : Guid.Empty; }
		}

		/// <summary>
		/// Reachable only through IDefInfo; it writes the same property as the public setter.
		/// </summary>
		void IDefInfo.SetSourceDefInfo(SourceDefInfo sourceDefInfo)
		{
			this.SourceDefInfo = sourceDefInfo;
		}
		public SourceDefInfo SourceDefInfo {
			get;
			set;
		}
	
		
		
		
		
		
		
		ISourceDefInfo ILogicTemplateInfo.SourceDefInfo
		{
			get { return this.SourceDefInfo; }
		}
	
		
		
		public string TemplateName {
			get;
			set;
		}
	
		
		
		public string TemplateFullName {
			get;
			set;
		}
	
		#endregion
		#region Misc Props
		public override string ToString()
		{
			// Returns null when TemplateFullName has not been set.
			return TemplateFullName;
		}

		#endregion
	}
}
