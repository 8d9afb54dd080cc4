using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using IxbeLix.Annotations;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.DecisionTables;
using IxbeLix.Repository.Decisions;
using DecisionDef = IxbeLix.Repository.Decisions.DecisionDef;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Differences;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Lexicon;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.UDFs;
using IxbeLix.Repository.Vocabulary;
using IxbeLix.Security;
using IxbeLix.Shared;
using System.Xml;
using System.Xml.Serialization;

namespace IxbeLix.Repository
{
	/// <summary>
	/// BaseClass for all Repository Def versions
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public abstract class RuleRepositoryDefBase : IRuleRepositoryDefBase, INamedGuid, IChild, IParent, IDisposable, INotifyPropertyChanged, IDataErrorInfo, IBuildErrorOwner
	{
		#region Events

		[NonSerialized, EditorBrowsable(EditorBrowsableState.Never)]
		private PropertyChangedEventHandler _propertyChanged;

		/// <summary>
        /// Implements the <see cref="INotifyPropertyChanged.PropertyChanged"/> event.
        /// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Contains a <see cref="PropertyChangedEventArgs"/> instance containing event data.</param>
		public event PropertyChangedEventHandler PropertyChanged
		{
			add { _propertyChanged += value; }
			remove { _propertyChanged -= value; }
		}

		[NonSerialized] private RuleRepositoryDefChangeEventHandler _renaming;
		/// <summary>
		/// Event raised when the rule definition is about to be renamed.  Operation
		/// can be cancelled by setting the <see cref="System.ComponentModel.CancelEventArgs.Cancel"></see>  property
		/// in the <see cref="RuleRepositoryDefRenameEventArgs"/> object to true.
		/// </summary>
		public event RuleRepositoryDefChangeEventHandler Renaming
		{
			add { _renaming += value; }
			remove { _renaming -= value; }
		}

		internal virtual void OnRenaming(RuleRepositoryDefRenameEventArgs e, DefNameRefactorEventArgs refactorArgs)
		{
			if (_renaming != null)
				_renaming(this, e);

			RuleApplicationDef myRuleApp = GetRuleApp();
			if (myRuleApp != null)
				myRuleApp.OnDefRenaming(e, refactorArgs);
		}

		[NonSerialized] private RuleRepositoryDefChangeEventHandler _renamed;
		/// <summary>
		/// Event raised after the rule definition has been renamed.
		/// </summary>
		public event RuleRepositoryDefChangeEventHandler Renamed
		{
			add { _renamed += value; }
			remove { _renamed -= value; }
		}

		protected internal virtual void OnRenamed(RuleRepositoryDefRenameEventArgs e)
		{
			if (_renamed != null)
				_renamed(this, e);

			RuleApplicationDef myRuleApp = GetRuleApp();
			if (myRuleApp != null)
				myRuleApp.OnDefRenamed(e);
		}

		[NonSerialized] private RuleRepositoryDefChangeEventHandler _includeInBLChanged;
		/// <summary>
		/// Event raised after the IncludeInBusinessLanguage has been changed.
		/// </summary>
		public event RuleRepositoryDefChangeEventHandler IncludeInBusinessLanguageChanged
		{
			add { _includeInBLChanged += value; }
			remove { _includeInBLChanged -= value; }
		}

		protected internal virtual void OnIncludeInBusinessLanguageChanged(RuleRepositoryDefChangeEventArgs e)
		{
			if (_includeInBLChanged != null)
				_includeInBLChanged(this, e);

			RuleApplicationDef myRuleApp = GetRuleApp();
			if (myRuleApp != null)
				myRuleApp.OnDefIncludeInBusinessLanguageChanged(e);
		}

		[NonSerialized]
		private RuleRepositoryDefPropertyChangeEventHandler<RuleRepositoryDefBase, IParent> _parentChanged;
		/// <summary>
		/// Event raised when the parent was changed
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event RuleRepositoryDefPropertyChangeEventHandler<RuleRepositoryDefBase, IParent> ParentChanged
		{
			add { _parentChanged += value; }
			remove { _parentChanged -= value; }
		}

		[NonSerialized]
		private RuleRepositoryDefPropertyChangeEventHandler<RuleRepositoryDefBase, IParent> _parentChanging;
		/// <summary>
		/// Event raised when the parent is about to be changed
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event RuleRepositoryDefPropertyChangeEventHandler<RuleRepositoryDefBase, IParent> ParentChanging
		{
			add { _parentChanging += value; }
			remove { _parentChanging -= value; }
		}
		#endregion Events

		#region Constants
		///<summary>
		///Initial Id value for new Defs
		///</summary>
		public const int DefaultId = -1;
		///<summary>
		///Initial Revision value for new Defs
		///</summary>
		public const int DefaultRevision = 1;
		///<summary>
		///Revision value used when initializing Repository Def containers
		///</summary>
		public const int NoRevision = -1;

		/// <summary>
		/// The default value used when a <see cref="IxbeLix.Repository.RuleRepositoryDefBase"/>  object is created and
		/// initialized without setting it's Name property.
		/// </summary>
		internal const string DefaultBaseNameDefault = "";

		// public so others can call it in their assemblies
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static readonly string AuthoringBlankElementTreeNameValue = "_BLANK_";

		private bool _authoringElementTreeNameUseName;

		private const bool AuthoringElementTreeNameUseNameDefault = false;
		private const bool AuthoringIsExpandedDefault = true;

		private const bool IsActiveDefault = true;

		private const string AssemblyFileVersionDefault = "";

		#endregion Constants

		#region Fields
		private RuleRepositoryDefBase.DefMetadataCollectionCollection _metadataColCol;
		private SecurityPermissionCollection _securityPermissions;
		private IParent _parent = null;

		#endregion Fields

		#region Database Fields

		private ObservableCollection<DefNote> __notes;
		private string _comments = string.Empty;
		private bool _isActive = IsActiveDefault;
		private bool _authoringIsExpanded = AuthoringIsExpandedDefault;
		private string _name = DefaultBaseNameDefault;
		private string _assemblyFileVersion = AssemblyFileVersionDefault;
		private Guid _guid = Guid.NewGuid();
		private int _id = DefaultId;
		private int _revision = DefaultRevision;
		private int _publicRevision = DefaultRevision;
		private bool _includeInBusinessLanguage = true;

		#endregion Database Fields

		#region Constructor
		/// <summary>
		/// Constructs a repository def object with no name (name will be cleared to string.Empty).
		/// </summary>
		protected RuleRepositoryDefBase()
			: this(null, null )	//null parent, "" (default) name
		{}

		/// <summary>
		/// Constructs a repository def object with the specified name.
		/// </summary>
		/// <param name="name">The name of the rule definition object.</param>
		protected RuleRepositoryDefBase(string name)
			: this(null, name)//no parent
		{}

		/// <summary>
		/// Constructs a repository def object, specifying a parent rule definition to add this object to.
		/// </summary>
		/// <param name="parent">The parent of this rule definition object.</param>
		internal RuleRepositoryDefBase(IParent parent)
			: this(parent, string.Empty)//"" name
		{}

		/// <summary>
		/// The constructor that sets the parent and name.
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="name"></param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected RuleRepositoryDefBase(IParent parent, string name)
		{
			Name = name;
			_parent = parent;

			_thisRuleApp = null;
			_thisRuleSet = null;
			_thisEntity = null;
			_thisDecision = null;
		}
		#endregion Constructor

		#region Properties

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual  string DefaultBaseName
		{
			get
			{
				return ReservedWordProvider.ConvertToValidNameNullRet(AuthoringElementTypeName.Replace(" ", string.Empty).Replace(".", string.Empty)
					.Replace("/", string.Empty)) ?? "DefaultName";
			}
		}

		public virtual RuleRepositoryDefBase[] GetAllRootItems()
		{
			return s_emptyDefArray;
		}

		public virtual RuleRepositoryDefBase LookupItem(Guid guid)
		{
			return LookupItemThisNode(guid);
		}

		[CanBeNull]
		internal RuleRepositoryDefBase LookupItemThisNode(Guid guid)
		{
			if (Guid == guid)
				return this;

			var vci = this as IContainsVocabulary;
			if (vci != null)
			{
				VocabularyDef vocab = vci.Vocabulary;
				if (vocab != null && vocab.Guid == guid)
					return vocab;
			}

			var lr = this as LanguageRuleDef;
			if (lr != null && lr.RuleElement != null)
			{
				if (guid == lr.RuleElement.Guid)
					return lr.RuleElement;
				else
					return lr.RuleElement.LookupItemThisNode(guid);
			}

			RuleRepositoryDefBase[] rootItems = GetAllRootItems();
			var rootItem = rootItems
				.Where(def => def.Guid == guid)
				.FirstOrDefault();

			if (rootItem != null)
				return rootItem;

			RuleRepositoryDefCollection[] colArray = GetAllChildCollections();
			foreach (RuleRepositoryDefCollection col in colArray)
			{
				int colLength = col.Count;
				for (int i = 0; i < colLength; i++)
				{
					RuleRepositoryDefBase def = col[i];
					if (def.Guid == guid)
						return def;

					RuleRepositoryDefBase foundDef = def.LookupItemThisNode(guid);
					if (foundDef != null)
						return foundDef;
				}
			}

			return null;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public List<T> GetChildDefsByType<T>()
		{
			var allDefs = new List<T>();
			GetChildDefsByType(this, allDefs);
			return allDefs;
		}
		internal void GetChildDefsByType<T>(RuleRepositoryDefBase def, List<T> defs)
		{
			RuleRepositoryDefCollection[] colArray = def.GetAllChildCollections();
			foreach (RuleRepositoryDefCollection col in colArray)
			{
				defs.AddRange(col.OfType<T>());
				foreach (RuleRepositoryDefBase d in col)
				{
					GetChildDefsByType(d, defs);
				}
			}
		}

		// ReSharper disable once UnusedMember.Local
		[Obfuscation]
		internal virtual void LookupItems(Guid[] guidsToLookup, out RuleRepositoryDefBase[] found, out Guid[] notFound)
		{
			var guids = new List<Guid>(guidsToLookup);
			var foundDefs = new List<RuleRepositoryDefBase>(guidsToLookup.Length);
			LookupItemsThisNode(guids, foundDefs);
			found = foundDefs.ToArray();
			notFound = guids.ToArray();
		}

		// ReSharper disable once UnusedMember.Local
		internal void LookupItemsThisNode(List<Guid> guids, List<RuleRepositoryDefBase> foundDefs)
		{
			if (guids.Count == 0)
				return;

			int index;

			if ((index = guids.IndexOf(Guid)) > -1)
			{
				guids.RemoveAt(index);
				foundDefs.Add(this);
			}

			if (guids.Count == 0)
				return;

			var vocabularyOwner = this as IContainsVocabulary;
			if (vocabularyOwner != null)
			{
				VocabularyDef vocab = vocabularyOwner.Vocabulary;
				if (vocab != null)
				{
					if ((index = guids.IndexOf(vocab.Guid)) > -1)
					{
						guids.RemoveAt(index);
						foundDefs.Add(vocab);
					}
				}
			}

			if (guids.Count == 0)
				return;

			index = -1;
			if (index < 0)
			{
				var lr = this as LanguageRuleDef;
				if (lr != null)
				{
					if (lr.RuleElement != null)
					{
						if ((index = guids.IndexOf(lr.RuleElement.Guid)) > -1)
						{
							guids.RemoveAt(index);
							foundDefs.Add(lr.RuleElement);
						}
						else
						{
							lr.RuleElement.LookupItemsThisNode(guids, foundDefs);
						}
					}
				}
			}

			if (guids.Count == 0)
				return;

			RuleRepositoryDefBase[] rootItems = GetAllRootItems();
			foreach (RuleRepositoryDefBase rootItem in rootItems)
			{
				if ((index = guids.IndexOf(rootItem.Guid)) > -1)
				{
					guids.RemoveAt(index);
					foundDefs.Add(rootItem);
				}
			}

			if (guids.Count == 0)
				return;

			RuleRepositoryDefCollection[] colArray = GetAllChildCollections();
			foreach (RuleRepositoryDefCollection col in colArray)
			{
				int colLength = col.Count;
				for (int i = 0; i < colLength; i++)
				{
					RuleRepositoryDefBase def = col[i];
					if ((index = guids.IndexOf(def.Guid)) > -1)
					{
						guids.RemoveAt(index);
						foundDefs.Add(def);
					}

					if (guids.Count == 0)
						return;

					def.LookupItemsThisNode(guids, foundDefs);
					if (guids.Count == 0)
						return;
				}
			}
		}


        /// <summary>
        /// Gets the XML representation of the rule definition.
        /// </summary>
        /// <param name="def">The rule definition to represent in XML.</param>
        /// <returns>A string containing the XML representation of the argument.</returns>
		public static string GetXml(RuleRepositoryDefBase def)
		{
			if (def == null)
				throw new ArgumentNullException("def");

			string xml;
			using (CultureUtility.SwitchThreadCultureToInvariant())
			{
				xml = XmlSerializationUtility.ObjectToXML(def, true);
			}

			return xml;
		}

        /// <summary>
        /// Loads a RuleRepositoryDefBase from an XML string.
        /// </summary>
        /// <param name="xml">The string containing RuleRepositoryDef info.</param>
        /// <param name="defType">The type of a class derived from RuleRepositoryDefBase that will hold the Def info.</param>
        /// <returns></returns>
        [TypeMemberDiscriminator(MemberDiscriminator.DisallowedForUdfs)]
		public static RuleRepositoryDefBase LoadFromXml(string xml, Type defType)
		{
			if (string.IsNullOrEmpty(xml))
				throw new ArgumentNullException("xml");

			if (defType == null)
				throw new ArgumentNullException("defType");

			if (!defType.IsSubclassOf(typeof(RuleRepositoryDefBase)))
				throw new InvalidOperationException("'defType' must be a subclass of RuleRepositoryDefBase.");

			RuleRepositoryDefBase def;
			using (CultureUtility.SwitchThreadCultureToInvariant())
			{
				def = XmlSerializationUtility.GetObjectFromXmlString(xml, defType, true) as RuleRepositoryDefBase;
			}

			return def;
		}

		/// <summary>Creates the full name of a RuleRepositoryDefBase object assuming it does not have a parent set</summary>
		/// <param name="def"></param>
		/// <param name="name"></param>
		/// <returns></returns>
        [TypeMemberDiscriminator(MemberDiscriminator.DisallowedForUdfs)]
		public static string CreateFullName(RuleRepositoryDefBase def, string name)
		{
			var builder = new StringBuilder(name);
			RuleRepositoryDefBase parentDef = def.Parent;
			while (parentDef != null)
			{
				builder.Insert(0, parentDef.Name + ".");
				parentDef = parentDef.Parent;
			}
			return builder.ToString();
		}

		[DebuggerStepThrough]
		public virtual string GetFullName()
		{
			return CreateFullName(this, Name);
		}

		[Obfuscation]
		internal void VisitDefs(Action<RuleRepositoryDefBase> action)
		{
			if (action == null)
				throw new ArgumentNullException("action");

			VisitDefs(def =>
			{
				action(def);
				return true;
			} );
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void VisitDefs(Predicate<RuleRepositoryDefBase> predicate)
		{
			if (predicate == null)
				throw new ArgumentNullException("predicate");

			var visits = new HashSet<Guid>();
			RecurseDefs(predicate, visits);
		}

        protected void RecurseDefs(Predicate<RuleRepositoryDefBase> predicate, HashSet<Guid> visits)
        {
			if (this is EntityDefInfo || this is FieldDefInfo)
				return;

			if (visits.Contains(Guid))
				return;

			visits.Add(Guid);

			if (!predicate(this))
				return;

			var containsVocabularyOwner = this as IContainsVocabulary;
			containsVocabularyOwner?.Vocabulary?.RecurseDefs(predicate, visits);

			var lr = this as LanguageRuleDef;
			lr?.RuleElement?.RecurseDefs(predicate, visits);

			foreach (RuleRepositoryDefBase rootItem in GetAllRootItems())
				rootItem.RecurseDefs(predicate, visits);

			foreach (RuleRepositoryDefCollection col in GetAllChildCollections())
			{
				foreach (RuleRepositoryDefBase item in col)
					item.RecurseDefs(predicate, visits);
			}
		}

		// ReSharper disable once UnusedMember.Local
		[CanBeNull]
		internal RuleRepositoryDefBase LookupItemThisNode(string name)
		{
			if (Name == name)
				return this;

			foreach (RuleRepositoryDefBase rootItem in GetAllRootItems())
			{
				if (rootItem.Name == name)
					return rootItem;
			}

			var containsVocabularyOwner = this as IContainsVocabulary;
			VocabularyDef vocab = containsVocabularyOwner?.Vocabulary;

			if (string.Equals(vocab?.Name, name, StringComparison.Ordinal))
				return vocab;

			var lr = this as LanguageRuleDef;
			if (lr?.RuleElement != null)
			{
				if (name == lr.RuleElement.Name)
					return lr.RuleElement;
				else
					return lr.RuleElement.LookupItemThisNode(name);
			}

			RuleRepositoryDefCollection[] colArray = GetAllChildCollections();
			foreach (RuleRepositoryDefCollection col in colArray)
			{
				foreach (RuleRepositoryDefBase def in col)
				{
					if (def.Name == name)
						return def;

					RuleRepositoryDefBase foundDef = def.LookupItemThisNode(name);
					if (foundDef != null)
						return foundDef;
				}
			}

			return null;
		}

		internal INameResolver GetNameResolver()
		{
			//Find nearest INameResolver interface up the ancestry
			var nr = this as INameResolver;
			RuleRepositoryDefBase defToFindResolverOn = Parent;
			while (nr == null)
			{
				nr = defToFindResolverOn as INameResolver;
				if (defToFindResolverOn != null)
					defToFindResolverOn = defToFindResolverOn.Parent;
				else
					break;
			}
			return nr;
		}

		/// <summary>
		/// Finds the rule definition referenced by the specified expression text.
		/// </summary>
		/// <param name="expressionText">The expression naming the definition.</param>
		/// <returns>The found definition, or null.</returns>
		[CanBeNull]
		public virtual RuleRepositoryDefBase FindDef(string expressionText)
		{
			INameResolver resolver = GetNameResolver();
			RuleRepositoryDefBase foundDef = null;

			Expression expression;
			try
			{
				expression = new Expression(expressionText);
			}
			catch
			{
				return null;
			}

			var nameParts = new List<string>();
			ExpressionNode node = expression.RootNode;
			while (node != null)
			{
				switch (node.NodeType)
				{
					case ExpressionNodeType.Field:
						var fieldNode = (FieldNode)node;
						nameParts.Insert(0, fieldNode.Name);
						node = fieldNode.Context;
						break;
					case ExpressionNodeType.Function:
						var functionNode = (FunctionNode)node;
						nameParts.Insert(0, functionNode.Name);
						node = functionNode.Context;
						break;
					case ExpressionNodeType.LiteralString:
						var literalNode = (LiteralString)node;
						nameParts.Insert(0, literalNode.LiteralStringValue);
						node = null;
						break;
					default:
						node = null;
						break;
				}
			}

			if (resolver != null && nameParts.Count != 0)
				foundDef = resolver.FindDef(nameParts.ToArray(), 0);

			return foundDef;
		}
		#endregion Properties

        #region Database Properties

		#region BaseDef Table Fields

        /// <summary>
        /// Gets or sets the revision id of this rule definition.
        /// </summary>
        /// <remarks>
        /// If RevisionsAndGuidOmission includes RevisionAndPublicRevision, then revision of -1 will be returned, indicating that the revision has been omitted.
        /// </remarks>
        [XmlAttribute]
		public int Revision
		{
			get
			{
				return (RevisionsAndGuidOmissionOmitted & RevisionsAndGuidOmission.RevisionAndPublicRevision) != 0 ? -1 : _revision;
			}
			set
			{
				_revision = value;
			}
		}

		/// <summary>
		/// XmlIgnore method for the Revision.  Setting this to false WILL omit the Revision
		/// from the serialized representation of this business rules object. 
		/// </summary>
        [XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool RevisionSpecified // must be virtual
		{
			get
			{
				return (RevisionsAndGuidOmissionOmitted & RevisionsAndGuidOmission.RevisionAndPublicRevision) == 0;
			}
			set { /* deserialization sets to false if attribute not provided */ }
		}

        /// <summary>
        /// Gets or sets the public revision id of this rule definition.
        /// </summary>
        ///
        /// <remarks>
        /// If RevisionsAndGuidOmission includes RevisionAndPublicRevision, then revision of -1 will be returned, indicating that the revision has been omitted.
        /// </remarks>
        [XmlAttribute]
		public int PublicRevision
		{
			get
			{
				return (RevisionsAndGuidOmissionOmitted & RevisionsAndGuidOmission.RevisionAndPublicRevision) != 0 ? -1 : _publicRevision;
			}
			set
			{
				if (_publicRevision != value)
				{
					_publicRevision = value;
					OnPropertyChanged("PublicRevision");
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether the <see cref="PublicRevision"/> field should get serialized.
		/// </summary>
        [XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool PublicRevisionSpecified // must be Public
		{
			get
			{
				return (RevisionsAndGuidOmissionOmitted & RevisionsAndGuidOmission.RevisionAndPublicRevision) == 0;
			}
			set { /* deserialization sets to false if attribute not provided */ }
		}


		/// <summary>
		/// Gets or sets the Guid id of this rule definition.
		/// </summary>
		[XmlAttribute]
		public virtual Guid Guid // must be virtual
		{
			get
			{
				return _guid;
			}
			set
			{
				_guid = value;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the <see cref="Guid"/> field should get serialized.
		/// </summary>
        [XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool GuidSpecified // must be Public
		{
			get
			{
				return (RevisionsAndGuidOmissionOmitted & RevisionsAndGuidOmission.Guid) == 0;
			}
			set { /* deserialization sets to false if attribute not provided */ }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal virtual RevisionsAndGuidOmission RevisionsAndGuidOmissionOmitted // must be virtual
		{
			get { return 0; }// default returns no omission
		}

		[Flags]
		internal enum RevisionsAndGuidOmission
		{
			RevisionAndPublicRevision = 1,
			Guid = 2,
			Name = 4,
		}

        /// <summary>
        /// Gets or sets the id of this rule definition.
        /// </summary>
		[XmlAttribute]
		public virtual int Id // must be virtual
		{
			get
			{
				return _id;
			}
			set
			{
				this._id = value;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the <see cref="Id"/> field should get serialized.
		/// </summary>
        [XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool IdSpecified // must be Public
		{
			get
			{
				return this._id != DefaultId;
			}
			set { /* deserialization sets to false if attribute not provided */ }
		}

		/// <summary>
		/// Gets or sets whether to include this rule definition in the BusinessLanguage generation.
		/// </summary>
		[XmlAttribute]
		public bool IncludeInBusinessLanguage
		{
			get
			{
				return _includeInBusinessLanguage;
			}
			set
			{
				if (_includeInBusinessLanguage != value)
				{
					_includeInBusinessLanguage = value;
					var eventArgs = new RuleRepositoryDefChangeEventArgs(this);
					OnIncludeInBusinessLanguageChanged(eventArgs);
				}
			}
		}

		/// <summary>
		/// Gets or sets Notation list for rule definition.
		/// </summary>
		public ObservableCollection<DefNote> Notes
		{
			get
			{
				if (__notes == null)
					__notes = new ObservableCollection<DefNote>();

				return __notes;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the <see cref="Notes"/> field should get serialized.
		/// </summary>
        [XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool NotesSpecified // must be Public
		{
			get
			{
				return __notes != null && __notes.Count > 0;
			}
			set { /* deserialization sets to false if attribute not provided */ }
		}

		/// <summary>
		/// Gets a value indicating whether the <see cref="IncludeInBusinessLanguage"/> field was deserialized.
		/// </summary>
        [XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool IncludeInBusinessLanguageSpecified // must become virtual
		{
			get
			{
				return !_includeInBusinessLanguage;
			}
			set { /* deserialization sets to false if attribute not provided */ }
		}

        /// <summary>
        /// Declares whether the rule definition supports having any child nodes.
        /// </summary>
        [XmlIgnore]
		public virtual bool SupportsChildNodes
		{
			get { return true; }
		}

		#endregion BaseDef Table Fields

		#region Names And Descriptions Table Fields

        /// <summary>
        /// Gets or sets the name of this rule definition
        /// </summary>
        [XmlAttribute,
         ModelProperty]
		public virtual  string Name
		{
			get
			{
                return (RevisionsAndGuidOmissionOmitted & RevisionsAndGuidOmission.Name) == 0 ? (_name ?? string.Empty) : string.Empty;
    		}
			set
			{
				bool actionChanged = !string.IsNullOrEmpty(_name) && (_name != value) && !string.IsNullOrEmpty(value);
				RuleRepositoryDefRenameEventArgs e = null;
				DefNameRefactorEventArgs refactorArgs = null;

                if (actionChanged)
                {
					// invoke events for the repository update
					e = new RuleRepositoryDefRenameEventArgs(this, _name, value);
					refactorArgs = new DefNameRefactorEventArgs(e.Def, e.NewName);
					OnRenaming(e, refactorArgs);
					if (e.Cancel)
						return;
                }

				// set the property
				_name = value;

                if (actionChanged)
                {
					// some repository could ammend this in the meantime (EF repository for example)
					for (var i = 0; i < refactorArgs.AfterRenamedCallbacks.Count; i++)
                        refactorArgs.AfterRenamedCallbacks[i].Invoke();

					refactorArgs.AfterRenamedCallbacks.Clear();
					// invoke events
					OnRenamed(e);
					OnPropertyChanged("Name");
                }
			}
		}

		/// <summary>
		/// Gets a value indicating whether the <see cref="Name"/> field should get serialized.
		/// </summary>
        [XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool NameSpecified // must be Public
        {
            get
            {
                return (RevisionsAndGuidOmissionOmitted & RevisionsAndGuidOmission.Name) == 0 && !string.IsNullOrEmpty(_name);
            }
            set { /* deserialization sets to false if attribute not provided */ }
        }

		/// <summary>
		/// Gets or sets the assembly FileVersion for the repository.
		/// </summary>
		[XmlAttribute]
		public virtual string RepositoryAssemblyFileVersion
		{
			get
			{
				return _assemblyFileVersion;
			}
			set
			{
				_assemblyFileVersion = value;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the <see cref="RepositoryAssemblyFileVersion"/>
		/// field was deserialized.
		/// </summary>
        [XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool RepositoryAssemblyFileVersionSpecified
		{
			get
			{
				return RepositoryAssemblyFileVersion != AssemblyFileVersionDefault;
			}
			set { /* deserialization sets to false if attribute not provided */ }
		}

        /// <summary>
        /// Gets or sets if this rule definition is marked as active.
        /// </summary>
        /// <remarks>
        /// If this rule definition is not active, then it should not participate in the
        /// execution of the ruleapplication.  Note that this is only checked when executing
        /// at the root level of the ruleapplication.
        /// </remarks>
        [XmlAttribute,
         ModelProperty]
		public virtual bool IsActive
		{
			get
			{
				return _isActive;
			}
			set
			{
				if (_isActive != value)
				{
					_isActive = value;
					OnPropertyChanged("IsActive");
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the <see cref="IsActive"/> field was deserialized.
		/// </summary>
        [XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsActiveSpecified
		{
			get
			{
				return !_isActive;
			}
			set { /* deserialization sets to false if attribute not provided */ }
		}

        /// <summary>
        /// Gets the collection of string categories that this rule definition has been assigned to.
        /// </summary>
		[ModelProperty]
		public virtual StringCollection AssignedCategories
		{
			get
			{
				if (_assignedCategories == null)
					_assignedCategories = new StringCollection();

				return _assignedCategories;
			}
			set
			{
				_assignedCategories = value;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the <see cref="AssignedCategories"/> field was deserialized.
		/// </summary>
        [XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool AssignedCategoriesSpecified
		{
			get
			{
				return _assignedCategories != null && _assignedCategories.Count != 0;
			}
			set { /* deserialization sets to false if attribute not provided */ }
		}

        /// <summary>
        /// Gets or sets comments for the rule definition.
        /// </summary>
		[ModelProperty]
		public string Comments
		{
			get
			{
				return _comments;
			}
			set
			{
				_comments = value;
			}
		}

        /// <summary>
        /// Gets a value indicating whether the <see cref="Comments"/> field should get serialized.
        /// </summary>
		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool CommentsSpecified
		{
			get
			{
				return !string.IsNullOrEmpty(Comments);
			}
			set { /* deserialization sets to false if attribute not provided */ }
		}
		#endregion Names And Descriptions Table Fields

		#region "Authoring Table Fields"

        /// <summary>
        /// Gets or sets whether this rule definition is expanded in the authoring environment tree.
        /// </summary>
		[XmlAttribute, TypeMemberDiscriminator(MemberDiscriminator.DisallowedForUdfs)]
		public bool AuthoringIsExpanded
		{
			get { return _authoringIsExpanded; }
			set { _authoringIsExpanded = value; }
		}

		/// <summary>
		/// Gets a value indicating whether the <see cref="AuthoringIsExpanded"/> field should get serialized.
		/// </summary>
		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool AuthoringIsExpandedSpecified
		{
			get
			{
				return !_authoringIsExpanded;
			}
			set { }
		}


        /// <summary>
        /// Gets whether a rule definition will use user-specified text for its name when displayed in the authoring environment tree.
        /// </summary>
		[XmlAttribute]
		public virtual bool AuthoringUseNameForElementTreeName
		{
			get
			{
				return _authoringElementTreeNameUseName;
			}
			set
			{
				if (_authoringElementTreeNameUseName != value)
				{
					_authoringElementTreeNameUseName = value;
					OnPropertyChanged("AuthoringUseNameForElementTreeName");
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether the <see cref="AuthoringUseNameForElementTreeName"/> field was deserialized.
		/// </summary>
        [XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool AuthoringUseNameForElementTreeNameSpecified
		{
			get { return _authoringElementTreeNameUseName; }
			set { /* deserialization sets to false if attribute not provided */ }
		}


		#endregion "Authoring Table Fields"


		[XmlIgnore,
		 TypeMemberDiscriminator(MemberDiscriminator.DisallowedForUdfs)]
		public virtual bool IsTestableNode
		{
			get { return true; }
		}

		#endregion Database Properties

		#region Private Properties

        /// <summary>
        /// Gets the parent rule definition for this rule definition.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IParent GetParent()
		{
			return _parent;
		}

        /// <summary>
        /// Method for setting the parent
        /// </summary>
        /// <param name="parent"></param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetParent(IParent parent)
        {
            if (_parent?.TheRuleRepositoryDefBase != null && parent != null && _parent != parent)
            	throw new RuleException("Can't set parent on '" + Name + "' to '" + _parent.TheRuleRepositoryDefBase.Name + "' when different parent already set - must SetParent(null) first or copy using .Copy()");
            
			IParent oldParent = _parent;
			var eventArgs = new RuleRepositoryDefPropertyChangeEventArgs<RuleRepositoryDefBase, IParent>(this, oldParent, parent);
			_parentChanging?.Invoke(this, eventArgs);

			_parent = parent;
			_thisRuleApp = null;
			_thisRuleSet = null;
			_thisEntity = null;
			_thisDecision = null;
            
			OnSetParent(oldParent);

			_parentChanged?.Invoke(this, eventArgs);

			OnPropertyChanged("Parent");
		}

		protected virtual void OnSetParent(IParent oldParent)
		{
		}

		[XmlIgnore]
		RuleRepositoryDefBase IParent.TheRuleRepositoryDefBase
		{
			[DebuggerStepThrough]
			get
			{
				return this;
			}
		}

		/// <summary>
		/// Gets the parent rule definition for this rule definition.
		/// </summary>
		[XmlIgnore]
		[CanBeNull]
		public virtual RuleRepositoryDefBase Parent
		{
			get
			{
				if (_parent == null)
					return null;

				RuleRepositoryDefBase p = _parent.TheRuleRepositoryDefBase;
				if (p == null)
					return null;

				var parentAsEntityDef = p as EntityDef;
				if (parentAsEntityDef != null)
				{
					if (!parentAsEntityDef.SerializeInProgress)
					{
						if (this is RuleSetDef)
							return parentAsEntityDef.RuleSetsRoot;
					}
					return p;
				}

				var parentAsRuleApplicationDef = p as RuleApplicationDef;
				if (parentAsRuleApplicationDef == null || 
					parentAsRuleApplicationDef.SerializeInProgress)
					return p;

				if (this is RuleSetDef)
					return parentAsRuleApplicationDef.RuleSetsRoot;
				if (this is DataElementDef)
					return parentAsRuleApplicationDef.DataElementsRoot;
				if (this is EndPointDef)
				{
					if (this.IsSchemaElement)
						return parentAsRuleApplicationDef.SchemasRoot;
					return parentAsRuleApplicationDef.EndPointsRoot;
				}

				return p;
			}
		}

		/// <summary>
		/// Gets the parent collection of this definition.
		/// </summary>
		[XmlIgnore, CanBeNull]
		public virtual RuleRepositoryDefCollection ParentCollection
		{
			get { return null; }
		}

		/// <summary>Find the child collection that contains defs of the specified type</summary>
		/// <param name="collectionMemberType"></param>
		/// <returns></returns>
		[CanBeNull]
		public virtual RuleRepositoryDefCollection GetChildCollection(Type collectionMemberType)
		{
			return null;
		}

		/// <summary>
		/// Traverses the entire def hierarchy underneath this def and
		/// initializes all of the child collections to a populated state
		/// containing the child defs.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void InitializeAllInternalCaches()
		{
			InitializeAllInternalCachesRecurse(GetAllChildCollections());
		}
		private static void InitializeAllInternalCachesRecurse(IEnumerable<RuleRepositoryDefCollection> colls)
		{
			foreach (RuleRepositoryDefCollection col in colls)
			{
				col.CreateNameCache();
				foreach (RuleRepositoryDefBase child in col)
					InitializeAllInternalCachesRecurse(child.GetAllChildCollections());
			}
		}

		public virtual RuleRepositoryDefCollection[] GetAllChildCollections()
		{
			return EmptyDefCollectionArray;
		}

		[XmlIgnore]
		public bool HasChildCollectionChildren
		{
			get
			{
				return GetAllChildCollections().Any(coll => coll != null && coll.Count > 0);
			}
		}

		public virtual RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren)
		{
			var returnValue = RuleTextSearchContext.None;

			if ((searchMode & RuleTextSearchContext.Name) == RuleTextSearchContext.Name
				&& Name.ToLower().IndexOf(searchText) > -1)
			{
				returnValue |= RuleTextSearchContext.Name;
			}

			if ((searchMode & RuleTextSearchContext.Comments) == RuleTextSearchContext.Comments
				&& Comments != null && (Comments.ToLower().IndexOf(searchText) > -1))
			{
				returnValue |= RuleTextSearchContext.Comments;
			}

			// PERF Notes: Changed from middle of the method that searches properties
			// to the end of the method.  This has been identified as a bottleneck
			// when searching analyzed language rules.  6/2014
			if ((searchMode & RuleTextSearchContext.Attributes) == RuleTextSearchContext.Attributes 
				&& Attributes.Default.Cast<XmlSerializableStringDictionary.XmlSerializableStringDictionaryItem>()
									.Any(item => item.Key.ToLower().IndexOf(searchText) > -1 
											 || item.Value.ToLower().IndexOf(searchText) > -1))
			{
				returnValue |= RuleTextSearchContext.Attributes;
			}

			return returnValue;
		}

		/// <summary>
		/// Returns a copy of this Def with the same reference GUIDs.
		/// </summary>
		/// <returns></returns>
		[TypeMemberDiscriminator(MemberDiscriminator.DisallowedForUdfs)]
		public virtual RuleRepositoryDefBase CopyWithSameGuids()
		{
			return XmlSerializationUtility.Copy<RuleRepositoryDefBase>(this);
		}

		/// <summary>
		/// Returns a copy of this definition with all new reference GUIDs.
		/// </summary>
		/// <returns></returns>
		[TypeMemberDiscriminator(MemberDiscriminator.DisallowedForUdfs)]
		public virtual RuleRepositoryDefBase Copy()
		{
			RuleRepositoryDefBase copy = XmlSerializationUtility.Copy<RuleRepositoryDefBase>(this);

			copy.AssignNewGuids();
			copy.InitAfterPaste(true);

			return copy;
		}

		IRuleRepositoryDefBase IRuleRepositoryDefBase.Copy()
		{
			return Copy();
		}

		IRuleRepositoryDefBase IRuleRepositoryDefBase.CopyWithSameGuids()
		{
			return CopyWithSameGuids();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void AssignNewGuids()
		{
			Guid = Guid.NewGuid();
			Id = -1;
			Revision = 1;
			AssignNewGuidsRecurse(this);
		}
		private static void AssignNewGuidsRecurse(RuleRepositoryDefBase defFrom)
		{
			foreach (RuleRepositoryDefBase rootItem in defFrom.GetAllRootItems())
				rootItem.Guid = Guid.NewGuid();

			RuleRepositoryDefCollection[] childColls = defFrom.GetAllChildCollections();
			foreach (RuleRepositoryDefCollection coll in childColls)
			{
				foreach (RuleRepositoryDefBase child in coll)
				{
					child.Guid = Guid.NewGuid();
					AssignNewGuidsRecurse(child);

					var lrDef = child as LanguageRuleDef;
					if (lrDef?.RuleElement != null)
					{
						lrDef.RuleElement.Guid = Guid.NewGuid(); // has to be initialised before parent, the set parent delegate clears the rule element
						AssignNewGuidsRecurse(lrDef.RuleElement);
					}

					var drDef = child as DecisionTableDef;
					if (drDef != null)
					{
						foreach (ActionDimensionDef action in drDef.Actions.Where(action => action.UseLanguageRules))
							foreach (ActionValueDef actionValue in action.ActionValues.Where(actionValue => actionValue.RuleElement != null))
							{
								actionValue.RuleElement.Guid = Guid.NewGuid(); // has to be initialised before parent, the set parent delegate clears the rule element
								AssignNewGuidsRecurse(actionValue.RuleElement);
							}

					}
				}
			}
		}

		internal virtual void InitAfterPaste(bool isCopy)
		{
		}
		#endregion Private Properties

		#region Public Properties

        #region Database Only Properties
		#region RuleApp Fields
		/// <summary>
		/// A reference to the enclosing rule set (may be the same rule set - or
		/// a parent rule set - depending on where this rule element def is located)
		/// in the current rule app.
		/// </summary>
		[XmlIgnore]
		[CanBeNull]
		public virtual RuleSetDef ThisRuleSet
		{
			[DebuggerStepThrough]
			get
			{
				if (_thisRuleSet != null)
					return _thisRuleSet;

				var thisRuleSet = this as RuleSetDef;
				if (thisRuleSet != null)
				{
					_thisRuleSet = thisRuleSet;
				}
				else
				{
					RuleRepositoryDefBase p = Parent;
					_thisRuleSet = p == null || p is RuleApplicationDef ? null : p.ThisRuleSet;
				}

				return _thisRuleSet;
			}
		}

		/// <summary>
		/// Nearest inclusive EntityDef object to where this def is at ixbelix app tree.
		/// </summary>
		[XmlIgnore, CanBeNull]
		public virtual EntityDef ThisEntity
		{
			get { return GetEntity(false); }
		}

		[Obfuscation, CanBeNull]
		internal virtual EntityDef GetEntity(bool throwIfNullReturn)
		{
			if (_thisEntity != null)
				return _thisEntity;

			var thisEntity = this as EntityDef;
			if (thisEntity != null)
			{
				_thisEntity = thisEntity;
			}
			else
			{
				RuleRepositoryDefBase parent = Parent;
				if (parent == null)
				{
					if (throwIfNullReturn)
						throw new RuleRepositoryEnumCodeException(RuleRepositoryErrorCode.NoParentEntity, "No Parent Entity for: " + Name);

					_thisEntity = null;
				}
				else
				{
					_thisEntity = parent.GetEntity(throwIfNullReturn);
				}
			}

			return _thisEntity;
		}

		/// <summary>
		/// Nearest inclusive DecisionDef object to where this def is at ixbelix app tree.
		/// </summary>
		[XmlIgnore, CanBeNull]
		public virtual DecisionDef ThisDecision
		{
			get
			{
				if (_thisDecision != null)
					return _thisDecision;

				var thisDecision = this as DecisionDef;
				if (thisDecision != null)
					return thisDecision;

				RuleRepositoryDefBase p = Parent;
				return p?.ThisDecision;
			}
		}

		private bool _serializeInProgressOverride;
		/// <summary>
		/// For internal use only.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected internal bool SerializeInProgress
		{
			[DebuggerStepThrough]
			get
			{
				var thisRuleApp = GetRuleApp();
				return thisRuleApp != null
					? thisRuleApp.RuleAppSerializeInProgress
					: _serializeInProgressOverride;
			}
			set
			{
				_serializeInProgressOverride = value;
			}
		}

		/// <summary>
		/// Nearest inclusive RuleApplicationDef object to where this def is at ixbelix app tree.
		/// </summary>
		[XmlIgnore]
		public virtual RuleApplicationDef ThisRuleApp
		{
			get
			{
				return GetRuleApp();
			}
		}
		#endregion RuleApp Fields

		#region Authoring Permission Properties

        /// <summary>
        /// Gets whether this rule definition is shown in the authoring element path.
        /// </summary>
		[XmlIgnore]
		public virtual bool IsPartOfElementPath
		{
			get { return true; }
		}

		/// <summary>
		/// Gets whether this Def represents a root node for the treeview in a rule app
		/// </summary>
		[XmlIgnore,
		 TypeMemberDiscriminator(MemberDiscriminator.DisallowedForUdfs)]
		public virtual bool IsRootItem
		{
			get { return false; }
		}
		#endregion Authoring Permission Properties
		#endregion Database Only Properties

		#region Non-Database Properties

		public virtual RuleApplicationDef GetRuleApp()
		{
			if (_thisRuleApp != null)
				// ReSharper disable once PossibleNullReferenceException
				return _thisRuleApp;

			RuleRepositoryDefBase p = Parent;
			if (p != null)
				_thisRuleApp = p.GetRuleApp();
			else
				_thisRuleApp = this as RuleApplicationDef;

			return _thisRuleApp;
		}

		/// <summary>
        /// Returns the name of this rule definition object's type.
        /// </summary>
        [XmlIgnore]
		public virtual string AuthoringElementTypeName
		{
			get { return this.GetType().Name; }
		}

        /// <summary>
        /// Returns the element path of this rule definition object.
        /// </summary>
		[XmlIgnore]
		public virtual string AuthoringElementPath
		{
			get
			{
				if (!TryGetAuthoringElementPath(out string path, out var currentDef))
				{
					throw new RuleRepositoryEnumCodeException(RuleRepositoryErrorCode.InternalError, "Parent not set for " + currentDef.Name);
				}

				return path;
			}
		}

		/// <summary>
		/// Try to calculate authoring element path for this Def
		/// </summary>
		/// <param name="path">Returned path or null if could not determine path</param>
		/// <param name="currentDef"></param>
		/// <returns></returns>
		internal bool TryGetAuthoringElementPath(out string path, [CanBeNull]out RuleRepositoryDefBase currentDef)
		{
			currentDef = this;
			var thisPath = new StringBuilder();
			while(true)
			{
				if (thisPath.Length == 0 && currentDef.IsRootItem)
				{
					path = "root";
					return true;
				}
				if (currentDef.IsRootItem)
					break;

				if (!currentDef.IsPartOfElementPath)
				{
					currentDef = currentDef.Parent;
				}
				else
				{
					if (thisPath.Length > 0)
						thisPath.Insert(0, '.');
					thisPath.Insert(0, currentDef.Name);
					if (currentDef.Parent == null)
					{
						path = null;
						return false;
					}
					currentDef = currentDef.Parent;
				}
			 }
			 
			 path = thisPath.ToString();
			return true;
		}

		/// <summary>
		/// Gets the Name of this rule definition object as displayed in the authoring environment's tree.
		/// </summary>
        [XmlIgnore]
		public virtual string AuthoringElementTreeName
		{
			get
			{
				string ret = string.Empty;

				if (ThisRuleApp != null)
				{
					switch (ThisRuleApp.AuthoringSettings.TreeRuleNameVisibility)
					{
						case TreeRuleNameVisibility.All:
							ret = Name.Trim() == string.Empty ? AuthoringContextName : Name;
							break;
						case TreeRuleNameVisibility.HideReserved:
							ret = AuthoringUseNameForElementTreeName ? Name : AuthoringContextName;
							break;
						case TreeRuleNameVisibility.None:
							ret = AuthoringContextName;
							break;
						default:
							throw new RuleRepositoryEnumCodeException(RuleRepositoryErrorCode.InternalError,
							                                          "Unsupported TreeRuleNameVisibility: " +
							                                          ThisRuleApp.AuthoringSettings.TreeRuleNameVisibility.ToString());
					}
				}

				if (ret.Trim() == string.Empty)
					ret = AuthoringBlankElementTreeNameValue;

				return ret;
			}
		}

		[XmlIgnore]
		public virtual string AuthoringContextName
		{
			get { return Name; }
		}

		/// <summary>
		/// Returns validation errors
		/// </summary>
		/// <returns></returns>
		public string[] GetInvalidMessagesList()
		{
			var errors = new List<CompileError>();
			CheckForValidationErrors(errors);

			return errors.Select(err => err.Message)
				.ToArray();
		}

		internal virtual void CheckForValidationErrors(List<CompileError> errors)
		{
			if (AssignedCategories != null)
			{
				foreach (string categoryName in AssignedCategories)
				{
					if (!ThisRuleApp.Categories.Contains(categoryName))
						errors.Add(RepositoryValidationErrors.ReferencedCategoryNotInMasterList(this, categoryName));
				}
			}
			EntityDef entity = GetEntity(false);
			if (entity == null)
				return;

			if (string.Equals(entity.Name, Name, StringComparison.Ordinal) && entity != this)
				errors.Add(RepositoryValidationErrors.ElementNameSameAsEntityName(this, Name));
		}

		internal static bool IsManagedDef(RuleRepositoryDefBase def)
		{
			if (def == null)
				return false;

			Type t = def.GetType();
			return t == typeof (EntityDef) ||
				   t == typeof (EndPointDef) ||
				   t == typeof (DataElementDef);
		}

		[Obfuscation]
		internal static bool IsCatalogManagedDef(RuleRepositoryDefBase def)
		{
			RuleRepositoryDefBase rrd = def;
			if (rrd is EntityDef)
				return true;
			var rsd = rrd as RuleSetDef;
			if (rsd != null)
			{
				return !rsd.IsDecisionRule;
			}
			if ((rrd is UdfLibraryDef) || (rrd is CategoryDef) || (rrd is EndPointDef))
				return true;
			var de = rrd as DataElementDef;
			if (de != null)
			{
				if (de.DataElementType == DataElementType.DataFolder)
					return false;
				return true;
			}
			return false;
		}

		internal virtual void HandleRuleRefactor(RuleRefactorEventArgs e)
		{}

		internal static string GetSyntaxInvariant(ref string syntax, ref bool hasError, FormulaParseFormat parseFormat)
		{
			if(syntax == null)
			{
				syntax = string.Empty;
				return syntax;
			}
			if(hasError)
				return syntax;

			bool hasErrInner = false;
			switch(parseFormat)
			{
				case FormulaParseFormat.Token:
					return ConvertTokenString(syntax, GetStringFromInvariantCulture, false, ref hasErrInner); 
				case FormulaParseFormat.Formula:
				case FormulaParseFormat.Literal:
					return GetStringFromInvariantCulture(syntax, ref hasErrInner);
				default:
					throw System.ExceptionFactory.UnexpectedEnumValue(parseFormat);
			}
		}

		internal static void SetSyntaxInvariant(ref string syntax, ref bool hasError, FormulaParseFormat parseFormat, string value)
		{
			switch (parseFormat)
			{
				case FormulaParseFormat.Token:
					syntax = ConvertTokenString(value, SetStringToInvariantCulture, false, ref hasError);
					break;
				case FormulaParseFormat.Formula:
				case FormulaParseFormat.Literal:
					syntax = SetStringToInvariantCulture(value, ref hasError);
					break;
				default:
					throw System.ExceptionFactory.UnexpectedEnumValue(parseFormat);
			}
		}

		/// <summary>
		/// Converts an expression from the current culture into the invariant culture.
		/// </summary>
		/// <param name="expression">The expression in the current culture.</param>
		/// <returns>The expression in the invariant culture.</returns>
		[TypeMemberDiscriminator(MemberDiscriminator.DisallowedForUdfs)]
		public static string SetStringToInvariantCulture(string expression)
		{
			bool hasError = false;
			return SetStringToInvariantCulture(expression, ref hasError);
		}

		internal static string SetStringToInvariantCulture(string expression, ref bool hasError)
		{
			if (CultureInfoExtensions.IsInvariantCulture(CultureInfo.CurrentCulture))
			{
				hasError = false;
				return expression;
			}

			try
			{
				var parsedExpression = new Expression(expression, ExpressionParseFlags.None, CultureInfo.CurrentCulture);
				if (parsedExpression.RootNode == null)
				{
					hasError = true;
					return expression;
				}

				var sb = new StringBuilder(100);
				CultureState invariantState = CultureState.Invariant;
				parsedExpression.RootNode.BuildNodeExpression(ref sb, ref invariantState);
				hasError = false;
				return sb.ToString();
			}
			catch
			{
				hasError = true;
				return expression;
			}
		}

		/// <summary>
		/// Converts an expression from the invariant culture into the specified culture state.
		/// </summary>
		/// <param name="expression">The expression in the invariant culture.</param>
		/// <param name="toCultureState">The culture state to convert to.</param>
		/// <returns>The converted expression.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static string GetStringFromInvariantCulture(string expression, ref CultureState toCultureState)
		{
			bool hasError = false;
			return GetStringFromInvariantCulture(expression, ref hasError, ref toCultureState);
		}

		internal static string GetStringFromInvariantCulture(string expression)
		{
			bool hasError = false;
			return GetStringFromInvariantCulture(expression, ref hasError);
		}

		internal static string GetStringFromInvariantCulture(string expression, ref bool hasError)
		{
			var currentCultureState = new CultureState(CultureInfo.CurrentCulture);
			return GetStringFromInvariantCulture(expression, ref hasError, ref currentCultureState);
		}

		internal static string GetStringFromInvariantCulture(string expression, ref bool hasError, ref CultureState toCultureState)
		{
			if (toCultureState.IsInvariant || expression == null)
			{
				hasError = false;
				return expression;
			}

			try
			{
				var parsedExpression = new Expression(expression, ExpressionParseFlags.None, CultureInfo.InvariantCulture);
				if (parsedExpression.RootNode == null)
				{
					hasError = true;
					return expression;
				}

				var sb = new StringBuilder(100);
				parsedExpression.RootNode.BuildNodeExpression(ref sb, ref toCultureState);
				string result = sb.ToString();
				hasError = false;
				return result;
			}
			catch
			{
				hasError = true;
				return expression;
			}
		}

		internal delegate string ConvertTokenStringHandler(string formula, ref bool hasError);

		internal static string ConvertTokenString(string tokenFormula, ConvertTokenStringHandler stringHandler, bool throwOnParseError, ref bool expressionHasError)
		{
			if (tokenFormula == null)
				return null;

			Regex tokenPattern = ExpressionParser.TokenizedExpressionPattern;
			string[] parts = Utility.SplitStringOnRegex(tokenFormula, tokenPattern, true);
			string firstErrorPart = null;

			for (int i = 0; i < parts.Length; i++)
			{
				Match match = tokenPattern.Match(parts[i]);
				if (!match.Success)
					continue;

				bool partHasError = false;
				string converted = OpenExpressionToken + stringHandler(match.Groups[1].Value, ref partHasError) + CloseExpressionToken;
				if (firstErrorPart == null && partHasError)
				{
					firstErrorPart = parts[i];
					expressionHasError = true;
				}
				parts[i] = converted;
			}

			if (expressionHasError && throwOnParseError)
				throw new RuleException("Unmatched token in '" + firstErrorPart + "'");

			return string.Join(string.Empty, parts);
		}

		internal bool ChangePrototypeAsNeeded(ref string prototype, RuleRefactorEventArgs e)
		{
			return ChangePrototypeAsNeeded(ref prototype, FormulaParseFormat.Formula, e);
		}

		internal bool ChangePrototypeAsNeeded(ref string prototype, FormulaParseFormat parseFormat, RuleRefactorEventArgs e)
		{
			RuleRefactorType refactorType = e.RefactorType;
			switch (refactorType)
			{
				case RuleRefactorType.PruneSyntax:
					prototype = string.Empty;
					return true;
				case RuleRefactorType.PlaceholderNameChanged:
					var placeArgs = (PlaceholderNameRefactorEventArgs)e;
					if (placeArgs.TemplateDef.LookupItem(Guid) != null)
						placeArgs.TemplateDef.HandlePlaceholderNameChange(ref prototype, parseFormat, placeArgs);
					break;
			}

			CalcDef calcExpression;
			using (CultureUtility.SwitchThreadCultureToInvariant())
			{
				calcExpression = new CalcDef(prototype, parseFormat);
			}

			// This function will change the expression as needed and return true if it
			// changed the expression...
			if (ChangeCalcExpressionAsNeeded(calcExpression, e))
			{
				prototype = calcExpression.FormulaText;
				return true;
			}

			return false;
		}

		internal bool ChangeStringExpressionAsNeeded(ref string expr, RuleRefactorEventArgs e)
		{
			if (e.RefactorType == RuleRefactorType.PruneSyntax)
			{
				expr = string.Empty;
				return true;
			}

			var expression = new Expression(expr, false);

			if (TryChangeExpression(expression, e))
			{
				var sb = new StringBuilder(100);
				expression.RootNode.BuildNodeExpression(ref sb, ref e.CultureState);

				expr = sb.ToString();
				return true;
			}

			return false;
		}

		internal bool ChangeCalcExpressionAsNeeded(CalcDef calcExpression, RuleRefactorEventArgs e)
		{
			if (e.RefactorType == RuleRefactorType.PruneSyntax)
			{
				calcExpression.FormulaText = string.Empty;
				return true;
			}

			switch (calcExpression.FormulaParseFormat)
			{
				case FormulaParseFormat.Literal:
				case FormulaParseFormat.Formula:
					var expression = new Expression(calcExpression.FormulaText, false);
					bool checkExpressionText = TryChangeExpression(expression, e);

					if (checkExpressionText)
					{
						var sb = new StringBuilder(100);
						expression.RootNode.BuildNodeExpression(ref sb, ref e.CultureState);
						calcExpression.FormulaText = sb.ToString();
					}

					return checkExpressionText;
				case FormulaParseFormat.Token:
					// Case 16400
					string origText = calcExpression.FormulaText;

					Match checkTokens = ExpressionParser.TokenizedExpressionPattern.Match(origText);
					int matchCount = 0;

					bool anyMatches = false;

					while (checkTokens.Success)
					{
						matchCount++;
						var useExpression = new Expression(checkTokens.Groups[1].Value, false);
						bool checkExpressionTokens = TryChangeExpression(useExpression, e);

						if (checkExpressionTokens)
						{
							anyMatches = true;
							var sb = new StringBuilder(100);
							if (checkTokens.Groups[1].Index > 0)
								sb.Append(origText.Substring(0, checkTokens.Groups[1].Index));
							useExpression.RootNode.BuildNodeExpression(ref sb, ref e.CultureState);
							sb.Append(origText.Substring(checkTokens.Groups[1].Index + checkTokens.Groups[1].Length));
							origText = sb.ToString();

							// since the structure of the formula changed, we have to recache the matches
							checkTokens = ExpressionParser.TokenizedExpressionPattern.Match(origText);
							for (int i = 0; i < matchCount; i++)
								checkTokens = checkTokens.NextMatch();
						}
						else
						{
							checkTokens = checkTokens.NextMatch();
						}
					}

					if (anyMatches)
						calcExpression.FormulaText = origText;

					return anyMatches;
				default:
					throw new ApplicationException("Unsupported FormulaParseFormat: " + calcExpression.FormulaParseFormat);
			}
		}

		internal bool TryChangeExpression(Expression expression, RuleRefactorEventArgs e)
		{
			return Refactory.TryChangeExpression(this, expression, e);
		}

		[XmlIgnore]
		public virtual bool IsSchemaElement
		{
            get { return (this is IContainsFields || this is CalcDef || this is IContainsEntities); }
		}

        /// <summary>
        /// Returns the permission names relevant for this business rules object.
        /// </summary>
        [XmlIgnore]
		public RuleUserRolePermissions[] RelevantPermissions
		{
// ReSharper disable PossibleNullReferenceException
			get
			{
				var permissions = new List<RuleUserRolePermissions>(6);

				permissions.Add(RuleUserRolePermissions.AdministerDefs);

				if (this is RuleApplicationDef)
					permissions.Add(RuleUserRolePermissions.ModifySharedElements);

				if (!IsSchemaElement || this is RuleApplicationDef || this is EntityDef)
				{
					permissions.Add(RuleUserRolePermissions.InsertDefs);
					permissions.Add(RuleUserRolePermissions.ModifyDefs);
					permissions.Add(RuleUserRolePermissions.RemoveDefs);
				}

				if (this is RuleApplicationDef)
					permissions.Add(RuleUserRolePermissions.OpenDefs);

				if (this.GetType().IsSubclassOf(typeof(DataElementDef)) ||
					this is EndPointDef ||
					this is VocabularyDef ||
					this is CategoryDef)
				{
					permissions.Remove(RuleUserRolePermissions.InsertDefs);
				}

				return permissions.ToArray();
			}
// ReSharper restore PossibleNullReferenceException
		}

        /// <summary>
        /// Returns whether this instance of the rulerepositorydefbase, when modified, requires a security
        /// check to ensure the user has the specified permissions to modify this element given this change.
        /// </summary>
        /// <param name="permission">The permission that will be checked for.</param>
        /// <param name="editedDef">The RuleRepositoryDefBase object that has the users changes to this def.</param>
        /// <returns></returns>
        /// <remarks>
        /// For most elements, the answer will be based on collection changes alone.  However, for calcdef objects,
        /// things are slightly more complicated.  Calc expressions will check both this instance and the edited def
        /// for differences, and determine whether the difference is part of the calc expression or whether the
        /// change was made to elements outside the expression.
        /// </remarks>
		public virtual bool PermissionCheckRequired(RuleUserRolePermissions permission, RuleRepositoryDefBase editedDef)
		{
			switch (permission)
			{
				case RuleUserRolePermissions.ModifyDefs:
					return CheckForModified(editedDef, true);
				case RuleUserRolePermissions.InsertDefs:
					return CheckForInsert(editedDef, _collectionTypeListForSecurity);
				case RuleUserRolePermissions.RemoveDefs:
					return CheckForDelete(editedDef, _collectionTypeListForSecurity);
				default:
					throw new RuleRepositoryException(
						string.Format("Permission type '{0}' is not supported.", permission));
			}
		}

        /// <summary>
        /// Gets the set of permissions that should be checked when pushing a repository this def belongs to back 
        /// into a .RuleApp.
        /// </summary>
		public virtual RuleUserRolePermissions[] PermissionsToCheck
		{
            get
			{
				return new[]
				{
					RuleUserRolePermissions.ModifyDefs,
					RuleUserRolePermissions.InsertDefs,
					RuleUserRolePermissions.RemoveDefs
				};
			}
		}
		#endregion Non-Database Properties

		#endregion Public Properties

		#region Public Methods

		#region Differences with Other RuleRepositoryDef

		internal void FindDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
		{
			if (IsInstanceOfType(editedDef))
			{
				if (CheckForModified(editedDef, false))
				{
					RuleElementType ret = RuleElementType.None;
					var rudb = this as RuleElementDef;
					if (rudb != null)
						ret = rudb.RuleElementType;

					bool messageAdded = FindModifiedDifferences(editedDef, messages);

					if (Name != editedDef.Name)
					{
						messageAdded = true;
						messages.Add(RuleRepositoryDifferenceType.Modified, ret, AuthoringElementPath, "renamed from '" + Name + "' to '" + editedDef.Name + "'", Guid);
					}

					if (IsActive != editedDef.IsActive)
					{
						messageAdded = true;
						AddStandardChangeMessage(messages, "is active", IsActive.ToString(), editedDef.IsActive.ToString());
					}

					// we know these objects are different, but nothing was detected as
					// different, but only if the difference didn't register since it would
					// add a lang rule message (more specific...)
					if (!messageAdded && !messages.HasLanguageRuleMessage(Guid))
						messages.Add(RuleRepositoryDifferenceType.Modified, ret, AuthoringElementPath, "has been modified", Guid);
				}
			}
			else
			{
				RuleElementType ret = RuleElementType.None;
				var rudb = this as RuleElementDef;
				if (rudb != null)
					ret = rudb.RuleElementType;

				string changeMessage = "Rule type changed from '" + editedDef.GetType().Name + "' to '" + GetType().Name + "'";
				messages.Add(RuleRepositoryDifferenceType.Modified, ret, AuthoringElementPath, changeMessage, Guid);
			}

			FindInsertAndDeleteDifferences(editedDef, messages);
		}

		protected virtual bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
		{
			return false;
		}

        // ReSharper disable once UnusedParameter.Global
		protected virtual void FindInsertAndDeleteDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
		{
			if (!IsInstanceOfType(editedDef))
				return;

			Type thisDefType = GetType();
			int len = _collectionTypeListForDifferences.Length;
			for (int i = 0; i < len; i++)
			{
				foreach (PropertyInfo prop in FindPropertiesOfTypeDefinedByInterface(thisDefType, _collectionTypeListForDifferences[i]))
				{
					var thisCollection = (RuleRepositoryDefCollection)prop.GetValue(this, null);
					var newCollection = (RuleRepositoryDefCollection)prop.GetValue(editedDef, null);
					if (thisCollection != null && newCollection != null)
					{
						for (int k = 0; k < newCollection.Count; k++)
						{
							if (thisCollection.IndexOf(newCollection[k]) == -1)
								AddStandardInsertMessage(messages, newCollection[k], editedDef);
						}

						for (int j = 0; j < thisCollection.Count; j++)
						{
							if (newCollection.IndexOf(thisCollection[j]) == -1)
								AddStandardDeleteMessage(messages, thisCollection[j]);
						}
					}
				}
			}
		}

		[CanBeNull]
		protected LanguageRuleDef GetLanguageRuleParent()
		{
			RuleRepositoryDefBase def = this;
			while (def != null)
			{
				var lr = def as LanguageRuleDef;
				if (lr != null)
					return lr;

				def = def.Parent;
			}

			return null;
		}

		protected void AddStandardChangeMessage(RuleRepositoryDifferenceMessageCollection messages, string propertyName, string from, string to)
		{
			RuleElementType ret = RuleElementType.None;
			LanguageRuleDef lr = GetLanguageRuleParent();
			if (lr != null)
			{
				if (!messages.HasLanguageRuleMessage(lr.Guid))
					messages.Add(RuleRepositoryDifferenceType.Modified, RuleElementType.LanguageRule, lr.AuthoringElementPath, "Language Rule was modified", lr.Guid);
			}
			else
			{
				var rudb = this as RuleElementDef;
				if (rudb != null)
					ret = rudb.RuleElementType;

				string changeMessage = propertyName + " changed from '" + from + "' to '" + to + "'";
				messages.Add(RuleRepositoryDifferenceType.Modified, ret, AuthoringElementPath, changeMessage, Guid);
			}
		}

		protected void AddStandardInsertMessage(RuleRepositoryDifferenceMessageCollection messages, RuleRepositoryDefBase childDef, RuleRepositoryDefBase editedDef)
		{
			RuleElementType ret = RuleElementType.None;
			LanguageRuleDef lr = GetLanguageRuleParent();
			if (lr != null)
			{
				if (!messages.HasLanguageRuleMessage(lr.Guid))
					messages.Add(RuleRepositoryDifferenceType.Modified, RuleElementType.LanguageRule, lr.AuthoringElementPath, "Language Rule was modified", lr.Guid);
			}
			else
			{
				var rudb = this as RuleElementDef;
				if (rudb != null)
					ret = rudb.RuleElementType;

				string changeMessage = "'" + childDef.Name + "' was inserted into '" + editedDef.Name + "'";
				messages.Add(RuleRepositoryDifferenceType.Inserted, ret, AuthoringElementPath, changeMessage, Guid);
			}
		}

		protected void AddStandardDeleteMessage(RuleRepositoryDifferenceMessageCollection messages, RuleRepositoryDefBase childDef)
		{
			RuleElementType ret = RuleElementType.None;
			LanguageRuleDef lr = GetLanguageRuleParent();
			if (lr != null)
			{
				if (!messages.HasLanguageRuleMessage(lr.Guid))
					messages.Add(RuleRepositoryDifferenceType.Modified, RuleElementType.LanguageRule, lr.AuthoringElementPath, "Language Rule was modified", lr.Guid);
			}
			else
			{
				var rudb = this as RuleElementDef;
				if (rudb != null)
					ret = rudb.RuleElementType;

				string changeMessage = "'" + childDef.Name + "' was deleted from '" + Name + "'";
				messages.Add(RuleRepositoryDifferenceType.Deleted, ret, AuthoringElementPath, changeMessage, Guid);
			}
		}

		internal protected virtual bool CheckForModified(RuleRepositoryDefBase editedDef, bool forSecurity)
		{
			if (!IsInstanceOfType(editedDef))
				return false;

			// compare everything except collection changes
			RuleRepositoryDefBase thisDef = this.Copy();
			RuleRepositoryDefBase newDef = editedDef.Copy();

			thisDef.SecurityPermissions.Clear();
			if (thisDef.Parent == null && Parent != null)
				thisDef.SetParent(Parent.Copy());

			newDef.SecurityPermissions.Clear();
			if (newDef.Parent == null && editedDef.Parent != null)
				newDef.SetParent(editedDef.Parent.Copy());

			// clear all child collections
			foreach (RuleRepositoryDefCollection childCollection in thisDef.GetAllChildCollections())
				childCollection.Clear();

			foreach (RuleRepositoryDefCollection childCollection in newDef.GetAllChildCollections())
				childCollection.Clear();

			return thisDef.GetContentStringCode(forSecurity) != newDef.GetContentStringCode(forSecurity);
		}

		#region Differences with Collections of RuleRepositoryDefs

#region Find Interfaces
		// ReSharper disable UnusedParameter.Local
		private static bool DefaultTypeFilter(Type type, object criteria)
		{
			var critType = criteria as Type;
			if (critType == null)
				return false;

			return type == critType;
		}
		// ReSharper restore UnusedParameter.Local

		private static bool DefaultMemberFilter(MemberInfo info, object criteria)
		{
			var critType = criteria as Type;
			if (critType == null)
				return false;

			var critProp = info as PropertyInfo;
			if (critProp != null)
			{
				var propType = critProp.PropertyType;
				for (Type baseType = propType.GetTypeInfo().BaseType; baseType != null; baseType = baseType.GetTypeInfo().BaseType)
				{
					if (baseType == critType)
						return true;
				}
			}

			return false;
		}

		protected internal virtual Type[] GetChildCollectionTypesForDifferences()
		{
			return new[]
            {
                typeof (IContainsConditions),
                typeof (IContainsDataElements),
                typeof (IContainsLists),
                typeof (IContainsEndPoints),
                typeof (IContainsEntities),
                typeof (IContainsFields),
                typeof (IContainsFieldDefInfos),
                typeof (IContainsRuleElements)
            };
		}

		protected internal virtual Type[] GetChildCollectionTypesForSecurity()
		{
			return new[]
            {
                typeof (IContainsConditions),
                typeof (IContainsDataElements),
                typeof (IContainsLists),
                typeof (IContainsEndPoints),
                typeof (IContainsFieldDefInfos),
                typeof (IContainsRuleElements),
            };
		}

        private static readonly Type[] _collectionTypeListForSecurity = new[]
        {
            typeof (IContainsConditions),
            typeof (IContainsDataElements),
            typeof (IContainsLists),
            typeof (IContainsEndPoints),
            typeof (IContainsFieldDefInfos),
            typeof (IContainsRuleElements)
        };

        private static readonly Type[] _collectionTypeListForDifferences = new[]
        {
            typeof (IContainsConditions),
            typeof (IContainsDataElements),
            typeof (IContainsLists),
            typeof (IContainsEndPoints),
            typeof (IContainsEntities),
            typeof (IContainsFields),
            typeof (IContainsFieldsCore),
            typeof (IContainsFieldDefInfos),
            typeof (IContainsRuleElements),
            typeof (IContainsRuleSetParameters),
            typeof (IContainCategories),
            typeof (IContainsUdfs),
            typeof (IContainsDecisions)
        };

		private static PropertyInfo[] FindPropertiesOfTypeDefinedByInterface(Type thisType, Type collectionType)
		{
			var foundProperties = new List<PropertyInfo>();

			// ReSharper disable PossibleNullReferenceException
			var interfaceList = TypeUtils.FindInterfaces(DefaultTypeFilter, thisType, collectionType);
			var memberFilter = new MemberFilter(DefaultMemberFilter);
			int len = interfaceList.Length;
			for(int i=0; i<len; i++)
			{
				var memReturn = interfaceList[i].FindMembers(MemberTypes.Property, BindingFlags.Instance | BindingFlags.Public, memberFilter, typeof (RuleRepositoryDefCollection));
				foundProperties.AddRange(memReturn.Where(t => t.MemberType == MemberTypes.Property).Cast<PropertyInfo>());
			}
			// ReSharper restore PossibleNullReferenceException

			return foundProperties.ToArray();
		}
#endregion Find Interfaces

#region Compare Collection Delegates
		// define delegates used when comparing two collections
		private delegate bool CompareCollectionSize(int originalSize, int editedSize);

		private static bool IsOriginalCollectionSizeGreater(int originalSize, int editedSize)
		{
			return (originalSize > editedSize);
		}

		private static bool IsOriginalCollectionSizeLess(int originalSize, int editedSize)
		{
			return (originalSize < editedSize);
		}
#endregion Compare Collection Delegates

		private bool CheckForCollectionChanges(RuleRepositoryDefBase editedDef, CompareCollectionSize compareBySizeDelegate, Type[] collectionInterfaces)
		{
			if (!IsInstanceOfType(editedDef))
				return false;

			// ReSharper disable PossibleNullReferenceException

			Type thisDefType = GetType();
			int len = collectionInterfaces.Length;
			for(int i=0; i<len; i++)
			{
				foreach (PropertyInfo prop in FindPropertiesOfTypeDefinedByInterface(thisDefType, collectionInterfaces[i]))
				{
					var thisCollection = (RuleRepositoryDefCollection)prop.GetValue(this, null);
					var newCollection = (RuleRepositoryDefCollection)prop.GetValue(editedDef, null);
					if (compareBySizeDelegate(thisCollection.Count, newCollection.Count))
						return true;
					if (CompareCollections(thisCollection, newCollection))
						return true;
				}
			}
			// ReSharper restore PossibleNullReferenceException

			return false;
		}

		/// <summary>
		/// Determines whether the editedDef contains additional RuleRepositoryDef objects.
		/// </summary>
		/// <param name="editedDef"></param>
        /// <param name="interfaces"></param>
        /// <returns>True if a change was found, false if not.</returns>
        // ReSharper disable once VirtualMemberNeverOverriden.Global
        protected internal virtual bool CheckForInsert(RuleRepositoryDefBase editedDef, Type[] interfaces)
		{
            return CheckForCollectionChanges(editedDef, IsOriginalCollectionSizeLess, interfaces);
		}

		protected internal virtual bool CheckForDelete(RuleRepositoryDefBase editedDef, Type[] interfaces)
		{           
			return CheckForCollectionChanges(editedDef, IsOriginalCollectionSizeGreater, interfaces);
		}

		private static bool CompareCollections(RuleRepositoryDefCollection thisCollection, RuleRepositoryDefCollection newCollection)
		{
			if (thisCollection.Count != newCollection.Count)
				return false;

			int len = thisCollection.Count;
			for(int i=0; i<len; i++)
			{
				if (newCollection.IndexOf(thisCollection[i]) == -1)
					return true;
			}

			return false;
		}
#endregion Differences with Collections of RuleRepositoryDefs

		protected bool IsInstanceOfType(RuleRepositoryDefBase defFrom)
		{
			return GetType().IsInstanceOfType(defFrom);
		}

		/// <summary>
		/// Compares this rule repository definition object for content differences with another RuleRepositoryDefBase object.
		/// </summary>
		/// <remarks>
		/// 
		/// This method does not compare child nodes, simply properties of the current def and def
		/// defFrom.  For instance, this method will not return differences between an EntityDef and
		/// another related EntityDef, although a difference would be indicated if the name of the entity
		/// had changed.
		/// </remarks>
		/// <param name="defFrom">The RuleRepositoryDefBase object to compare for differences.</param>
		/// <returns>True if this def is different than defFrom, false if they are identical.</returns>
		public bool IsDifferentFrom(RuleRepositoryDefBase defFrom)
		{
			if (!GetType().IsInstanceOfType(defFrom))
				throw new RuleRepositoryException("Types don't match for diff comparison: " + GetType().Name + " <> " + defFrom.GetType().Name);

			return GetContentCode() != defFrom.GetContentCode();
		}

		/// <summary>
		/// Returns a 32-bit hash value based on the content of this RuleRepositoryDef instance.
		/// </summary>
		/// <returns>An int containing a hash code.</returns>
		public virtual int GetContentCode()
		{
			_lastContentCode = GetContentStringCode(false);
			return _lastContentCode;
		}

		protected internal int GetContentStringCode(bool forSecurity)
		{
			lock (SerializationLock)
			{
				if (SerializeInProgress)
					throw new RuleException("This " + GetType().Name + " is already in use - two threads may not simultaneously use the same " + GetType().Name + " when calling GetContentString()");

				var wasRuleAppSerializeInProgress = false;
				RuleApplicationDef myRuleApp = ThisRuleApp;
				if (myRuleApp != null)
				{
					wasRuleAppSerializeInProgress = myRuleApp._ruleAppSerializeInProgress;
					myRuleApp._ruleAppSerializeInProgress = true;
				}

				SerializeInProgress = true;
				try
				{
					using (CultureUtility.SwitchThreadCultureToInvariant())
					{
						string tempFile = TempStore.GetTempFileName();
						try
						{
							XmlSerializationUtility.SaveObjectToFile(tempFile, this);
							var hashCodeGen = new ContentStringCodeGenerator(forSecurity);
							return hashCodeGen.GetContentStringCodeFromFile(tempFile, GetType().Name, Name);
						}
						finally
						{
							FileUtility.TryDeleteFileSystemInfo(new FileInfo(tempFile));
						}
					}
				}
				finally
				{
					if (myRuleApp != null)
						myRuleApp._ruleAppSerializeInProgress = wasRuleAppSerializeInProgress;
					if (this is RuleApplicationDef)
						SerializeInProgress = wasRuleAppSerializeInProgress;
					else
						SerializeInProgress = false;
				}
			}
		}

		#endregion Differences with Other RuleRepositoryDef

        /// <summary>
        /// Gets the collection of metadata associated with this definition.  Metadata in IxbeLix consists of 
        /// an AttributeGroupName, an AttributeGroupGuid and a dictionary collection of string value pairs.
        /// </summary>
		[ModelProperty]
		public RuleRepositoryDefBase.DefMetadataCollectionCollection Attributes
		{
			get
			{
				return _metadataColCol ?? (_metadataColCol = new DefMetadataCollectionCollection(this));
			}
			set
			{
				value.SetParent(this);
				_metadataColCol = value;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the <see cref="Attributes"/> field should get serialized.
		/// </summary>
		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool AttributesSpecified
		{
			get
			{
				return _metadataColCol != null && _metadataColCol.HasMembers;
			}
		}

		[Serializable]
		[XmlInclude(typeof(DefMetadataCollectionCollection.CollectionItem))]
		[XmlSchemaProvider("GetXmlSchema")]
		public class DefMetadataCollectionCollection : IEnumerable<DefMetadataCollectionCollection.CollectionItem>, IXmlSerializable
		{
			[Serializable]
			[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
			public class CollectionItem
			{
#pragma warning disable 649
				public AttributeGroupKey Key;
				public XmlSerializableStringDictionary Collection;
#pragma warning restore 649

				public CollectionItem()
				{
				}
				public CollectionItem(AttributeGroupKey key, XmlSerializableStringDictionary collection)
				{
					Key = key;
					Collection = collection;
				}
				public CollectionItem Copy()
				{
					return new CollectionItem(Key, Collection.Copy());
				}
			}

			private readonly Dictionary<AttributeGroupKey, CollectionItem> _dic;
			private RuleRepositoryDefBase _parent;

			internal static readonly AttributeGroupKey DefAttributeGroupKey = new AttributeGroupKey("DefAttributeGroupKey", new Guid("9D21F040-9625-4AA6-9184-B74265EDE6D0"));
			internal static readonly AttributeGroupKey VersionGridSortSettingsGroupKey = new AttributeGroupKey("VersionGridSortSettingsGroupKey", new Guid("1A7D1E08-E735-4AFF-85E7-B0618F9DC4F0"));

			private DefCollection<DecisionDef> _pendingUnparentedDecisionCollection;
			private VersionGridSortOrderSettings _pendingUnparentedVersionGridSortOrderSettings;

			public DefMetadataCollectionCollection()
			{
				_dic = new Dictionary<AttributeGroupKey, CollectionItem>();
			}
			public DefMetadataCollectionCollection(RuleRepositoryDefBase parent) : this()
			{
				_parent = parent;
			}
			public XmlSerializableStringDictionary this[AttributeGroupKey key]
			{
				[DebuggerStepThrough]
				get
				{
					CollectionItem thisItem;
					lock (_dic)
					{
						if (!_dic.TryGetValue(key, out thisItem))
						{
							thisItem = new CollectionItem(key, new XmlSerializableStringDictionary());
							CheckIfContainsGroupKeyNameDifferentGuid(key);
							_dic.Add(key, thisItem);
						}
					}
					return thisItem.Collection;
				}
				set
				{
					CheckIfContainsGroupKeyNameDifferentGuid(key);

					lock (_dic)
					{
						_dic[key] = new CollectionItem(key, value);
					}
				}
			}

			public string this[string key]
			{
				get { return Default[key]; }
				set { Default[key] = value; }
			}

			public XmlSerializableStringDictionary Default
			{
				get
				{
					return this[RuleRepositoryDefBase.DefaultAttributeGroupKey];
				}
			}

			public bool IsEmpty
			{
				get
				{
					foreach (var key in _dic.Keys)
					{
						if (this[key].Count > 0)
							return false;
					}
					return true;
				}
			}

			public int Count
			{
				get { return _dic.Count; }
			}

			public DefMetadataCollectionCollection Copy()
			{
				var returnCollection = new DefMetadataCollectionCollection();
				foreach (CollectionItem col in _dic.Values)
					returnCollection.Add(col.Copy());
				return returnCollection;
			}
			public void Clear()
			{
				_dic.Clear();
			}
			private void Add(AttributeGroupKey key, XmlSerializableStringDictionary col)
			{
				CheckIfContainsGroupKeyNameDifferentGuid(key);
				_dic.Add(key, new CollectionItem(key, col));
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			public void Add(object col)
			{
				var collItem = (CollectionItem)col;
				CheckIfContainsGroupKeyNameDifferentGuid(collItem.Key);
				Add(collItem.Key, collItem.Collection);
			}

			public void Remove(AttributeGroupKey key)
			{
				_dic.Remove(key);
			}
			public System.Collections.ICollection Values
			{
				get { return _dic.Values; }
			}

			private void CheckIfContainsGroupKeyNameDifferentGuid(AttributeGroupKey key)
			{
				if (key.Name == DefaultAttributeGroupKey.Name && key.Guid != DefaultAttributeGroupKey.Guid)
				{
					throw new RuleException("Could not add attribute - AttributeGroup name '" + key.Name +
								"' is reserved for use with a specific Guid");
				}
				if (key.Name == ReservedIxbeLixAttributeGroupKey.Name && key.Guid != ReservedIxbeLixAttributeGroupKey.Guid)
				{
					throw new RuleException("Could not add attribute - AttributeGroup name '" + key.Name +
								"' is reserved for use with a specific Guid");
				}
				foreach (AttributeGroupKey agKey in _dic.Keys)
				{
					if (agKey.Name == key.Name && agKey.Guid != key.Guid)
					{
						throw new RuleException("Could not add attribute - AttributeGroup name '" + key.Name +
								"' already exists under different Guid");
					}
				}
			}
			public bool Contains(AttributeGroupKey key)
			{
				return _dic.ContainsKey(key);
			}
			public IEnumerator<CollectionItem> GetEnumerator()
			{
				return _dic.Values.GetEnumerator();
			}
			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}
			internal bool HasMembers
			{
				get
				{
					foreach (CollectionItem col in _dic.Values)
						if (col.Collection.Count > 0)
							return true;
					return false;
				}
			}
			internal bool ContainsSerializableDefAttributes
			{
				get
				{
					var parent = _parent as RuleApplicationDef;
					return parent != null && (parent.Decisions.Count > 0 || parent.VersionGridSortOrderSettings.PersistVersionGridSortOrder);
				}
			}
			
			[CanBeNull]
#pragma warning disable 1591
			System.Xml.Schema.XmlSchema IXmlSerializable.GetSchema()
			{
				return null;
			}

			void IXmlSerializable.WriteXml(XmlWriter writer)
			{
				if (_dic.Count == 0 && !ContainsSerializableDefAttributes)
					return;

				var list = new List<KeyValuePair<AttributeGroupKey, CollectionItem>>();
				foreach (KeyValuePair<AttributeGroupKey, CollectionItem> kvp in _dic)
				{
					if (kvp.Value.Collection.Count > 0)
						list.Add(kvp);
				}
				if (list.Count > 0)
				{
					list.Sort(new DefMetadataCollectionCollectionSorter());
				}

				foreach (KeyValuePair<AttributeGroupKey, CollectionItem> kvp in list)
				{
					writer.WriteStartElement("anyType");
					writer.WriteAttributeString("type", "http://www.w3.org/2001/XMLSchema-instance", typeof (CollectionItem).Name);
					CollectionItem col = kvp.Value;

					writer.WriteStartElement("Key", "http://www.ixbelix.com/XmlSchema/Schema");
					if (col.Key.Name != null)
						writer.WriteElementString("Name", col.Key.Name);
					writer.WriteElementString("Guid", col.Key.Guid.ToString());
					writer.WriteEndElement();
					
					if (col.Collection.Count > 0)
						col.Collection.WriteXml(writer, "Collection", null);

					writer.WriteEndElement();
				}


				// special handling for serialization of decisions and persisted version grid sort order
				var ruleApp = _parent as RuleApplicationDef;
				if (ruleApp != null && ContainsSerializableDefAttributes)
				{
					// FIRST - decisions
					if (ruleApp.Decisions.Count > 0)
					{
						writer.WriteStartElement("anyType");
						writer.WriteAttributeString("type", "http://www.w3.org/2001/XMLSchema-instance", typeof (CollectionItem).Name);

						writer.WriteStartElement("Key", "http://www.ixbelix.com/XmlSchema/Schema");
						writer.WriteElementString("Name", DefAttributeGroupKey.Name);
						writer.WriteElementString("Guid", DefAttributeGroupKey.Guid.ToString());
						writer.WriteEndElement();

						writer.WriteStartElement("Collection", "http://www.ixbelix.com/XmlSchema/Schema");

						writer.WriteStartElement("anyType");

						writer.WriteAttributeString("type", "http://www.w3.org/2001/XMLSchema-instance",
													typeof(XmlSerializableStringDictionary.XmlSerializableStringDictionaryItem).Name);

						writer.WriteAttributeString("Key", "Decisions");
						writer.WriteAttributeString("Value", ((IAttributeSerializable)ruleApp.Decisions).XmlSerialize());

						writer.WriteEndElement();

						writer.WriteEndElement();

						writer.WriteEndElement();
					}


					// THEN - persistent grid (version grid) sort order
					if (ruleApp.VersionGridSortOrderSettings.PersistVersionGridSortOrder)
					{
						writer.WriteStartElement("anyType");
						writer.WriteAttributeString("type", "http://www.w3.org/2001/XMLSchema-instance", typeof(CollectionItem).Name);

						writer.WriteStartElement("Key", "http://www.ixbelix.com/XmlSchema/Schema");
						writer.WriteElementString("Name", VersionGridSortSettingsGroupKey.Name);
						writer.WriteElementString("Guid", VersionGridSortSettingsGroupKey.Guid.ToString());
						writer.WriteEndElement();

						writer.WriteStartElement("Collection", "http://www.ixbelix.com/XmlSchema/Schema");

						writer.WriteStartElement("anyType");

						writer.WriteAttributeString("type", "http://www.w3.org/2001/XMLSchema-instance",
													typeof(XmlSerializableStringDictionary.XmlSerializableStringDictionaryItem).Name);

						writer.WriteAttributeString("Key", "VersionGridSortOrderSettings");
						writer.WriteAttributeString("Value", ((IAttributeSerializable)ruleApp.VersionGridSortOrderSettings).XmlSerialize());

						writer.WriteEndElement();

						writer.WriteEndElement();

						writer.WriteEndElement();
					}
				}
			}

			private class DefMetadataCollectionCollectionSorter : IComparer<KeyValuePair<AttributeGroupKey, CollectionItem>>
			{
				public int Compare(KeyValuePair<AttributeGroupKey, DefMetadataCollectionCollection.CollectionItem> x, KeyValuePair<AttributeGroupKey, DefMetadataCollectionCollection.CollectionItem> y)
				{
					return x.Key.Guid.CompareTo(y.Key.Guid);
				}
			}

			void IXmlSerializable.ReadXml(XmlReader reader)
			{
				if (reader.IsEmptyElement)
					return;

				// Get to an element
				MoveReaderToNextPeerOrChildElementIfAny(reader);

				while (!reader.EOF)
				{
					reader.MoveToContent();
					switch (reader.LocalName)
                  {
						case "anyType":
						{
							if (reader.GetAttribute("type", "http://www.w3.org/2001/XMLSchema-instance") != typeof(CollectionItem).Name)
								throw new RuleException("Did not find expected '" + typeof (CollectionItem).Name + "' xsi:type attribute");
							
							MoveReaderToNextPeerOrChildElementIfAny(reader);

							var agKey = new AttributeGroupKey();
							if (reader.LocalName != "Key")
								throw new RuleException("Expected 'Key' but got '" + reader.LocalName + "'");

							MoveReaderToNextPeerOrChildElementIfAny(reader);
							if (reader.LocalName == "Name" && !reader.IsEmptyElement)
								agKey.Name = reader.ReadElementContentAsString();

							reader.MoveToContent();
							if (reader.LocalName != "Guid")
								throw new RuleException("Expected Guid element but got '" + reader.LocalName + "'");
							string guidString = reader.ReadElementContentAsString();
							if (guidString == string.Empty)
								throw new RuleException("Guid empty for key name '" + agKey.Name + "'");
							agKey.Guid = new Guid(guidString);

							var isDecisions = (agKey.Guid == DefAttributeGroupKey.Guid);
							var isVersionGridSortOrderSettings = (agKey.Guid == VersionGridSortSettingsGroupKey.Guid);

							reader.MoveToContent();
							if (reader.NodeType != XmlNodeType.EndElement)
								throw new RuleException("Did not find expected Key end element, instead got '" + reader.LocalName + "'");
							reader.ReadEndElement();

							// Get to an element
							reader.MoveToContent();

							if (isDecisions)
							{
								var container = new XmlSerializableStringDictionary();

								container.ReadXml(reader, "Collection", null);

								var def = container["Decisions"];
								if (def != null)
									_pendingUnparentedDecisionCollection = DefCollection<DecisionDef>.Deserialize(def);
							}
							else if (isVersionGridSortOrderSettings)
							{
								var container = new XmlSerializableStringDictionary();

								container.ReadXml(reader, "Collection", null);

								var def = container["VersionGridSortOrderSettings"];
								if (def != null)
									_pendingUnparentedVersionGridSortOrderSettings = VersionGridSortOrderSettings.Deserialize(def);
							}
							else
							{
								this[agKey].ReadXml(reader, "Collection", null);
							}

							// Get to an element
							reader.MoveToContent();

							switch (reader.LocalName)
							{
								case "anyType":
	                              // just keep looping...
	                              if (reader.NodeType == XmlNodeType.EndElement)
	                              {
		                              reader.ReadEndElement();
	                              }
	                              break;
								case "Attributes":
								case "DefMetadataCollectionCollection":
									// the end element is consumed by the next loop pass
									break;
								default:
	                              throw new RuleException("Expected anyType / Attributes / DefMetadataCollectionCollection end element but got '" + reader.LocalName + "'");
							}
	                     break;
						}
					   case "Attributes":
                     case "DefMetadataCollectionCollection":
                        // END!!!!
                        if (reader.NodeType != XmlNodeType.EndElement)
                           throw new RuleException("Unexpected Attributes start node");
                        reader.ReadEndElement();
                        return;
					   default:
						   throw new RuleException("Expected anyType after Attributes but got '" + reader.LocalName + "'");
					}
                }
				throw new RuleException("Unexpected reader EOF on Attributes");
			}

			private static void MoveReaderToNextPeerOrChildElementIfAny(XmlReader reader)
			{
				if (reader.EOF)
					return;
				int DEPTH = reader.Depth;
				while (reader.Read())
				{
					reader.MoveToContent();
					if (reader.Depth < DEPTH)
					{
						// ran out of children
						break;
					}
					else if (reader.NodeType == XmlNodeType.EndElement)
					{
						reader.ReadEndElement();
						reader.MoveToContent();
						break;
					}
					else if (reader.NodeType == XmlNodeType.Element)
					{
						break;
					}
				}
			}

			public static XmlQualifiedName GetXmlSchema(System.Xml.Schema.XmlSchemaSet xs)
            {
                xs.XmlResolver = new XmlUrlResolver();
                System.Xml.Schema.XmlSchema schema = GetSchema();
                xs.Add(schema);
                return new XmlQualifiedName(typeof(DefMetadataCollectionCollection).Name, schema.TargetNamespace);
            }

			private static System.Xml.Schema.XmlSchema GetSchema()
			{
				return System.Xml.Schema.XmlSchema.Read(Utility.GetResourceStreamByName("Resources.DefMetadataCollectionCollection.xsd"), null);
			}
#pragma warning restore 1591

			internal void SetParent(RuleRepositoryDefBase parent)
			{
				_parent = parent;

				var ruleApp = parent as RuleApplicationDef;
				if (ruleApp != null)
				{
					if(_pendingUnparentedDecisionCollection != null)
					{
						ruleApp.Decisions = _pendingUnparentedDecisionCollection;
						_pendingUnparentedDecisionCollection = null;
					}
					if(_pendingUnparentedVersionGridSortOrderSettings != null)
					{
						ruleApp.VersionGridSortOrderSettings = _pendingUnparentedVersionGridSortOrderSettings;
						_pendingUnparentedVersionGridSortOrderSettings = null;
					}
				}
			}
		}

		/// <summary>
		/// Gets the Default metadata collection to easily access the default metadata collection associated with this definition.
		/// </summary>
		public static readonly AttributeGroupKey DefaultAttributeGroupKey = new AttributeGroupKey("DefaultAttributeGroupKey", new Guid("{20668515-70B1-4fb3-B80C-56FB72D34C17}"));

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static readonly AttributeGroupKey ReservedIxbeLixAttributeGroupKey = new AttributeGroupKey("ReservedAttributeGroupKey", new Guid("{9534DBDE-B87F-46e3-BA5E-23827237B978}"));
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static readonly AttributeGroupKey ReservedIxbeLixTokenKey = new AttributeGroupKey("ReservedAttributeTokenKey", new Guid("{60FAE55A-9A45-41a5-828A-BC71A3B65013}"));
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static readonly AttributeGroupKey ReservedIxbeLixVersionConversionKey = new AttributeGroupKey("ReservedIxbeLixVersionConversionKey", new Guid("{A474CD14-ECD5-4E87-A830-21BC649949F0}"));
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static readonly AttributeGroupKey ReservedIxbeLixTemplateConversionKey = new AttributeGroupKey("ReservedIxbeLixTemplateConversionKey", new Guid("{A3DFB567-A0F0-4ED1-8101-65C210B55925}"));

        /// <summary>
        /// Gets or sets whether this def is shown in the "Hide from Authoring" configuration list
        /// used by the Advanced display settings in the authoring environment.
        /// </summary>
		[XmlIgnore]
		public bool HideFromAuthoring
		{
			get
			{
				return Attributes[ReservedIxbeLixAttributeGroupKey]["HideFromAuthoring"] == "true";
			}
			set
			{
				if (value)
					Attributes[ReservedIxbeLixAttributeGroupKey]["HideFromAuthoring"] = "true";
				else
					Attributes[ReservedIxbeLixAttributeGroupKey].Remove("HideFromAuthoring");
			}
		}

		protected static readonly string MetricKeyName = "isMetric";

		[XmlIgnore]
		public bool IsMetric
		{
			get
			{
				string value = Attributes[ReservedIxbeLixAttributeGroupKey][MetricKeyName];
				if (string.IsNullOrEmpty(value))
					return false;

				bool isMetric;
				return (bool.TryParse(value, out isMetric) && isMetric);
			}
			set
			{
				Attributes[ReservedIxbeLixAttributeGroupKey][MetricKeyName] = value.ToString();
			}
		}

		#endregion Public Methods

		[ModelProperty]
        public SecurityPermissionCollection SecurityPermissions
		{
			get
			{
				if (_securityPermissions != null)
					return _securityPermissions;

				_securityPermissions = new SecurityPermissionCollection(this);

				RuleApplicationDef myRuleApp = GetRuleApp();
				if (myRuleApp != null)
					_securityPermissions.Modified += myRuleApp.SecurityPermissionModified;

				return _securityPermissions;
			}
			set
			{
				_securityPermissions = value;
				_securityPermissions.Parent = this;
				OnPropertyChanged("SecurityPermissions");
			}
		}
		
		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool SecurityPermissionsSpecified
		{
			get
			{
				return _securityPermissions != null && _securityPermissions.Count != 0;
			}
			set { /* deserialization sets to false if attribute not provided */ }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected internal virtual void DefSecurityChanges(object sender, PropertyChangedEventArgs e)
		{
			if (!string.Equals(e.PropertyName, "SecurityPermissions", StringComparison.Ordinal))
				return;

			var ap = GetRuleApp();
			if (ap == null)
				return;

			var def = sender as RuleRepositoryDefBase;
			if (def.SecurityPermissionsSpecified)
			{
				ap.SecurityPermissionModified(def, EventArgs.Empty);
				def.SecurityPermissions.Modified += ap.SecurityPermissionModified;
			}
			else
			{
				ap.RemoveItemSecurityPermissions(def.Guid);
			}
		}

		/// <summary>
		/// Determines whether the specified roles grant the permission on this definition.
		/// </summary>
		/// <param name="roles">The roles to check.</param>
		/// <param name="permission">The permission to check.</param>
		/// <param name="useParent">Whether to start searching at the parent definition.</param>
		/// <returns>True if the permission is granted.</returns>
		public bool HasPermission(RuleUserRole[] roles, RuleUserRolePermissions permission, bool useParent)
		{
			bool hasPermission = false;
			RuleUserRolePermissions combinedPermissions = default(RuleUserRolePermissions);

			foreach (RuleUserRole role in roles)
			{
				RuleRepositoryDefBase defWithPermission = FindNodeHavingPermission(permission, role.Name, useParent);
				if (defWithPermission != null)
				{
					if (!defWithPermission.SecurityPermissions.FindPermission(permission, role.Name).Allow)
						return false;

					hasPermission = true;
				}
				combinedPermissions |= role.Permissions;
			}

			if (!hasPermission)
				hasPermission = (combinedPermissions & permission) == permission;

			return hasPermission;
		}

		private RuleRepositoryDefBase FindNodeHavingPermission(RuleUserRolePermissions permission, string roleName, bool useParent)
		{
			RuleRepositoryDefBase def = useParent ? Parent : this;
			while (def != null)
			{
				if (def.SecurityPermissions.FindPermission(permission, roleName) != null)
					break;

				def = def.Parent;
			}
			return def;
		}

		/// <summary>
		/// Finds the nearest definition, starting with this one, that holds the permission for the role.
		/// </summary>
		/// <param name="permission">The permission to look for.</param>
		/// <param name="roleName">The role name.</param>
		/// <returns>The definition holding the permission, or null.</returns>
		public virtual RuleRepositoryDefBase FindNodeHavingPermission(RuleUserRolePermissions permission, string roleName)
		{
			return FindNodeHavingPermission(permission, roleName, false);
		}

		#region Helper Methods

		protected static readonly SecurityPermissionCollection EmptySecurityPermissionCollection = new SecurityPermissionCollection();
		protected static readonly RuleElementDefCollection EmptyRuleElementDefCollection = new RuleElementDefCollection();
		protected static readonly RuleRepositoryDefCollection[] EmptyDefCollectionArray = new RuleRepositoryDefCollection[0];

		private static readonly RuleRepositoryDefBase[] s_emptyDefArray = new RuleRepositoryDefBase[0];

		[NonSerialized]
		private RuleApplicationDef _thisRuleApp;
		[NonSerialized]
		private RuleSetDef _thisRuleSet;
		[NonSerialized]
		private EntityDef _thisEntity;
		[NonSerialized]
		private DecisionDef _thisDecision;

		protected object SerializationLock = new object();

        /// <summary>Expression Open Delimiter</summary>
		protected const string OpenExpressionToken = "<%";

        /// <summary>Expression Close Delimiter</summary>
		protected const string CloseExpressionToken = "%>";

        #region RuleApp Building Fields

        // Note: Fields in this region *must* be serializable and *must* follow the
        // framework serializer constraints.  Public properties are not allowed.

		private StringCollection _assignedCategories;
		

		#endregion RuleApp Building Fields

		#region Edit Scope Support
		// 'contentCode' is a quick check as to whether the string of this
		// DataElementDef instance is different from one stored at a different time.
		private int _lastContentCode = 0;

		internal int _originalContentCode;

		#endregion Edit Scope Support

		#endregion Helper Methods

		Guid IBuildErrorOwner.GetBuildErrorOwnerDefGuid()
		{
			return Guid;
		}

		string IBuildErrorOwner.GetBuildErrorOwnerFullName()
		{
			try
			{
				return AuthoringElementPath;
			}
			catch (Exception)
			{ }

			return Name;
		}

		string IBuildErrorOwner.GetBuildErrorOwnerLocalName()
		{
			return Name;
		} 

		#region Persistence Methods

		internal bool HasBaseInfoToPersist
		{
			get
			{
				return
		// Accepted...
		((_securityPermissions != null && _securityPermissions.Count > 0) ||
		// Accepted...
		(_assignedCategories != null && _assignedCategories.Count > 0) ||
		// RuleApplicationDef-level metadata is stored with the def's metadata
		(_metadataColCol != null && _metadataColCol.Count > 0) ||
		// is this selected? (Selected items - allways get their own BD in the DB)
		(ThisRuleApp != null && ThisRuleApp.AuthoringSettings.SelectedAuthoringItemGuid == Guid));
			}
		}
		#endregion Persistence Methods

		#region Disposal

		protected virtual void disposeOverride(bool Disposing)
		{
			if (!Disposing)
				return;

			RuleApplicationDef myRuleApp = GetRuleApp();
			if (myRuleApp != null)
				myRuleApp.RemoveItemFromLookup(this);
		}

		[TypeMemberDiscriminator(MemberDiscriminator.DisallowedForUdfs)]
		public void Dispose()
		{
			disposeOverride(true);
		}

		#endregion Disposal

		#region Categories

		/// <summary>
		/// Returns the definitions underneath this one that are assigned to the named category.
		/// </summary>
		/// <param name="name">The category name.</param>
		/// <returns>The matching definitions.</returns>
		public RuleRepositoryDefBase[] GetRulesMatchingCategory([NotNull] string name)
		{
			if (string.IsNullOrEmpty(name))
				throw new ArgumentException("Parameter cannot be null or empty", "name");

			return GetRulesMatchingCategory(new CategoryDef(name));
		}

		/// <summary>
		/// Returns the definitions underneath this one that are assigned to the category.
		/// </summary>
		/// <param name="category">The category.</param>
		/// <returns>The matching definitions.</returns>
		public RuleRepositoryDefBase[] GetRulesMatchingCategory([NotNull] CategoryDef category)
		{
			if (category == null)
				throw new ArgumentNullException("category");

			var matches = new List<RuleRepositoryDefBase>();
			var checkedStack = new Stack<RuleRepositoryDefBase>();
			GetRulesMatchingCategoryRecurse(category, this, matches, checkedStack);
			return matches.ToArray();
		}

		private static void GetRulesMatchingCategoryRecurse(CategoryDef category, RuleRepositoryDefBase def, List<RuleRepositoryDefBase> list, Stack<RuleRepositoryDefBase> checkedStack)
		{
			if (checkedStack.Contains(def))
				return;

			var lr = def as LanguageRuleDef;
			if (lr != null)
			{
				if (lr.RuleElement == null)
					return;

				checkedStack.Push(lr);
				GetRulesMatchingCategoryRecurse(category, lr.RuleElement, list, checkedStack);
				checkedStack.Pop();
				return;
			}

			if (def.AssignedCategories.Contains(category.Name) && !list.Contains(def))
				list.Add(def);

			foreach (RuleRepositoryDefCollection col in def.GetAllChildCollections())
			{
				foreach (RuleRepositoryDefBase child in col)
				{
					checkedStack.Push(def);
					GetRulesMatchingCategoryRecurse(category, child, list, checkedStack);
					checkedStack.Pop();
				}
			}
		}

		/// <summary>
		/// Returns the rule elements underneath this definition that have no category assigned.
		/// </summary>
		/// <returns>The rule elements without a category.</returns>
		public RuleRepositoryDefBase[] GetRulesWithoutCategory()
		{
			var matches = new List<RuleRepositoryDefBase>();
			var checkedStack = new Stack<RuleRepositoryDefBase>();
			GetRulesWithoutCategoryRecurse(this, matches, checkedStack);
			return matches.ToArray();
		}

		private static void GetRulesWithoutCategoryRecurse(RuleRepositoryDefBase def, List<RuleRepositoryDefBase> list, Stack<RuleRepositoryDefBase> checkedStack)
		{
			if (checkedStack.Contains(def))
				return;

			var lr = def as LanguageRuleDef;
			if (lr != null)
			{
				if (lr.RuleElement == null)
					return;

				checkedStack.Push(lr);
				GetRulesWithoutCategoryRecurse(lr.RuleElement, list, checkedStack);
				checkedStack.Pop();
				return;
			}

			if (def.AssignedCategories.Count == 0 && !list.Contains(def) && def is RuleElementDef)
				list.Add(def);

			foreach (RuleRepositoryDefCollection col in def.GetAllChildCollections())
			{
				for (int i = 0; i < col.Count; i++)
				{
					RuleRepositoryDefBase child = col[i];
					checkedStack.Push(def);
					GetRulesWithoutCategoryRecurse(child, list, checkedStack);
					checkedStack.Pop();
				}
			}
		}

		#endregion Categories

		/// <summary>
		/// Replaces this definition in its parent with the specified definition.
		/// </summary>
		/// <param name="replacementDef">The replacement definition, or null to remove this one.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ReplaceWith(RuleRepositoryDefBase replacementDef)
		{
			RuleRepositoryDefCollection parentCollection = ParentCollection;
			if (parentCollection != null)
			{
				int index = parentCollection.IndexOf(this);
				if (index < 0 || index >= parentCollection.Count)
					return;

				parentCollection.RemoveAt(index);
				SetParent(null);
				if (replacementDef != null)
					parentCollection.Insert(index, replacementDef);
			}
			else if (Parent is LanguageRuleDef)
			{
				var languageRule = (LanguageRuleDef)Parent;
				if (this == languageRule.RuleElement &&
					(replacementDef == null || ReflectionUtils.IsOrIsSubclassOf(typeof(RuleElementDef), replacementDef.GetType())))
				{
					languageRule.RuleElement = (RuleElementDef)replacementDef;
				}
			}
			else if (Parent is IContainsVocabulary)
			{
				var vocabularyOwner = (IContainsVocabulary)Parent;
				if (this == vocabularyOwner.Vocabulary &&
					(replacementDef == null || ReflectionUtils.IsOrIsSubclassOf(typeof(VocabularyDef), replacementDef.GetType())))
				{
					vocabularyOwner.Vocabulary = (VocabularyDef)replacementDef;
				}
			}
		}

		#region Catalog Support

#pragma warning disable 649
        // should never be serialized
		[EditorBrowsable(EditorBrowsableState.Never)]
        [XmlIgnore]
        [NonSerialized]
        private CatalogState _catalogState;

		[EditorBrowsable(EditorBrowsableState.Never)]
        [XmlIgnore]
        [NonSerialized]
        private CatalogSharingState _catalogSharingState;

		[EditorBrowsable(EditorBrowsableState.Never)]
        [XmlIgnore]
        [NonSerialized]
        private bool _catalogUpdatedState;

		[EditorBrowsable(EditorBrowsableState.Never)]
        [XmlIgnore]
        [NonSerialized]
        [Obfuscation]
        private string _catalogCheckedOutTo;

		[EditorBrowsable(EditorBrowsableState.Never)]
        [XmlIgnore]
        [NonSerialized]
        private CatalogDefState _catalogDefState;
#pragma warning restore 649

		/// <summary>
		/// Gets or sets the catalog state of the business rules object.
		/// </summary>
		/// <remarks>
        /// This property will only be non-null when using a business rule application retrieved from a repository catalog.
        /// </remarks>       
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlIgnore]
        public virtual CatalogState CatalogState
        {
            get { return _catalogState; }
            set { _catalogState = value; }
        }

		/// <summary>
		/// Gets or sets the catalog sharing state for items from a repository catalog.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlIgnore]
        public virtual CatalogSharingState CatalogSharingState
        {
            get { return _catalogSharingState; }
            set { _catalogSharingState = value; }
        }
        
        /// <summary>
        /// Gets or sets the catalog updated state for items from a repository catalog.
        /// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlIgnore]
        public virtual bool CatalogUpdatedState
        {
            get { return _catalogUpdatedState; }
            set { _catalogUpdatedState = value; }
        }

		[XmlIgnore]
		[Obfuscation]
		internal virtual string CatalogCheckedOutTo
		{
			get { return _catalogCheckedOutTo; }
			set { _catalogCheckedOutTo = value; }
		}

		[XmlIgnore]
		[Obfuscation]
		internal CatalogDefState CatalogDefState
		{
			get { return _catalogDefState; }
			set { _catalogDefState = value; }
		}


		/// <summary>
		/// Updates the <see cref="CatalogState"/> of the this instance and all children.
		/// </summary>
        [Obfuscation]
        internal static void SetRecursiveCatalogState(RuleRepositoryDefBase def, CatalogState performedCatalogFunction)
		{
		    def.CatalogState = performedCatalogFunction;
		    RuleRepositoryDefCollection[] colArray = def.GetAllChildCollections();
		    foreach (RuleRepositoryDefCollection currentCollection in colArray)
		    {
		        for (int i = 0; i < currentCollection.Count; i++)
		            SetRecursiveCatalogState(currentCollection[i], performedCatalogFunction);
		    }
		}

		#endregion Catalog Support

        #region IDataErrorInfo

		/// <summary>
        /// Implements the <see cref="INotifyPropertyChanged.PropertyChanged"/> event.
		/// </summary>
		/// <param name="propertyName">Property name.</param>
        [Obfuscation]
        //this is here to support a black-hole info-scraping method used in business language
        internal virtual void RaisePropertyChanged(string propertyName)
		{
			OnPropertyChanged(propertyName);
		}

		/// <summary>
        /// Implements the <see cref="INotifyPropertyChanged.PropertyChanged"/> event.
		/// </summary>
		/// <param name="propertyName">Property name.</param>
		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (_propertyChanged != null)
			{
				_propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
        /// Implements the <see cref="INotifyPropertyChanged.PropertyChanged"/> event.
		/// </summary>
		/// <param name="propertyNames">Property name.</param>
		protected void OnPropertyChanged(params string[] propertyNames)
		{
			if (_propertyChanged == null || propertyNames == null)
				return;

			int len = propertyNames.Length;
			for (int i = 0; i < len; i++)
			{
				if (propertyNames[i] != null && propertyNames[i].Length > 0)
				{
					_propertyChanged(this, new PropertyChangedEventArgs(propertyNames[i]));
				}
			}
		}

		protected virtual string ValidateProperty(string name)
		{
			if (string.Equals(name, "Name", StringComparison.Ordinal))
			{
				if (!string.IsNullOrEmpty(Name))
				{
					if (Name.Contains(" "))
					{
						return "Name must not contain spaces.";
					}
				}
			}
			return null;
		}

		string IDataErrorInfo.this[string name]
		{
			get
			{
				return ValidateProperty(name);
			}
		}

		[CanBeNull] 
		string IDataErrorInfo.Error
		{
			get { return null; }
		}

		#endregion

		#region Copy Paste

		/// <summary>
		/// Ensures that this def has a unique name among its peer-level defs (ie. base class defs).
		/// </summary>
		/// <param name="peerNames">Collection of peer-def names.</param>
		internal void SetUniqueDefName(HashSet<string> peerNames)
		{
			string newName = Name;
			if (!peerNames.Contains(newName))
				return;

			long n;
			int suffix = newName.LastIndexOf('_');
			string baseName;
			if (suffix >= 0 && suffix < newName.Length && long.TryParse(newName.Substring(suffix + 1), out n))
			{
				baseName = newName.Substring(0, suffix + 1);
				++n;
			}
			else
			{
				// add a _2 or _3...
				baseName = newName + "_";
				n = 2;
			}

			// keep adding a _x at the end of the name till you find a suitable one.
			do
			{
				newName = baseName + (n++);
			} while (peerNames.Contains(newName));

			Name = newName;
		}

		#endregion
	}
}
