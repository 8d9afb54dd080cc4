using System;
using System.Xml.Serialization;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository
{
	/// <summary>
	/// A cascade of a reference from a parent (an entity or field) to a child; an implicit cascade
	/// gives an entity its parent context.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class CascadedReferenceDef : RuleRepositoryDefBase, IPlatformSupport
	{
		private Guid _parentId;
		private Guid _childId;
		private bool _isImplicit;

		public CascadedReferenceDef()
		{
		}

		public CascadedReferenceDef(RuleRepositoryDefBase parent, RuleRepositoryDefBase child, bool isImplicit)
		{
			_parentId = parent.Guid;
			_childId = child.Guid;
			_isImplicit = isImplicit;
		}

		/// <summary>
		/// The guid of the parent definition.
		/// </summary>
		public Guid ParentId
		{
			get { return _parentId; }
			set
			{
				if (_parentId == value)
					return;
				_parentId = value;
				OnPropertyChanged("ParentId");
			}
		}

		/// <summary>
		/// The guid of the child definition.
		/// </summary>
		public Guid ChildId
		{
			get { return _childId; }
			set
			{
				if (_childId == value)
					return;
				_childId = value;
				OnPropertyChanged("ChildId");
			}
		}

		/// <summary>
		/// Gets or sets whether the cascade gives the parent context and was made implicitly.
		/// </summary>
		public bool IsImplicit
		{
			get { return _isImplicit; }
			set
			{
				if (_isImplicit == value)
					return;
				_isImplicit = value;
				OnPropertyChanged("IsImplicit");
			}
		}

		bool IPlatformSupport.SupportsPlatform(PlatformValidation platform, out BuildErrorMessage error) => SupportsPlatform(platform, out error);

		/// <summary>
		/// By default every platform is supported.
		/// </summary>
		internal virtual bool SupportsPlatform(PlatformValidation platform, out BuildErrorMessage error) { error = null; return true; }
	}
}
