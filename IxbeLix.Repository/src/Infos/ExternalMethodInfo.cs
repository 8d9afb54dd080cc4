using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeLix.Repository.Infos
{
	#region ExternalMethodInfo
	internal partial class ExternalMethodInfo : FunctionInfo, IExternalMethodInfo
	{
		#region OnSet/OnDoAfter Handler Methods

		protected override void Initialize()
		{
			base.Initialize();
			//When overriding, call the base method first and then add additional logic...
		}

		#endregion
		#region Synthetic Properties

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
		}

		#endregion


		#region Object Accessors

		IExternalClassInfo IExternalMethodInfo.ExternalClassInfo
		{
			get { return ExternalClassInfo; }
		}

		#endregion

		#region Properties and methods To Be Overridden by RuleApplication
		#endregion

		/// <summary>
		/// Gets or sets whether or not this is a static method.
		/// </summary>
		public bool IsStatic { get; set; }
		/// <summary>
		/// Gets or sets the alias of a method.
		/// </summary>
		public string MethodAlias { get; set; }
		/// <summary>
		/// Gets or sets the external class info that this method belongs to.
		/// </summary>
		public ExternalClassInfo ExternalClassInfo { get; set; }

		protected override string GetIconName()
		{
			return "Function";
		}

		/// <summary>
		/// Gets the declaring class full name (namespace.class) and method name (class.method)
		/// </summary>
		public override string FullName
		{
			get
			{
				var className = string.Empty;
				// Without an owning class the name comes out as "[Unknown Class].Name" instead of
				// throwing.
				if (ExternalClassInfo != null) className = ExternalClassInfo.FullName;
				else className = "[Unknown Class]";
				return string.Format("{0}.{1}", className, Name);
			}
		}

		#region Other Methods

		/// <summary>
		/// Determines if this method perfectly matches a methodparameter collection by comparing the types in the order they exist in the parameter collection to the specified arg types
		/// </summary>
		/// <param name="fullArgTypeNames">The full type names of the args.</param>
		/// <returns>True if its a perfect match</returns>
		public bool IsPerfectMatchForClrArguments(CLRTypeInfo[] fullArgTypeNames)
		{

			// A count mismatch fails at once. After that, types are compared position by position,
			// so the same types in a different order do not match.
			if (fullArgTypeNames.Length != Parameters.Count) return false;
			var paramList = new List<FunctionParameterInfo>(Parameters);
			for (var i = 0; i < fullArgTypeNames.Length; i++)
			{
				// This uses the operator != on CLRTypeInfo. Unless that operator is overloaded it
				// compares references, so the match depends on the shared instances from
				// GetOrCreateCLRTypeInfo.
				if (paramList[i].ParameterCLRType != fullArgTypeNames[i])
				{
					return false;
				}
			}

			return true;
		}

		#endregion
	}
	#endregion
}
