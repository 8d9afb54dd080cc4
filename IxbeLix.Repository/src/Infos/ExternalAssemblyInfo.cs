using System;
using System.Linq;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Infos.Builders;

// ReSharper disable CheckNamespace

namespace IxbeLix.Repository.Infos
{
	#region ExternalAssemblyInfo
	internal partial class ExternalAssemblyInfo : IRequiresInfoProvider, IDefInfo, IInfo, IExternalAssemblyInfo, IVisualDisplayInfo
	{
		protected IRuleAppInfoProvider _provider;
		private ExternalAssemblyInfoClassesCollection _classes;

		#region OnSet/OnDoAfter Handler Methods

		/// <summary>
		/// The classes collection is only created here, so Classes stays null until SetInfoProvider
		/// has run.
		/// </summary>
		protected virtual void Initialize()
		{
			_classes = new ExternalAssemblyInfoClassesCollection(this);
			//When overriding, call the base method first and then add additional logic...
		}

		#endregion
		#region Synthetic Properties

		public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
		}

		#endregion

		#region IRequiresInfoProvider<IRuleAppInfoProvider> Members

		/// <summary>
		/// The provider must be stored before Initialize runs, because the new collection's
		/// constructor reads Provider from this object.
		/// </summary>
		void IRequiresInfoProvider.SetInfoProvider(IRuleAppInfoProvider provider)
		{
			_provider = provider;
			Initialize();
		}

		/// <summary>
		/// Provider used by this info object.
		/// </summary>
		public IRuleAppInfoProvider Provider
		{
			get
			{
				return _provider;
			}
		}

		#endregion

		#region IDefInfo Members

		public Guid SourceDefGuid
		{
			get
			{
				// With no source def attached, this gives Guid.Empty instead of throwing.
				if(SourceDefInfo != null) return SourceDefInfo.SourceDefGuid;
				return Guid.Empty;
			}
		}

		void IDefInfo.SetSourceDefInfo(SourceDefInfo sourceDefInfo)
		{
			SourceDefInfo = sourceDefInfo;
		}

		/// <summary>    
		/// Source def this object is based off of. 
		/// </summary>
		public SourceDefInfo SourceDefInfo { get; set; }
		#endregion
		#region IInfo Members

		/// <summary>    
		/// Gets or sets a unique integer identifier for this info object.
		/// </summary>
		public int InfoId { get; set; }
		#endregion
		#region Object Accessors

		ISourceDefInfo IExternalAssemblyInfo.SourceDefInfo
		{
			get { return SourceDefInfo; }
		}

		/// <summary>
		/// Callers that use the interface get the read-only view, so they cannot change the classes
		/// collection.
		/// </summary>
		IExternalAssemblyInfoClassesCollection IExternalAssemblyInfo.Classes
		{
			get { return Classes.ReadOnly; }
		}

		#endregion

		#region Properties and methods To Be Overridden by RuleApplication

		#endregion

		/// <summary>    
		/// Gets or sets the assembly name.
		/// </summary>
		public string AssemblyName { get; set; }
		/// <summary>    
		/// Gets or sets a value indicating whether [this.Assembly Has Schema Types Flag].
		/// </summary>
		public bool SchemaIsActivated { get; set; }
		/// <summary>    
		/// Gets or sets the assembly full path of this object.
		/// </summary>
		public string AssemblyFullPath { get; set; }
		/// <summary>    
		/// Gets classes collection.
		/// </summary>
		public ExternalAssemblyInfoClassesCollection Classes
		{
			get
			{
				return _classes;
			}
		}
		/// <summary>    
		/// Gets or sets a value indicating whether the classes collection has been changed.
		/// </summary>
		public bool Classes_HasMembers { get; set; }

		#region IVisualDisplayInfo Members

		bool IVisualDisplayInfo.SupportsTraceEvaluationDetail
		{
			get
			{
				return false;
			}
		}

		string IVisualDisplayInfo.TreeIconName
		{
			get
			{
				// Assemblies with schema activated get a different tree icon from plain function
				// libraries.
				if (SchemaIsActivated)
				{
					return "AssemblySchema";
				}
				return "AssemblyFunctionLibrary";
			}
		}

		#endregion

		#region Other Methods

		/// <summary>
		/// Gets a class by alias.
		/// </summary>
		/// <param name="alias">Class alias to match.</param>
		/// <param name="externalClassInfo">An IExternalClass info object as an output parameter.</param>
		/// <returns>True if a matching class was found.</returns>
		public bool TryGetClassByAlias(string alias, out ExternalClassInfo externalClassInfo)
		{
			// Alias matching is exact and case-sensitive. If several classes share an alias, the
			// first one in collection order wins. A null alias matches only classes whose Alias is
			// null.
			externalClassInfo = Classes.FirstOrDefault(info => info.Alias == alias);

			if (externalClassInfo != null)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Gets a class by type full name.
		/// </summary>
		/// <param name="typeFullName">Full type name of the alias to look for.</param>
		/// <param name="externalClassInfo">An ExternalClass info object as an output parameter.</param>
		/// <returns>True if a matching class was found.</returns>
		public bool TryGetClassByTypeFullName(string typeFullName, out ExternalClassInfo externalClassInfo)
		{
			// Full names are compared exactly. The method loader depends on this same lookup rule
			// to find the classes registered in the first pass.
			externalClassInfo = Classes.FirstOrDefault(info => info.FullName == typeFullName);

			if (externalClassInfo != null)
			{
				return true;
			}

			return false;
		}

		#endregion
	}
	#endregion
}
