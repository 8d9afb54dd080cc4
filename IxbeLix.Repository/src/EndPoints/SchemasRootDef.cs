/*
 * Presents the schema endpoints of a rule application as their own root node, the counterpart of
 * EndPointsRootDef. It reads the rule application's endpoint collection through its parent and
 * returns a fresh collection holding only defs whose IsSchemaElement is true.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Repository.EndPoints
{
[Serializable, XmlType(Namespace="http://www.ixbelix.com/XmlSchema/Schema")]
public class SchemasRootDef : RuleRepositoryDefBase, IContainsEndPoints, IRuleRepositoryDefBase, IParent, System.IDisposable, INamedGuid, IChild, INotifyPropertyChanged
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public SchemasRootDef() : this(null) { }
    
    internal SchemasRootDef(IParent parent) : base(parent, "Schemas") { }

    [XmlIgnore]
    public override bool IsSchemaElement
    {
        // The node itself counts as a schema element; EndPointsRootDef does not override this
        // property.
        get { return true; }
    }

    [XmlIgnore]
    public override bool IsTestableNode { get { return false; } }
    [XmlIgnore]
    public override string AuthoringElementTypeName { get { return "Schemas"; } }
    [XmlIgnore]
    public override bool IsRootItem { get { return true; } }

    public override RuleRepositoryDefCollection GetChildCollection(System.Type collectionMemberType)
    {
        // Returns the rule application's full endpoint collection, including non-schema endpoints,
        // not the filtered EndPoints view. Parent must be a RuleApplicationDef.
        if (IxbeLix.Common.Utilities.ReflectionUtils.IsOrIsSubclassOf(typeof(EndPointDef), collectionMemberType))
        {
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
            EndPointDefCollection allEndPoints = (EndPointDefCollection)this.GetAllChildCollections()[0];
            EndPointDefCollection schemaEndPoints = new EndPointDefCollection();

            foreach (EndPointDef endPoint in allEndPoints)
            {
                // This filter is the inverse of EndPointsRootDef's, so each endpoint of the rule
                // application appears in exactly one of the two views.
                if (endPoint.IsSchemaElement)
                {
                    IParent oldParent = endPoint.GetParent();

                    // The parent is detached around Add so that the endpoint is not reparented to
                    // the copy. Adding to or removing from the returned collection leaves the rule
                    // application's list unchanged.
                    endPoint.SetParent(null);
                    schemaEndPoints.Add(endPoint);
                    endPoint.SetParent(oldParent);
                }
            }
            // Must return a copy of the collection since it is a virtual
            // property that provides an alternate view to the EndPoints collection of the RuleApplicationDef.
            return schemaEndPoints;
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
}
