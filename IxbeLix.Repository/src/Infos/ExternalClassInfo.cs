using System;
using System.Collections.Generic;
using System.Linq;

// ReSharper disable CheckNamespace

namespace IxbeLix.Repository.Infos
{
	#region ExternalClassInfo
	internal partial class ExternalClassInfo : IRequiresInfoProvider, IInfo, IExternalClassInfo
	{
		protected IRuleAppInfoProvider _provider;
		private ExternalClassInfoMethodsCollection _methods;

		#region OnSet/OnDoAfter Handler Methods

		/// <summary>
		/// The methods collection exists only after SetInfoProvider has run, so Methods is null
		/// before that.
		/// </summary>
		protected virtual void Initialize()
		{
			_methods = new ExternalClassInfoMethodsCollection(this);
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
		/// The provider is set first, because the collection built in Initialize takes Provider
		/// from this object.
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
		#region IInfo Members

		/// <summary>    
		/// Gets or sets a unique integer identifier for this info object.
		/// </summary>
		public int InfoId { get; set; }
		#endregion
		#region Object Accessors

		IExternalAssemblyInfo IExternalClassInfo.ExternalAssemblyInfo
		{
			get { return ExternalAssemblyInfo; }
		}

		IExternalClassInfoMethodsCollection IExternalClassInfo.Methods
		{
			get { return Methods.ReadOnly; }
		}

		#endregion

		#region Properties and methods To Be Overridden by RuleApplication

		#endregion

		/// <summary>    
		/// Gets or sets the class name.
		/// </summary>
		public string Name { get; set; }
		/// <summary>    
		/// Gets or sets the assembly name.
		/// </summary>
		public string AssemblyName { get; set; }
		/// <summary>    
		/// Gets or sets the full name.
		/// </summary>
		public string FullName { get; set; }
		/// <summary>    
		/// Gets or sets the class alias.
		/// </summary>
		public string Alias { get; set; }
		/// <summary>    
		/// Gets the external assembly info.
		/// </summary>
		public ExternalAssemblyInfo ExternalAssemblyInfo { get; set; }
		/// <summary>    
		/// Gets the external methods.
		/// </summary>
		public ExternalClassInfoMethodsCollection Methods
		{
			get
			{
				return _methods;
			}
		}
		/// <summary>    
		/// Gets or sets a value indicating whether the methods collection has been changed.
		/// </summary>
		public bool Methods_HasMembers { get; set; }

		#region Other Methods

		/// <summary>
		/// Gets methods by the method name.
		/// </summary>
		/// <param name="name">The method name.</param>
		/// <param name="matchingArgumentCount">The matching number of arguments.</param>
		/// <param name="isStatic">Whether or not the method is static.</param>
		/// <returns>List of <see cref="IExternalMethodInfo"/> objects."/></returns>
		public List<ExternalMethodInfo> GetMethods(string name, int matchingArgumentCount, bool isStatic)
		{
			// Methods are matched on MethodAlias, not Name, and on exact parameter count and
			// static-ness. The result may hold several overloads, or be empty when nothing
			// matches.
			return Methods.Where(info => info.MethodAlias == name && info.Parameters.Count == matchingArgumentCount && info.IsStatic == isStatic).ToList();
		}

		/// <summary>
		/// Gets methods by method name.
		/// </summary>
		/// <param name="name">The method name.</param>
		/// <param name="matchingArgumentCount">The matching number of arguments.</param>
		/// <returns>List of <see cref="IExternalMethodInfo"/> objects."/></returns>
		public List<ExternalMethodInfo> GetMethods(string name, int matchingArgumentCount)
		{
			// This works like the overload above but ignores static-ness, so static and instance
			// methods can both come back.
			return Methods.Where(info => info.MethodAlias == name && info.Parameters.Count == matchingArgumentCount).ToList();
		}

		#endregion
	}
	#endregion
}
