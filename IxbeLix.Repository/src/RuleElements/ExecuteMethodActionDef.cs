/*
 * Holds the metadata for a rule action that calls a method on an entity, an assembly class alias
 * or a UDF library: the context alias, the method name, the field that takes the return value, and
 * one expression per parameter. Method, class and UDF lookups are handed to
 * ExecuteMethodDefExtensions, which reaches this def through IExecuteMethodDef. Validation takes
 * the expected parameters either from the executing UDF or from the resolved method signature,
 * then checks them against the stored ParameterValues. Refactoring rewrites stored names and
 * expressions when a def is renamed, and rebuilds the parameters when a matching UDF's arguments
 * change. Static helpers build the list of alias names an author may choose from, and a small
 * extension class formats the parameter types as a signature.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.Differences;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Platforms;
using IxbeLix.Repository.UDFs;
using IxbeLix.Shared;
using Attribute = global::System.Attribute;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// Encapsulates the metadata that describes an execute method action.
	/// </summary>
	[Serializable]
	[XmlType (Namespace=RuleRepositorySchemaDef.Namespace)]
	public class ExecuteMethodActionDef : RuleActionDef, IExecuteMethodDef
	{
		/// <summary>
		/// Created lazily by the ParameterValues getter, so this stays null until the first read or
		/// assignment.
		/// </summary>
		private ExecuteMethodActionParamDefCollection _parameterValues;
		/// <summary>
		/// Also rewritten directly by HandleRuleRefactor, which bypasses the setter and raises no
		/// change notification.
		/// </summary>
		private string _entityOrAliasName = String.Empty;
		private string _methodName = String.Empty;
		/// <summary>
		/// Starts empty, but the setter accepts null, so the getter maps null back to an empty
		/// string.
		/// </summary>
		private string _methodReturnAssignTo = "";
		#region Constructors
		/// <summary>
		/// Creates a new instance of ExecuteMethodActionDef.
		/// </summary>
		public ExecuteMethodActionDef() {}

		/// <summary>
		/// Creates a new instance of ExecuteMethodActionDef.
		/// </summary>
		/// <param name="name">The name of the action.</param>
		public ExecuteMethodActionDef(string name) : base(name) {}
		#endregion Constructors

		#region Public Properties
		/// <summary>
		/// Standard repository Def interface property
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlIgnore]
		public override bool IsAllowedInParentContext
		{
			get
			{
				// An action with no owning rule set, such as a detached one, is allowed in any
				// context.
				if(ThisRuleSet == null) return true;

				// The action is refused inside rule sets flagged as optimized or
				// equivalence-restricted.
				return ThisRuleSet.IsOptimizedOrEquivRestrictedRuleSet ? false : true;
			}
		}

		/// <summary>
		/// The action type.
		/// </summary>
		[XmlAttribute]
		public override RuleActionType RuleActionType
		{
			get {return RuleActionType.ExecuteMethod;}
		}

		/// <summary>
		/// The alias name of the method context: either the entity or the library.
		/// </summary>
		[ModelProperty()]
		public string AliasName
		{
			get {return _entityOrAliasName;}
			set
			{
				if( value != _entityOrAliasName )
				{
					// Null is stored as an empty string, so the empty check in
					// GetExecutingUDFLibrary sees "". Assigning null while the value is already ""
					// still raises PropertyChanged, because null differs from "".
					_entityOrAliasName = value ?? String.Empty;
					OnPropertyChanged("AliasName");
				}
			}
		}

		/// <summary>
		/// The name of the method.
		/// </summary>
		[ModelProperty()]
		public string MethodName
		{
			get {return _methodName;}
			set
			{
				if (value != _methodName)
				{
					// The test compares the raw incoming value, but the stored value has its
					// signature stripped. "Calc(int, string)" is stored as "Calc", and setting
					// "Calc(int)" afterwards still raises a notification even though "Calc" is
					// kept.
					_methodName = GetMethodNameWithoutSig(value ?? String.Empty);
					OnPropertyChanged("MethodName");
				}
			}
		}

		/// <summary>
		/// An expression that resolves to a field to which to assign the return value of the method.
		/// </summary>
		[ModelProperty()]
		public string MethodReturnAssignTo
		{
			get {return _methodReturnAssignTo ?? String.Empty;}
			set
			{
				if( value != _methodReturnAssignTo )
				{
					// Stored exactly as given, null included; normalization happens only in the
					// getter.
					_methodReturnAssignTo = value;
					OnPropertyChanged("MethodReturnAssignTo");
				}
			}
		}

		/// <summary>
		/// The collection of parameters for executing the method. Each item (<see cref="ExecuteMethodActionParamDef"/>) has 
		/// a name, type, and value (an expression).
		/// </summary>
		[ModelProperty()]
		public ExecuteMethodActionParamDefCollection ParameterValues
		{
			get
			{
				// The lazily created collection is parented to this action.
				return _parameterValues ?? (_parameterValues = new ExecuteMethodActionParamDefCollection(this));
			}
			set
			{
				_parameterValues = value;
				if (_parameterValues != null)
				{
					// Reattaches the assigned collection so that its items report this action as
					// their parent.
					_parameterValues._itemParent = this;
				}
			}
		}


		/// <summary>
		/// Returns associated executing UDF if method is defined to execute a UDF.
		/// </summary>
		/// <returns>The executing UDF or null</returns>
		public UdfDef GetExecutingUDF()
		{
			return ExecuteMethodDefExtensions.ExecutingUDF(this);
		}

		/// <summary>
		/// Returns associated executing UDF Library if method is defined to execute a UDF.
		/// </summary>
		/// <returns>The executing UDFLibrary or null</returns>
		public UdfLibraryDef GetExecutingUDFLibrary()
		{
			// Uses the current AliasName and the owning rule application.
			return GetExecutingUDFLibrary(AliasName, ThisRuleApp);
		}

		/// <summary>
		/// Returns associated executing UDF Library (if the passed aliasName matches) if method is defined to execute a UDF.
		/// </summary>
		/// <returns>The executing UDFLibrary or null</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static UdfLibraryDef GetExecutingUDFLibrary(string aliasName, RuleApplicationDef ruleApplicationDef)
		{
			UdfLibraryDef udfLib = null;
			
			// An empty alias or a missing rule application returns null without a lookup.
			if (aliasName != String.Empty && ruleApplicationDef != null)
			{
				udfLib = ruleApplicationDef.UdfLibraries.GetElement(aliasName);
			}

			return udfLib;
		}

		/// <summary>
		/// Returns the UDFRuleWriteInfos of the associated executed UDF, null if there is none or if
		/// executes the method on an entity.
		/// </summary>
		/// <returns>array of UpdateField or UpdateLookup RuleWriteInfo</returns>
		public RuleWriteInfo[] GetUDFRuleWriteInfos()
		{
			UdfDef udfDef = GetExecutingUDF();

			if (udfDef != null)
			{
				// A UDF whose RuleWriteAll is true yields null, the same result as having no UDF
				// at all.
				if (udfDef.RuleWriteAll == false)
				{					
					return udfDef.RuleWriteInfos;
				}
			}
			
			return null;
		}

		/// <summary>
		/// Returns the parameter value list of the associated executed UDF.
		/// </summary>
		/// <returns>Parameter list of values</returns>
		public ExecuteMethodActionParamDefCollection GetUDFParameterValueList()
		{
			return ExecuteMethodDefExtensions.ExecutingUDF_ParameterValues(this);
		}

		/// <summary>
		/// Returns a set of parameter values that are in sync with the current selected method signature.
		/// </summary>
		/// <returns>GetSyncedParameterValesList</returns>
		ExecuteMethodActionParamDefCollection GetSyncedParameterValuesList(List<CompileError> errors)
		{
			// Passes the error list through so that problems found while resolving the method
			// index can be reported.
			return ExecuteMethodDefExtensions.GetSyncedParameterValuesList(this, GetSelectedMethodIndex(errors), errors);
		}

		/// <summary>
		/// Returns a set of parameter values that are in sync with the passed in selected method index.
		/// </summary>
		/// <returns>GetSyncedParameterValesList</returns>
		public ExecuteMethodActionParamDefCollection GetSyncedParameterValuesList(int selectedMethodIndex)
		{
			// The caller's index is first resolved through
			// ExecuteMethodDefExtensions.GetSelectedMethodIndex.
			return ExecuteMethodDefExtensions.GetSyncedParameterValuesList(this, ExecuteMethodDefExtensions.GetSelectedMethodIndex(this, selectedMethodIndex));
		}

		/// <summary>
		/// Returns a set of parameter values that are in sync with the current selected method signature.
		/// </summary>
		/// <returns>GetSyncedParameterValesList</returns>
		public ExecuteMethodActionParamDefCollection GetSyncedParameterValuesList()
		{
			// With no error list, problems found while resolving the index are not collected.
			return ExecuteMethodDefExtensions.GetSyncedParameterValuesList(this, GetSelectedMethodIndex(null), null);
		}


		#endregion Public Properties

		#region Protected Instance Methods 
		protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef,
			RuleRepositoryDifferenceMessageCollection messages)
		{
			bool differenceFound = false;

			// The cast requires editedDef to be of this same type; any other type throws
			// InvalidCastException.
			ExecuteMethodActionDef edefEdited = (ExecuteMethodActionDef)editedDef;

			if (AliasName != edefEdited.AliasName)
			{
				differenceFound = true;
				AddStandardChangeMessage(messages, "alias name", AliasName, edefEdited.AliasName);
			}
			if (MethodName != edefEdited.MethodName)
			{
				differenceFound = true;
				AddStandardChangeMessage(messages, "method", MethodName, edefEdited.MethodName);
			}
			// Both sides are read through the getter, so a null value and an empty string are not
			// reported as a difference.
			if (MethodReturnAssignTo != edefEdited.MethodReturnAssignTo)
			{
				differenceFound = true;
				AddStandardChangeMessage(messages, "'assign return to'", MethodReturnAssignTo, edefEdited.MethodReturnAssignTo);
			}
			return differenceFound;
		}

		internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
		{
			// Renames are handled in two steps: exact-name replacement, then rewriting of the
			// expressions.
			if (e.RefactorType == RuleRefactorType.DefRenaming)
			{
				DefNameRefactorEventArgs defNameArgs = (DefNameRefactorEventArgs)e;
				// Whole-value replacement happens only when the renamed def sits directly under
				// this rule set or is a UDF. The expression rewrites below run for every rename.
				if (defNameArgs.Def.Parent.Guid == this.ThisRuleSet.Guid || defNameArgs.Def is UdfDef)
				{
					if (_entityOrAliasName == defNameArgs.OldName)
					{
						// The fields are written directly, so no PropertyChanged is raised and
						// MethodName's signature stripping is skipped.
						_entityOrAliasName = defNameArgs.NewName;
					}
					if (_methodReturnAssignTo == defNameArgs.OldName)
					{
						_methodReturnAssignTo = defNameArgs.NewName;
					}
					if (_methodName == defNameArgs.OldName)
					{
						_methodName = defNameArgs.NewName;
					}
				}
				// Strings that hold expressions are passed to the base helpers, which rewrite
				// references to the renamed def.
				ChangeStringExpressionAsNeeded(ref _methodReturnAssignTo, e);
				ChangeStringExpressionAsNeeded(ref _entityOrAliasName, e);
				foreach (ExecuteMethodActionParamDef p in this.ParameterValues)
				{
					ChangeCalcExpressionAsNeeded(p.ArgValue, e);
				}
			}
			if (e.RefactorType == RuleRefactorType.UdfArgumentsChanged)
			{
				UdfArgumentsRefactorEventArgs refactorEventArgs = (UdfArgumentsRefactorEventArgs)e;
				// The UDF is matched to this action by name only, against MethodName.
				if (refactorEventArgs.Def.Name == this.MethodName)
				{
					//Transfer known values, add new ones
					ExecuteMethodActionParamDef paramDef;
					// The new list follows the UDF's argument order. With UDF arguments (a, c) and
					// existing parameters (a, b), the result is a copy of a plus a new empty c,
					// and b is dropped. TryGetValue matches on ArgName or Name.
					ExecuteMethodActionParamDefCollection newParamDefs = new ExecuteMethodActionParamDefCollection();	
					foreach (UdfArgumentDef argument in refactorEventArgs.Def.FunctionArguments)
					{
						if (this.ParameterValues.TryGetValue(argument.Name, out paramDef))
						{
							// Kept parameters are copied with their GUIDs, so their identity
							// survives the rebuild.
							newParamDefs.Add(paramDef.CopyWithSameGuids());
						}
						else
						{
							// A newly added argument gets a null expression and takes its type and
							// assembly from the UDF argument's type info.
							newParamDefs.Add(new ExecuteMethodActionParamDef(null, argument.Name,
								argument.ArgumentTypeInfo.FullTypeName,
								argument.ArgumentTypeInfo.AssemblyName));
						}
					}
					// Going through the setter reparents the new collection to this action.
					this.ParameterValues = newParamDefs;
				}
			}
			for (int i=0; i < this.ParameterValues.Count; i++)
			{
				ExecuteMethodActionParamDef item = this.ParameterValues[i];
				// PruneSyntax clears every argument formula; every other refactor type passes each
				// formula through the expression rewrite.
				if (e.RefactorType == RuleRefactorType.PruneSyntax)
				{
					item.ArgValue.FormulaText = string.Empty;
				}
				else
				{
					ChangeCalcExpressionAsNeeded(item.ArgValue, e);
				}
			}
			// Every stored version receives the same refactor event.
			foreach (RuleElementVersion version in this.Versions)
				version.HandleRuleRefactor(e);
		}

		#endregion Protected Instance Methods

		/// <summary>
		/// The authoring name of this element type.
		/// </summary>
		[XmlIgnore]
		public override string AuthoringElementTypeName
		{
			get { return "Execute Method"; }
		}

		internal override void CheckForValidationErrors(List<CompileError> errors)
		{
			base.CheckForValidationErrors(errors);

			// Runs the name check first, then checks the required context and method name.
			RepositoryValidation.CheckFor_InvalidName(this, false, Name, false, errors);

			if( string.IsNullOrWhiteSpace( AliasName ) )
			{
				errors.Add( RepositoryValidationErrors.MethodContextIsRequired(this) );
			}

			if (string.IsNullOrWhiteSpace(MethodName) )
			{
				errors.Add( RepositoryValidationErrors.MethodNameIsRequired( this ) );
			}

			// A RuleRepositoryException thrown while resolving the parameters becomes a single ad
			// hoc error instead of escaping.
			try
			{
				ExecuteMethodActionParamDefCollection parameters;
				bool fromUDF = false;
				
				// For a UDF call the expected parameters come from the UDF; otherwise they come
				// from the resolved method signature, and resolution errors go into errors.
				if (GetExecutingUDF() != null)
				{
					parameters = GetUDFParameterValueList();
					fromUDF = true;
				}
				else
				{
					parameters = GetSyncedParameterValuesList(errors);
				}
				bool hasAdHocError = false;
				foreach (ExecuteMethodActionParamDef def in parameters)
				{
					// The expression is trimmed, so a whitespace-only expression counts as
					// missing.
					if (def.ArgExpression.Trim() == String.Empty )
					{
						errors.Add( RepositoryValidationErrors.ParameterExpressionIsRequired( this, def.ArgName ) );
						hasAdHocError = true;
					}
					else if (def.IsOut && StringCompare.AreEqual(def.ArgExpression.Trim(), this.MethodReturnAssignTo.Trim(), false))
					{
						// Flags an out parameter whose expression names the same field as the
						// return assignment.
						errors.Add( RepositoryValidationErrors.AdhocErrorMessage( this, "Cannot assign method return value to field used as method out parameter." ) );
						hasAdHocError = true;
					}
				}
				// doing this validation with hasAdHocError because if signature matches or an error exists then there is no issue with add more error messages.
				if (parameters.Count != this.ParameterValues.Count && hasAdHocError == false) 
				{
					// The count check runs only when the loop added no error. For example, 2
					// stored parameters against a UDF that expects 3 produces a message.
					StringBuilder stringBuilder = new StringBuilder();
					stringBuilder.Append(AuthoringElementPath);
					stringBuilder.Append("'");
					stringBuilder.Append(Environment.NewLine);
					// The "Action definition expects" figure is the stored ParameterValues count,
					// while the UDF or schema figure appended below is parameters.Count.
					stringBuilder.AppendFormat("Action definition expects {0} parameters for method/udf '{1}.{2}: ", ParameterValues.Count, AliasName, MethodName);
					stringBuilder.Append(Environment.NewLine);
					// Only the message wording differs between UDF-backed and assembly-method
					// calls.
					if (fromUDF)
					{
						StringBuilder sb = new StringBuilder();
						sb.Append("All of the number of udf input args as specified by the udf definition  are not provided '");
						sb.Append(stringBuilder.ToString());
						sb.Append(string.Format("UDF definition expects {0} parameters: ", parameters.Count));
						sb.Append(Environment.NewLine);
						errors.Add( RepositoryValidationErrors.AdhocErrorMessage( this, sb.ToString() ) );
					}
					else
					{
						StringBuilder sb = new StringBuilder();
						sb.Append("Method signature has changed (method name and/or number of method args) must resave '");
						sb.Append(stringBuilder.ToString());
						sb.Append(string.Format("Latest schema expects {0} parameters: ", parameters.Count));
						sb.Append(Environment.NewLine);
						errors.Add( RepositoryValidationErrors.AdhocErrorMessage( this, sb.ToString() ) );
					}
				}
			}
			catch (RuleRepositoryException ex)
			{
				errors.Add( RepositoryValidationErrors.AdhocErrorMessage( this, ex.Message ) );
			}
		}
		
		/// <summary>
		/// Builds a list of possible entities and external classes where target
		/// methods may exist.
		/// </summary>
		/// <returns>Returns list of strings that are the names of valid class alias names.</returns>
		public List<string> GetAliasNameList()
		{
			// Uses this action's own rule application, entity, rule set and name as the context.
			return GetAliasNameList(ThisRuleApp, ThisEntity, ThisRuleSet, this.Name);
		}

		[EditorBrowsable( EditorBrowsableState.Never )]
		public static List<string> GetAliasNameList(RuleApplicationDef ruleApplicationDef, EntityDef thisEntity, RuleSetDef thisRuleSet, string name)
		{
			// Names are added in this order: assembly class aliases, entity-typed field paths,
			// then UDF library names. Blanks and duplicates are skipped. A null rule application
			// or null EndPoints returns an empty list, and UDF libraries are skipped too.
			List<string> methodContexts = new List<string>();

			if (ruleApplicationDef != null && ruleApplicationDef.EndPoints != null)
			{
				foreach (EndPointDef endPoint in ruleApplicationDef.EndPoints)
				{
					if (endPoint is AssemblyDef)
					{
						AssemblyDef assemblyDef = (AssemblyDef)endPoint;
						if (assemblyDef != null)
						{
							foreach (AssemblyDef.ClassInfo classInfo in assemblyDef.ClassInfos)
							{
								// A class qualifies when, after PreProcessIsEntitySetting, it is
								// the current entity's class, or when it is a function library.
								if (IsThisEntityEntity(ExecuteMethodDefExtensions.PreProcessIsEntitySetting(assemblyDef, classInfo), thisEntity) || classInfo.IsFunctionLibrary)
								{
									TypeUtils.AddToListOnlyIfNotBlankNotDup(methodContexts, classInfo.Alias);
								}
							}
						}
					}
				}

				// Pickup field values if they are entity names
				foreach (FieldDef fieldDef in GetAllFields(thisEntity, thisRuleSet, name))
				{
					// Each plain field typed as an entity adds its own name, then one nested level
					// adds "outer.inner" paths.
					if (fieldDef.IsAnEntityDataType && fieldDef.FieldDefType == FieldDefType.Field)
					{
						AddToListIfAppropriate(string.Empty, fieldDef, methodContexts, ruleApplicationDef);

						// Each link is checked before the entity's fields are indexed by the data
						// type's entity name.
						if (fieldDef.ThisRuleApp != null && fieldDef.ThisRuleApp.Entities != null && fieldDef.ThisRuleApp.Entities[fieldDef.DataTypeEntityName] != null)
						{
							if (fieldDef.ThisRuleApp.Entities[fieldDef.DataTypeEntityName].Fields != null)
							{
								foreach (FieldDef cntrFieldDef in fieldDef.ThisRuleApp.Entities[fieldDef.DataTypeEntityName].Fields)
								{
									if (cntrFieldDef.IsAnEntityDataType &&
										cntrFieldDef.FieldDefType == FieldDefType.Field)
									{
										// A field "Customer" whose entity has a field "Address"
										// adds "Customer.Address" if Address's entity type matches
										// an assembly class alias.
										AddToListIfAppropriate( fieldDef.Name, cntrFieldDef, methodContexts, ruleApplicationDef );
									}
								}
							}
						}
					}
				}

				if (ruleApplicationDef.UdfLibraries != null)
				{
					foreach (UdfLibraryDef def in ruleApplicationDef.UdfLibraries)
					{
						TypeUtils.AddToListOnlyIfNotBlankNotDup(methodContexts, def.Name);
					}
				}
			}

			return methodContexts;
		}

		private static void AddToListIfAppropriate(string prefix, FieldDef fld, List<string> list, RuleApplicationDef ruleApplicationDef)
		{
			// Walks GetSchemaEndPoints. A field is listed only when some assembly endpoint has a
			// class whose alias equals the field's entity type name.
			foreach (ISchemaEndPoint endPoint in ruleApplicationDef.GetSchemaEndPoints())
			{
				AssemblyDef assemblyDef = endPoint as AssemblyDef;
				if (assemblyDef != null)
				{
					if (assemblyDef.ClassInfos.GetByAliasName(fld.DataTypeEntityName) != null)
					{
						string fullName = prefix == string.Empty ? fld.Name : prefix + "." + fld.Name;
						TypeUtils.AddToListOnlyIfNotBlankNotDup(list, fullName);
					}
				}
			}
		}

		public string[] GetMethodNames()
		{
			return ExecuteMethodDefExtensions.GetMethodNames(this);
		}

		internal string[] GetMethodNamesWithSig()
		{
			return ExecuteMethodDefExtensions.GetMethodNamesWithSig(this).ToArray();
		}

		/// <summary>
		/// Produces "Int32 a, String b", or "Run(Int32 a, String b)" with the method name; no
		/// parameters gives "" or "Run()". Out markers are not written, unlike the collection's
		/// ToString.
		/// </summary>
		internal string GetParameterListForMethod(bool includeMethodName)
		{
			StringBuilder paramList = new StringBuilder(100);
			bool firstParam = true;
			foreach (ExecuteMethodActionParamDef paramDef in ParameterValues)
			{
				if (firstParam)
				{
					paramList.Append(string.Format("{0} {1}", paramDef.TypeName, paramDef.ArgName));
					firstParam = false;
				}
				else
				{
					paramList.Append(string.Format(", {0} {1}", paramDef.TypeName, paramDef.ArgName));
				}
			}
			if (includeMethodName)
			{
				return string.Format("{0}({1})", MethodName, paramList);
			}

			return paramList.ToString();
		}

		private static bool IsThisEntityEntity(AssemblyDef.ClassInfo classInfo, EntityDef thisEntity)
		{
			if (thisEntity == null)
				return false;

			// Requires an exact string match between the class alias and the entity name.
			return classInfo.IsEntity && classInfo.Alias == thisEntity.Name;
		}

		private static IEnumerable<FieldDef> GetAllFields(EntityDef thisEntity, RuleSetDef ruleSet, string name)
		{
			// Fields come from the entity if there is one, otherwise from an independent rule
			// set's parameters converted to fields, otherwise none.
			if (thisEntity != null)
				return thisEntity.GetAllFields();
			
			if (ruleSet != null && ruleSet.IsIndependent)
			{
				var fields = new List<FieldDef>(ruleSet.Parameters.ToFieldDefCollection(ruleSet));
				return fields.ToArray();
			}

			return Enumerable.Empty<FieldDef>();
		}

		public AssemblyDef.ClassInfo GetClassInfo()
		{
			return ExecuteMethodDefExtensions.GetClassInfo(this);
		}

		internal AssemblyDef GetAssemblyDef()
		{
			return ExecuteMethodDefExtensions.GetAssemblyDef(this);
		}

		public AssemblyDef.ClassMethodInfo GetMethodInfo()
		{
			int dummy;
			// -1 asks for the current selection, and the resolved index is discarded.
			return GetMethodInfo(-1, null, out dummy);
		}

		public AssemblyDef.ClassMethodInfo GetMethodInfo(int index)
		{
			int dummy;
			return GetMethodInfo(index, null, out dummy);
		}

		public int GetSelectedMethodIndex()
		{
			return ExecuteMethodDefExtensions.GetSelectedMethodIndex(this, -1);
		}

		int GetSelectedMethodIndex(List<CompileError> errors)
		{
			// For a UDF call, the index is the position of the UDF's name in GetMethodNames. If
			// the name is not found, resolution falls back to the method info lookup.
			UdfDef udf = GetExecutingUDF();
			if (udf != null)
			{
				string[] methods = GetMethodNames();
				for (int i = 0; i < methods.Length; i++)
				{
					if (methods[i] == udf.Name)
					{
						return i;
					}
				}
			}
			int dummy;
			// Only the out index is used; the returned method info is ignored.
			GetMethodInfo(-1, errors, out dummy);
			return dummy;
		}

		AssemblyDef.ClassMethodInfo GetMethodInfo(int selectedMethodIndex, List<CompileError> errors, out int resultingSelectedMethodIndex)
		{
			return ExecuteMethodDefExtensions.GetMethodInfo(this, selectedMethodIndex, errors, out resultingSelectedMethodIndex);
		}


		private string GetMethodNameWithoutSig(string methodName)
		{
			// Cuts at the first "(": "Run(int, string)" becomes "Run", and a name without "(" is
			// returned unchanged.
			if (methodName.Contains("("))
			{
				methodName = methodName.Substring(0, methodName.IndexOf("("));
			}
			return methodName;
		}

		#region IExecuteMethodDef members

		RuleRepositoryDefBase IExecuteMethodDef.ThisDefBase
		{
			// Lets the shared helpers reach this def through the base type.
			get { return this; }
		}

		#endregion

		internal override bool SupportsPlatform(PlatformValidation platform, out BuildErrorMessage error)
		{
			// Only the IxbeLix platform and None are accepted; any other platform returns false
			// with an error built from this action's name.
			switch (platform)
			{
				case PlatformValidation.IxbeLix:
				case PlatformValidation.None:
					error = null;
					return true;
				default:
					error = AuthoringErrorMessages.Factory
						.PlatformNotSupportedRuleElement(this.Name,
						PlatformValidation.JavaScript.ToString());
					return false;
			}
		}
	}

	public static class ExecuteMethodActionDefExtensions
	{
		/// <summary>
		/// Builds the type-only part of the signature from each TypeName, the display type after
		/// its last dot: (int a, out string b) becomes "(Int32, out String)", and no parameters
		/// gives "()". Each part starts null, and += on null concatenates as if it were empty.
		/// </summary>
		public static string GetMethodNameWithSig(this ExecuteMethodActionDef def)
		{
			StringBuilder parameters = new StringBuilder(100);
			string[] parts = new string[def.ParameterValues.Count];
			for (var i = 0; i < parts.Length; i++)
			{
				if(def.ParameterValues[i].IsOut)
				{
					parts[i] += "out ";
				}

				parts[i] += def.ParameterValues[i].TypeName;
			}
			parameters.Append("(" + String.Join(", ", parts) + ")");
			return parameters.ToString();
		}
	}
}
