/*
 * Defines the abstract base for serialized endpoints, a typed collection of them, a root node that
 * views them, and an internal XML schema variant. EndPointDef takes its catalog state from the
 * owning rule application while it is flagged as a catalog schema. EndPointDefCollection finds
 * entries by name with linear scans. EndPointsRootDef exposes the rule application's endpoint
 * collection filtered to non-schema entries, copied into a fresh collection. InternalXmlSchemaDef
 * marks itself internal on construction and can be tied to a rule application directly instead of
 * through its parent chain.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.Differences;
using IxbeLix.Repository.Lexicon;
using IxbeLix.Repository.Platforms;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Repository.EndPoints
{
/// <summary>
/// XmlSerializer handles derived types through an EndPointDef-typed member only if they are listed
/// here, so a new endpoint subclass must be added to this list to round-trip.
/// </summary>
[XmlInclude(typeof(DatabaseConnection)), XmlInclude(typeof(AssemblyDef)), XmlInclude(typeof(WebServiceDef)), XmlInclude(typeof(RestServiceDef)), XmlInclude(typeof(SendMailServerDef)), XmlInclude(typeof(XmlSchemaDef)), XmlInclude(typeof(XmlDocumentPathDef)), XmlInclude(typeof(WorkflowDef)), XmlInclude(typeof(IxbeLix.Repository.Extensions.Salesforce.EndPoints.SalesforceSchemaDef))]
[System.Serializable, XmlType(Namespace="http://www.ixbelix.com/XmlSchema/Schema")]
public abstract class EndPointDef : RuleRepositoryDefBase, IPlatformSupport
{
    [XmlAttribute]
    public abstract EndPointType EndPointType { get; }

    [XmlIgnore]
    public abstract string EndPointDescription { get; }

    [XmlIgnore]
    public abstract bool SupportsOverrideString { get; }

    /// <summary>
    /// Neither binary nor XML serialization keeps this flag, since IsCatalogSchema is XmlIgnore. It
    /// is false after loading until set again.
    /// </summary>
    [System.NonSerialized]
    private bool _isCatalogSchema = false;

    protected EndPointDef() { }
    
    protected EndPointDef(string name) : base(name) { }

    [XmlIgnore]
    public override bool IsTestableNode
    {
        get
      {
        return false;
      }
    }

    [XmlIgnore]
    public override RuleRepositoryDefCollection ParentCollection
    {
        // Resolves through the parent's GetChildCollection with typeof(EndPointDef). A def without
        // a parent throws RuleException rather than returning null.
        get
        {
            if (this.Parent == null)
                throw new IxbeLix.Common.Exceptions.RuleException("Parent has not been set for '" + this.Name + "'");
            else
                return this.Parent.GetChildCollection(typeof(EndPointDef));
        }
    }

    [XmlIgnore]
    public override bool IsSchemaElement
    {
        get
        {
          // True only for defs implementing ISchemaEndPoint whose SchemaIsActivated is set.
          // EndPointsRootDef and SchemasRootDef split the endpoint list on this value.
          return this is ISchemaEndPoint && ((ISchemaEndPoint)this).SchemaIsActivated;
        }
    }

    public static string ConvertToValidName(string candidateName)
    {
        return ReservedWordProvider.ConvertToValidName(candidateName);
    }

    [XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
    public override CatalogState CatalogState
    {
        get
        {
            // For a catalog schema, a def whose own state is Added stays Added. Any other own
            // state is replaced by the rule application's SchemaCatalogState, so such schemas
            // report one shared state.
            if (this._isCatalogSchema)
            {
                if (base.CatalogState == CatalogState.Added)
                    return CatalogState.Added;

                return this.ThisRuleApp.SchemaCatalogState;
            }
            else
                return base.CatalogState;
        }
        // Always writes the base state, even while the getter reports the rule application's
        // state, so a value set here may not be read back for a catalog schema.
        set { base.CatalogState = value; }
    }

    [XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
    public override CatalogSharingState CatalogSharingState
    {
        get
        {
            if (this._isCatalogSchema)
            {
                return this.ThisRuleApp.SchemaCatalogSharingState;
            }
            else
                return base.CatalogSharingState;
        }
        set { base.CatalogSharingState = value; }
    }

    [XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
    public bool IsCatalogSchema
    {
        get { return this._isCatalogSchema; }
        set 
        {
            // Turning the flag on clears the base sharing state to None. Turning it off leaves the
            // base state as it is, and later reads fall back to that value.
            if (value == true)
                base.CatalogSharingState = CatalogSharingState.None;

            this._isCatalogSchema = value;
        }
    }

    /// <summary>
    /// Forwards to the internal virtual so that subclasses can override platform support without
    /// exposing it publicly. The default accepts every platform with no error.
    /// </summary>
    bool IPlatformSupport.SupportsPlatform(PlatformValidation platform, out BuildErrorMessage error) => SupportsPlatform(platform, out error);

    internal virtual bool SupportsPlatform(PlatformValidation platform, out BuildErrorMessage error) { error = null; return true; }
}

[System.Serializable, XmlType(Namespace="http://www.ixbelix.com/XmlSchema/Schema")]
public class EndPointDefCollection : RuleRepositoryDefCollection, IEnumerable<EndPointDef>
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public EndPointDefCollection() : this(null) { }

    internal EndPointDefCollection(IParent parent) : base(parent) { }

    /// <summary>
    /// Use to index the collection by ordinal position.
    /// </summary>
    public EndPointDef this[int index]
    {
        get { return (EndPointDef) base[index]; }
        set { base[index] = value; }
    }

    /// <summary>
    /// Use to index the collection by instance.
    /// </summary>
    public EndPointDef this[EndPointDef endPointDef]
    {
        get
        {
            // Looks up by the argument's Name, so a different instance with the same name is
            // returned.
            return this[endPointDef.Name];
        }
    }

    /// <summary>
    /// Use to index the collection by name.
    /// </summary>
    public EndPointDef this[string endPointDefName]
    {
        get
        {
            EndPointDef endPointDef = this.GetElement(endPointDefName);
            if (endPointDef == null)
                return null;
            else
                return endPointDef;
        }
    }

    /// <summary>
    /// Use to add an instance.
    /// </summary>
    public EndPointDef Add(EndPointDef value)
    {
        return (EndPointDef) base.Add(value);
    }

    /// <summary>
    /// Use to determine if the collection contains an instance or name.
    /// </summary>
    public bool Contains(string elementName)
    {
        foreach (EndPointDef current in this)
        {
            // Names compare with string ==, which is ordinal and case-sensitive, so "Db" does not
            // match "db". With repeated names, the first match wins.
            if (current.Name == elementName)
                return true;
        }
        return false;
    }

    public EndPointDef GetElement(string elementName)
    {
        foreach (EndPointDef current in this)
        {
            if (current.Name == elementName)
                return current;
        }
        return null;
    }

    public EndPointDef[] ToArray()
    {
        // ArrayList.ToArray(Type) builds a typed array, so the cast holds; an element not
        // assignable to EndPointDef throws InvalidCastException.
        return (EndPointDef[]) base.InnerList.ToArray(typeof(EndPointDef));
    }

    public string[] GetAllConnectionStrings()
    {
        List<string> connectionStrings = new List<string>();

        // Only DatabaseConnection entries contribute, in collection order. An empty collection
        // yields an empty array.
        foreach (EndPointDef endPointDef in this)
        {
            if (endPointDef is DatabaseConnection)
                connectionStrings.Add(((DatabaseConnection) endPointDef).ConnectionString);
        }

        return connectionStrings.ToArray();
    }

    IEnumerator<EndPointDef> IEnumerable<EndPointDef>.GetEnumerator()
    {
      return new IxbeLix.Common.Utilities.GenericEnumerator<EndPointDef>(this);
    }
}

[System.Serializable, XmlType(Namespace="http://www.ixbelix.com/XmlSchema/Schema")]
public class EndPointsRootDef : RuleRepositoryDefBase, IContainsEndPoints, IRuleRepositoryDefBase, IParent, System.IDisposable, INamedGuid, IChild, INotifyPropertyChanged
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public EndPointsRootDef() : this(null) { }
    
    internal EndPointsRootDef(IParent parent) : base(parent, "End Points") { }

    [XmlIgnore]
    public override bool IsTestableNode { get { return false; } }
    [XmlIgnore]
    public override string AuthoringElementTypeName { get { return "End Points"; } }
    [XmlIgnore]
    public override bool IsRootItem { get { return true; } }

    public override RuleRepositoryDefCollection GetChildCollection(System.Type collectionMemberType)
    {
        if (IxbeLix.Common.Utilities.ReflectionUtils.IsOrIsSubclassOf(typeof(EndPointDef), collectionMemberType))
        {
            // Returns the rule application's full endpoint collection, not the non-schema view
            // built by EndPoints. Parent must be a RuleApplicationDef or the cast fails.
            return ((RuleApplicationDef)Parent).EndPoints;
        }
        throw new System.ApplicationException("Unsupported type: " + collectionMemberType.Name);
    }

    public override RuleRepositoryDefCollection[] GetAllChildCollections()
    {
        if (this.Parent == null)
            return new RuleRepositoryDefCollection[0];
        else
            return new RuleRepositoryDefCollection[] { ((RuleApplicationDef)Parent).EndPoints };
    }

    [XmlIgnore]
    public EndPointDefCollection EndPoints 
    {
        get 
        { 
            // A parent is required here, because without one GetAllChildCollections returns an
            // empty array.
            EndPointDefCollection allEndPoints = (EndPointDefCollection)this.GetAllChildCollections()[0];
            EndPointDefCollection nonSchemaEndPoints = new EndPointDefCollection();

            foreach (EndPointDef endPoint in allEndPoints)
            {
                if (endPoint.IsSchemaElement == false)
                {
                    IParent oldParent = endPoint.GetParent();

                    // The parent is cleared before Add and restored after it, so adding to the
                    // copy leaves the endpoint with its original parent.
                    endPoint.SetParent(null);
                    nonSchemaEndPoints.Add(endPoint);
                    endPoint.SetParent(oldParent);
                }
            }
            // Must return a copy of the collection since it is a virtual
            // property that provides an alternate view to the EndPoints collection of the RuleApplicationDef.
            return nonSchemaEndPoints; 
        }
        set { throw new System.NotImplementedException();}
    }

    private string _name;
    [XmlAttribute, ModelProperty]
    public override string Name
    {
        get { return _name; }
        set { _name = value; }
    }
}


[System.Serializable, XmlType(Namespace="http://www.ixbelix.com/XmlSchema/Schema"), EditorBrowsable(EditorBrowsableState.Never)]
public class InternalXmlSchemaDef : XmlSchemaDef
{
    /// <summary>
    /// The schema text and the direct rule-application link are NonSerialized, so they exist only
    /// in memory.
    /// </summary>
    [System.NonSerialized]
    private string _schemaText;
    [System.NonSerialized]
    private RuleApplicationDef _ruleAppDef;

    [System.Reflection.Obfuscation]
    internal const string NameSuffix = "_INTERNAL";

    public InternalXmlSchemaDef() : base()
    {
        this.IsInternal = true;
    }

    public InternalXmlSchemaDef(string name) : base(name)
    {
        this.IsInternal = true;
    }

    [System.Reflection.Obfuscation]
    internal string SchemaText
    {
        get { return this._schemaText; }
        set { this._schemaText = value; }
    }

    public override RuleApplicationDef GetRuleApp()
    {
        // A directly set RuleAppDef takes priority over the parent chain, so an unattached
        // internal schema can still resolve its rule application.
        if (this.RuleAppDef == null)
          return base.GetRuleApp();
        else
          return this.RuleAppDef;
    }

	[System.Reflection.Obfuscation]
	internal RuleApplicationDef RuleAppDef
	{
		get { return this._ruleAppDef; }
		set { this._ruleAppDef = value; }
	}

    public override bool AllowGetXmlWithDupInstances
    {
        get 
        {
            // Read on every access from whichever rule application GetRuleApp resolves, including
            // RuleAppDef when it is set.
            return this.GetRuleApp().AllowGetXmlWithDupInstancesOnInternalSchema;
        }
        set { /* do nothing, we never allow dup instances during a prepopulate or other internal operation */ }
    }
}
}
