using System;
using System.Xml.Serialization;
using System.ComponentModel;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.RuleElements {
	#region EntityRootDef

	/// <summary>
	/// Represents a root item for determining entity value.
	/// </summary>
	[Serializable]
    [XmlType(Namespace = RuleRepositorySchemaDef.Namespace)]
    public class EntityRootDef : RuleRepositoryDefBase, IContainsEntities {
		#region Construct

		/// <summary>
		/// Construct the EntityRootDef.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public EntityRootDef() : this(null) {}

		internal EntityRootDef(IParent parent) : base(parent,"Entities") {}
		#endregion

		#region Entities

		/// <summary>
		/// Returns the entities collection.
		/// </summary>
		[XmlIgnore]
		public EntityDefCollection Entities {
			get {
				// Assumes the parent is a RuleApplicationDef; under any other parent this cast
				// throws an InvalidCastException.
				return ((RuleApplicationDef)this.Parent).Entities;
			}
			// The empty setter lets the property exist for binding while any assigned value is
			// discarded.
			set { /* readonly */ }
		}					
		#endregion

		#region IsTestableNode

		/// <summary>
		/// Always testable.
		/// </summary>
		[XmlIgnore]
		public override bool IsTestableNode {
			get {
				return true;
			}
		}
		#endregion

		#region AuthoringElementTypeName

		/// <summary>
		/// Returns type name.
		/// </summary>
        [XmlIgnore]
		public override string AuthoringElementTypeName {
			get {
				return "Entities";
			}
		}
		#endregion
		#region IsRootItem

		/// <summary>
		/// Returns true if this entity root item is the root of the flattened element path tree.
		/// </summary>
		[XmlIgnore]
		public override bool IsRootItem {
			get {
				// The root of the flattened path tree is any EntityRootDef whose parent is not an
				// EntityDef.
				return 	!(this.Parent is EntityDef);
			}
		}
		#endregion

		#region IsPartOfElementPath

		/// <summary>
		/// Returns false because the root item shouldn't be listed as part of the element path.
		/// </summary>
		[XmlIgnore]
		public override bool IsPartOfElementPath {
			get {
				return false;
			}
		}
		#endregion

        #region Name

        /// <summary>
        /// Sets/returns the name.
        /// </summary>
        [XmlAttribute, ModelProperty()]
        public override string Name {
            get {
                return _name;
            }
            set {
                _name = value;
            }
        }
        private string _name;
        #endregion
        }
	#endregion
}
