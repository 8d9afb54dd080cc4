#region Imports
using System;
using System.ComponentModel;
using System.Xml.Serialization;

using System.Collections.Generic;
using IxbeLix.Repository.Differences;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Platforms;
using System.Xml;
using System.IO;
using IxbeLix.Repository.Infos;
#endregion

namespace IxbeLix.Repository
{
	/// <summary>
	/// Represents a workflow in a rule application. A workflow defines a specific rule execution detail.
	/// </summary>
	[Serializable, XmlType(Namespace = RuleRepositorySchemaDef.Namespace)]
	[XmlInclude(typeof(WorkflowDef.CompiledWorkflowSourceDef))]
	[XmlInclude(typeof(WorkflowDef.FileBasedXomlWorkflowSourceDef))]
	[XmlInclude(typeof(WorkflowDef.InlineXomlWorkflowSourceDef))]
	public sealed class WorkflowDef : EndPointDef
	{
#region Ctor

		/// <summary>
		/// Construct a new workflow definition.
		/// </summary>
		public WorkflowDef()
		{
			// Strings start empty rather than null so that the Specified helpers omit them and the
			// comparisons treat a new def as having no values.
			_configAssemblyPath = _contextEntityPropertyName = _configTypeFullName = String.Empty;
			_source = null;
			_referencedAssemblies = new List<string>();
		}

		/// <summary>
		/// Construct a new workflow definition given the unique name.
		/// </summary>
		public WorkflowDef(string name)
			: base(name)
		{
			_configAssemblyPath = _contextEntityPropertyName = _configTypeFullName = String.Empty;
			_source = null;
			_referencedAssemblies = new List<string>();
		}
#endregion

#region Public Accessors

		/// <summary>
		/// Indicates whether or not this workflow is using a .NET 4+ based workflow engine.
		/// </summary>
		[XmlAttribute]
		public bool IsWf4
		{
			get; set;
		}

		/// <summary>
		/// Serialization helper.
		/// </summary>
		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsWf4Specified
		{
			// XmlSerializer reads this to decide whether to write the attribute, so false is
			// omitted and a missing attribute reads back as false. The setter is empty because the
			// value is derived.
			get
			{
				return IsWf4;
			}
			set
			{
			}
		}

		/// <summary>
		/// Collection of assembly (DLL) paths that are necessary for the workflow to work properly.
		/// </summary>
		/// <remarks>This is used primarily to support workflow that is computed on the fly and not driven by a
		/// pre-compiled .NET Assembly.</remarks>
		[XmlElement]
		public string[] ReferencedAssemblyPaths
		{
			get
			{
				// A copy is returned, so changing the array does not change the definition; assign
				// the property again to change it.
				return _referencedAssemblies.ToArray();
			}
			set
			{
				// Null is stored as an empty list, so HasReferencedAssemblies and the comparisons
				// never see a null list through this setter.
				if (value == null)
					_referencedAssemblies = new List<string>();
				else
				{
					_referencedAssemblies = new List<string>(value);
				}
				OnPropertyChanged("ReferencedAssemblyPaths");
			}
		}

		/// <summary>
		/// Indicates whether or not there are any referenced assemblies in this workflow definition.
		/// </summary>
		[XmlIgnore]
		public bool HasReferencedAssemblies
		{
			get
			{
				return _referencedAssemblies != null && _referencedAssemblies.Count > 0;
			}
		}

		/// <summary>
		/// Gets/Sets the source for this workflow definition.
		/// </summary>
		[XmlElement]
		public WorkflowSourceDef WorkflowSource
		{
			get { return _source; }
			set
			{
				if (!ReferenceEquals(value, _source))
				{
					_source = value;
					// Assigning null clears the source; SetParent runs only for a non-null value.
					if (_source != null)
						_source.SetParent(this);
					OnPropertyChanged("WorkflowSource");
				}
			}
		}

		/// <summary>
		/// Gets/Sets the path to the last location where the workflow initailizer
		/// assembly was found.  This is the relative path of the assembly from the RED file.
		/// This property will be set whenever a Workflow Initailizer type is found
		/// (through type name resolution).
		/// </summary>
		[XmlElement]
		public string LastWorkflowConfigAssemblyPath
		{
			get
			{
				return _configAssemblyPath;
			}
			set
			{
				//acceptable suffixes are .dll or .exe
				if (value != null && !value.EndsWith(".dll") && !value.EndsWith(".exe"))
					throw new ArgumentException("All assembly paths must end in .exe or .dll.");

				if (value != _configAssemblyPath)
				{
					_configAssemblyPath = value;
					OnPropertyChanged("LastWorkflowConfigAssemblyPath");
				}
			}
		}

		/// <summary>
		/// Serialization helper.
		/// </summary>
		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool LastWorkflowConfigAssemblyPathSpecified
		{
			get
			{
				// The element is written only when it has text, so null and empty both round-trip
				// as the empty default set in the constructors.
				return !String.IsNullOrEmpty(_configAssemblyPath);
			}
			set
			{
			}
		}

		/// <summary>
		/// Gets/Sets the full type name of the workflow initializer.
		/// </summary>
		[XmlElement]
		public string WorkflowConfigTypeFullName
		{
			get
			{
				return _configTypeFullName;
			}
			set
			{
				// Unlike the path setters, this one raises no change notification and does no
				// check.
				_configTypeFullName = value;
			}
		}

		/// <summary>Serialization helper.</summary>
		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool WorkflowConfigTypeFullNameSpecified
		{
			get
			{
				return !String.IsNullOrEmpty(_configTypeFullName);
			}
			set
			{
			}
		}

		/// <summary>
		/// Indicates whether or not a workflow initializer
		/// should be bound to the workflow source.
		/// </summary>
		[XmlIgnore]
		public bool ConfigureWorkflow
		{
			get
			{
				// Binding is enabled purely by the presence of a config assembly path; the type
				// name is not consulted.
				return !String.IsNullOrEmpty(_configAssemblyPath);
			}
		}

		/// <summary>
		/// Gets/Sets the name of the property used for Entity Context Binding.
		/// </summary>
		[XmlElement]
		public string ContextEntityPropertyName
		{
			get
			{
				return _contextEntityPropertyName;
			}
			set
			{
				// Raises no change notification; an empty or null value turns BindContext off.
				_contextEntityPropertyName = value;
			}
		}

		/// <summary>Serialization helper.</summary>
		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ContextEntityPropertyNameSpecified
		{
			get
			{
				return !String.IsNullOrEmpty(_contextEntityPropertyName);
			}
			set
			{
			}
		}

		/// <summary>
		/// Indicates whether or not context entity property binding is to be applied in this workflow.
		/// </summary>
		[XmlIgnore]
		public bool BindContext
		{
			get
			{
				return !String.IsNullOrEmpty(_contextEntityPropertyName);
			}
		}
#endregion

#region Validation

		/// <summary>
		/// Validate this workflow source def.
		/// </summary>
		internal override void CheckForValidationErrors(List<CompileError> errors)
		{
			base.CheckForValidationErrors(errors);
			// Without a source, no source-specific checks can run, so a single error is reported
			// and validation stops.
			if (_source == null)
			{
				errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "WorkflowSource property must be set."));
				return;
			}

			_source.CheckForValidationErrors(errors);
		}
#endregion

#region Authoring Element Type Name Implementation

		/// <summary>
		/// Gets the name in the RDT that identifies this type of definition object.
		/// </summary>
		[XmlIgnore]public override string AuthoringElementTypeName {get {return "Workflow";}}
#endregion

#region EndPointDef Implementation

		/// <summary>
		/// Identifies whether or not the given definition is workflow for purposes such as searching.
		/// </summary>
		[XmlAttribute]
		public override EndPointType EndPointType
		{
			get { return EndPointType.Workflow; }
		}

		/// <summary>
		/// Gets a description of the entities for this endpoint.
		/// </summary>
		[XmlIgnore]
		public override string EndPointDescription
		{
			// Falls back to the def name until a source is assigned.
			get { return _source == null ? Name : _source.ToString(); } 
		}

		/// <summary>
		/// Indicates whether or not current endpoint type supports overrides.
		/// </summary>
		public override bool SupportsOverrideString
		{
			get
			{
				// Only XOML file sources support overrides. The 'is' test already returns false
				// for null, so the null check does not change the result.
				return WorkflowSource != null && WorkflowSource is FileBasedXomlWorkflowSourceDef;
			}
		}
#endregion

		/// <summary>
		/// Returns the name of this definition.
		/// </summary>
		/// <returns>The def's name.</returns>
		public override string ToString()
		{
			return Name;
		}

#region Comparison/Differences Implementation

		/// <summary>
		/// See <see cref="RuleRepositoryDefBase.FindModifiedDifferences"/>.
		/// </summary>
		/// <returns></returns>
		protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
		{
			bool found_something = false;

			WorkflowDef datasource = (WorkflowDef)editedDef;

			// A missing source on either side counts as a difference unless both are missing. The
			// message reports only the two source type names, so a change
			// inside a source of the same type shows the same name on both sides.
			if (!Equals(WorkflowSource, datasource.WorkflowSource))
			{
				found_something = true;
				AddStandardChangeMessage(messages, "workflow source", WorkflowSource == null ? String.Empty : WorkflowSource.GetType().Name, datasource.WorkflowSource == null ? String.Empty : datasource.WorkflowSource.GetType().Name);
			}

			if (LastWorkflowConfigAssemblyPath != datasource.LastWorkflowConfigAssemblyPath)
			{
				found_something = true;
				AddStandardChangeMessage(messages, "workflowInitializerAssemblyName", LastWorkflowConfigAssemblyPath,
																 datasource.LastWorkflowConfigAssemblyPath);
			}

			if (WorkflowConfigTypeFullName != datasource.WorkflowConfigTypeFullName)
			{
				found_something = true;
				AddStandardChangeMessage(messages, "workflowInitializerTypeFullName", WorkflowConfigTypeFullName,
																 datasource.WorkflowConfigTypeFullName);
			}

			if (ContextEntityPropertyName != datasource.ContextEntityPropertyName)
			{
				found_something = true;
				AddStandardChangeMessage(messages, "contextEntityPropertyName", ContextEntityPropertyName,
																 datasource.ContextEntityPropertyName);
			}

			if (!RefedAssemblyListsAreEqual(datasource))
			{
				found_something = true;
				// No old or new values are reported for reference list changes, only that the
				// lists differ.
				AddStandardChangeMessage(messages, "referencedAssemblyEndPointNames", String.Empty, String.Empty);
			}
			return found_something;
		}

		private bool RefedAssemblyListsAreEqual(WorkflowDef otherDef)
		{
			// Each access to ReferencedAssemblyPaths builds a new array, so the loop copies the
			// lists repeatedly. The comparison is order-sensitive: the same paths in a different
			// order count as a change.
			if (ReferencedAssemblyPaths.Length != otherDef.ReferencedAssemblyPaths.Length)
				return false;

			for (int i = 0; i < ReferencedAssemblyPaths.Length; i++)
			{
				string edef = ReferencedAssemblyPaths[i];
				string odef = otherDef.ReferencedAssemblyPaths[i];

				if (edef != odef)
					return false;
			}

			return true;
		}
#endregion

		/// <summary>
		/// See <see cref="RuleRepositoryDefBase.SupportsPlatform"/>.
		/// </summary>
		internal override bool SupportsPlatform(PlatformValidation platform, out BuildErrorMessage error)
		{
			error = null;

			// Return supported if IxbeLix or if unspecified, else return not supported.
			if (platform == PlatformValidation.IxbeLix || platform == PlatformValidation.None)
			{
				return true;
			}
			// Every unsupported platform produces the same message naming JavaScript, whatever
			// value was passed in.
			error = AuthoringErrorMessages.Factory.PlatformNotSupportedEndPoint(this.Name, PlatformValidation.JavaScript.ToString());
			return false;
		}

		#region Private data
		private string _configAssemblyPath;
		private string _configTypeFullName;
		private string _contextEntityPropertyName;
		private List<string> _referencedAssemblies;
		private WorkflowSourceDef _source;
		#endregion

		/// <summary>
		/// Represents different places that a workflow definition can come from such as a .NET assembly or a XOML file.
		/// </summary>
		[Serializable, XmlType(Namespace = RuleRepositorySchemaDef.Namespace)]
		public abstract class WorkflowSourceDef : RuleRepositoryDefBase
		{
			/// <summary>
			/// Construct a new workflow source definition.
			/// </summary>
			public WorkflowSourceDef()
			{
			}

			/// <summary>
			/// See <see cref="object.GetHashCode"/>.
			/// </summary>
			public override int GetHashCode()
			{
				// Hashing on the Guid keeps equal objects with equal hashes, because Equals also
				// compares the Guid first.
				return Guid.GetHashCode();
			}

			/// <summary>
			/// See <see cref="object.Equals(object)"/>.
			/// </summary>
			public override bool Equals(object obj)
			{
				if (!(obj is WorkflowSourceDef))
					return false;

				// Sources are equal only when their Guids match, so two sources with identical
				// settings but different Guids compare unequal. The derived classes add their own
				// fields on top of this check, never instead of it.
				return Guid == (obj as WorkflowSourceDef).Guid;
			}
		}

		/// <summary>
		/// Represents a "compiled" workflow source coming from a .NET assembly.
		/// </summary>
		[Serializable, XmlType(Namespace = RuleRepositorySchemaDef.Namespace)]
		public sealed class CompiledWorkflowSourceDef : WorkflowSourceDef
		{
			/// <summary>
			/// Construct a new compiled source.
			/// </summary>
			public CompiledWorkflowSourceDef()
			{
			}

			/// <summary>
			/// Gets/Sets the path to the .NET assembly that contains the compiled workflow.
			/// </summary>
			[XmlElement]
			public string LastWorkflowAssemblyPath
			{
				get
				{
					return _assemblyPath;
				}
				set
				{
					//acceptable suffixes are .dll or .exe
					if (!String.IsNullOrEmpty(value) && !value.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) && !value.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
						throw new ArgumentException("All assembly paths must end in .exe or .dll.");

					if (value != _assemblyPath)
					{
						_assemblyPath = value;
						OnPropertyChanged("LastWorkflowAssemblyPath");
					}
				}
			}

			/// <summary>
			/// Gets/Sets the full type name of the compiled workflow.
			/// </summary>
			[XmlElement]
			public string WorkflowTypeFullName
			{
				get
				{
					return _type;
				}
				set
				{
					if (value != _type)
					{
						_type = value;
						OnPropertyChanged("WorkflowTypeFullName");
					}
				}
			}

			/// <summary>
			/// See <see cref="object.GetHashCode"/>.
			/// </summary>
			public override int GetHashCode()
			{
				var assembly = LastWorkflowAssemblyPath;
				if(assembly != null && WorkflowTypeFullName != null)
					return base.GetHashCode() ^ assembly.GetHashCode() ^ WorkflowTypeFullName.GetHashCode();
				return base.GetHashCode();
			}

			/// <summary>
			/// See <see cref="object.Equals(object)"/>.
			/// </summary>
			public override bool Equals(object obj)
			{
				if (!(obj is CompiledWorkflowSourceDef))
					return false;

				var source = obj as CompiledWorkflowSourceDef;
				// String equality here is ordinal and case-sensitive, so paths that differ only by
				// case count as a change even though the path setter accepts either case of the
				// suffix.
				return base.Equals(obj) && LastWorkflowAssemblyPath == source.LastWorkflowAssemblyPath && WorkflowTypeFullName == source.WorkflowTypeFullName;
			}

			/// <summary>
			/// See <see cref="object.ToString"/>.
			/// </summary>
			public override string ToString()
			{
				if (!String.IsNullOrEmpty(_assemblyPath) && !String.IsNullOrEmpty(_type))
					return String.Format("{0}+{1}", System.IO.Path.GetFileNameWithoutExtension(LastWorkflowAssemblyPath), WorkflowTypeFullName);
				return "CompiledWorkflowSourceDef";
			}

			/// <summary>
			/// See <see cref="RuleRepositoryDefBase.HandleRuleRefactor"/>.
			/// </summary>
			internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
			{
				if (e.RefactorType == RuleRefactorType.DefRenaming)
				{
					//name refactor event
					DefNameRefactorEventArgs ea = (DefNameRefactorEventArgs)e;

					//if we are using a custom assembly path, try to refactor it
					if (!String.IsNullOrEmpty(LastWorkflowAssemblyPath) && LastWorkflowAssemblyPath == ea.OldName)
						LastWorkflowAssemblyPath = ea.NewName;
				}
			}

			/// <summary>
			/// Validate this workflow source def.
			/// </summary>
			internal override void CheckForValidationErrors(List<CompileError> errors)
			{
				base.CheckForValidationErrors(errors);

				if (String.IsNullOrEmpty(_assemblyPath))
					errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "LastWorkflowAssemblyPath property must be set."));
				if (String.IsNullOrEmpty(_type))
					errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "WorkflowTypeFullName property must be set."));
			}

			private string _assemblyPath;
			private string _type;
		}

		/// <summary>
		/// Represents an workflow defined by a XOML file on disk.
		/// </summary>
		[Serializable, XmlType(Namespace = RuleRepositorySchemaDef.Namespace)]
		public sealed class FileBasedXomlWorkflowSourceDef : WorkflowSourceDef
		{
			/// <summary>
			/// Construct a new XOML source definition.
			/// </summary>
			public FileBasedXomlWorkflowSourceDef()
			{
			}

			/// <summary>
			/// Gets/Sets the path to the XOML file on disk.
			/// </summary>
			[XmlElement]
			public string XomlFilePath
			{
				get
				{
					return _filePath;
				}
				set
				{
					if (value != _filePath)
					{
						_filePath = value;
						OnPropertyChanged("XomlFilePath");
					}
				}
			}

			/// <summary>
			/// See <see cref="object.GetHashCode"/>.
			/// </summary>
			public override int GetHashCode()
			{
				var xomlPath = XomlFilePath;
				if(xomlPath != null)
					return base.GetHashCode() ^ xomlPath.GetHashCode();
				return base.GetHashCode();
			}

			/// <summary>
			/// See <see cref="object.Equals(object)"/>.
			/// </summary>
			public override bool Equals(object obj)
			{
				if (!(obj is FileBasedXomlWorkflowSourceDef))
					return false;

				var source = obj as FileBasedXomlWorkflowSourceDef;
				return base.Equals(obj) && XomlFilePath == source.XomlFilePath;
			}

			/// <summary>
			/// See <see cref="object.ToString"/>.
			/// </summary>
			public override string ToString()
			{
				if(!String.IsNullOrEmpty(_filePath))
					return _filePath;
				return "FileBaseXomlWorkflowSourceDef";
			}

			/// <summary>
			/// Validate this workflow source def.
			/// </summary>
			internal override void CheckForValidationErrors(List<CompileError> errors)
			{
				base.CheckForValidationErrors(errors);

				if(String.IsNullOrEmpty(_filePath))
					errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "XomlFilePath property must be set."));
			}

			private string _filePath;
		}

		/// <summary>
		/// Represents a workflow defined by raw XOML inlined in the def.
		/// </summary>
		[Serializable, XmlType(Namespace = RuleRepositorySchemaDef.Namespace)]
		public sealed class InlineXomlWorkflowSourceDef : WorkflowSourceDef
		{
			/// <summary>
			/// Construct a new inline XOML workflow source def.
			/// </summary>
			public InlineXomlWorkflowSourceDef()
			{
				_xoml = null;
			}

			/// <summary>
			/// Gets/Sets the raw xoml text.
			/// </summary>
			[XmlElement]
			public string Xoml
			{
				get
				{
					return _xoml; 
				}
				set
				{
					if(value != null)
					{
						var settings = new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true };
						using (var reader = new StringReader(value))
						{
							using (var xr = XmlReader.Create(reader))
							{
								using (var writer = new StringWriter())
								{
									//this is to clean it up for inlining purposes
									using (var xw = XmlWriter.Create(writer, settings))
									{
										// WriteNode copies the whole parsed document into the
										// indenting writer, so the stored text is a normalized,
										// indented form of the input with no XML declaration.
										// Malformed markup throws from the reader here, and the
										// field keeps its previous value because the assignment
										// below is never reached.
										xw.WriteNode(xr, true);
										xw.Flush();
										// Flush must run before reading the StringWriter, or
										// buffered output from the XmlWriter would be missing from
										// the stored text.
										_xoml = writer.ToString();
										return;
									}
								}
							}
						}
					}
					// Reached only when the value is null; any non-null value has already returned
					// above with the reformatted text.
					_xoml = null;
				}
			}

			/// <summary>
			/// See <see cref="object.GetHashCode"/>.
			/// </summary>
			public override int GetHashCode()
			{
				var xoml = _xoml;
				if(xoml != null)
					return base.GetHashCode() ^ xoml.GetHashCode();
				return base.GetHashCode();
			}

			/// <summary>
			/// See <see cref="object.Equals(object)"/>.
			/// </summary>
			public override bool Equals(object obj)
			{
				if (!(obj is InlineXomlWorkflowSourceDef))
					return false;

				var source = obj as InlineXomlWorkflowSourceDef;
				// The comparison runs on the reformatted text stored by the setter, so two inputs
				// that differ only in whitespace or indentation can compare equal after
				// normalization.
				return base.Equals(obj) && this._xoml == source._xoml;
			}

			/// <summary>
			/// See <see cref="object.ToString"/>.
			/// </summary>
			public override string ToString()
			{
				return "InlineXomlWorkflowSourceDef";
			}

			/// <summary>
			/// Validate this workflow source def.
			/// </summary>
			internal override void CheckForValidationErrors(List<CompileError> errors)
			{
				base.CheckForValidationErrors(errors);

				if(String.IsNullOrEmpty(_xoml))
					errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "Xoml property must be set."));
			}

			private string _xoml;
		}
	}
}
