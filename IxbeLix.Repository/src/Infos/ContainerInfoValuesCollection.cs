/*
 * The values (fields, logic and classifications) held by a container. Values are added through the
 * AddNew overloads, which set the logical parent, load sequence and ordinal, and index logic by
 * parent container. Name and field lookups come from a lazily built cache that any collection
 * change discards. A separate read-only snapshot is rebuilt after changes in the same way.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;					 

namespace IxbeLix.Repository.Infos
{
	internal class ContainerInfoValuesCollection : InfoCollection<ValueInfo, IValueInfo>
	{
		#region Public Properties

		public ContainerInfo ContainerInfo { get; private set; }

		#endregion // Public Properties

		#region Private Fields and Auto-Properties

		/// <summary>
		/// Keyed by logical parent container InfoId. It is filled only by the AddNew paths and is
		/// not touched by collection changes.
		/// </summary>
		private Dictionary<int, List<LogicInfo>> _childLogicByParentContainer = new Dictionary<int,List<LogicInfo>>();
		private ReadOnlyContainerInfoValuesCollection _readOnlyCopy;
		#endregion // Private Fields and Auto-Properties

		#region Constructors

		public ContainerInfoValuesCollection(ContainerInfo parentInfo)
			// spawn initializer
			: base(parentInfo.Provider, info=>
                                        {
                                            info.ParentContainer = parentInfo;
                                        })
		{
			ContainerInfo = parentInfo;
		}

		#endregion // Constructors

		#region Public Methods

		public ReadOnlyContainerInfoValuesCollection ReadOnly
		{
			get
			{
				if (_readOnlyCopy == null)
				{
					_readOnlyCopy = new ReadOnlyContainerInfoValuesCollection(ToReadOnlyList());
				}
				return _readOnlyCopy;
			}
		}

		#endregion // Public Methods

		#region Protected Methods

		/// <summary>
		/// Resets the read-only snapshot and the HasMembers flag. The cache of name and field
		/// lookups is dropped in OnCollectionChanged below.
		/// </summary>
		protected override void _onCollectionChanged(CollectionChangeEventArgs e)
		{
			ContainerInfo.Values_HasMembers = true;
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}

		protected override void OnCollectionChanged(CollectionChangeEventArgs e)
		{
			base.OnCollectionChanged(e);
			_cachedLookups = null;
		}

		#endregion // Protected Methods

		#region Cached Value Look-up

		/// <summary>
		/// Indexes only the values whose logical parent is this collection's container. Fields go
		/// into AllFields, and those that are not system fields are also listed and entered by
		/// name. Logic is indexed by name only when its group key is "Logic". Dictionary.Add throws
		/// if two such values share a name.
		/// </summary>
		private class CachedValueLookups
		{
			public readonly Dictionary<string, ValueInfo> LocalValuesByName;
			public readonly List<FieldInfo> AllFields;
			public readonly List<FieldInfo> NonSystemFields;
			private readonly List<LogicInfo> LocalLogic;
			public readonly List<FieldInfo> ImplicitResolutionContexts;
		   

			public CachedValueLookups(ContainerInfoValuesCollection values)
			{
				LocalValuesByName = new Dictionary<string, ValueInfo>();
				AllFields = new List<FieldInfo>();
				LocalLogic = new List<LogicInfo>();
				NonSystemFields = new List<FieldInfo>();
				ImplicitResolutionContexts = new List<FieldInfo>();
				foreach (var vi in values.Where(info => info.LogicalParentContainer == values.ContainerInfo))
				{
					var fieldInfo = vi as FieldInfo;
					if (fieldInfo != null)
					{
						AllFields.Add(fieldInfo);
						if(fieldInfo.IsSystemField == false)
						{
							NonSystemFields.Add(fieldInfo);
							LocalValuesByName.Add(fieldInfo.Name, fieldInfo);
						}
						if (fieldInfo.IsImplicitNameResolutionContext)
						{
							ImplicitResolutionContexts.Add(fieldInfo);
						}

					}

					var logicInfo = vi as LogicInfo;
					if (logicInfo != null && logicInfo.LogicalGroupKey == "Logic")
					{
						LocalLogic.Add(logicInfo);
						LocalValuesByName.Add(logicInfo.Name, logicInfo);
					}
				}
			}
		}

		private ContainerInfoValuesCollection.CachedValueLookups _cachedLookups;

		/// <summary>
		/// Built on first use and rebuilt after any change, since OnCollectionChanged nulls it.
		/// </summary>
		private ContainerInfoValuesCollection.CachedValueLookups Cache
		{
			get
			{
				if (_cachedLookups == null)
				{
					_cachedLookups = new CachedValueLookups(this);
				}
				return _cachedLookups;
			}
		}
		#endregion

		public Dictionary<string, ValueInfo> LocalValuesByName
		{
			get { return Cache.LocalValuesByName; }
		}

		public ValueInfo FindBySourceDefGuid(Guid sourceDefGuid)
		{
			// Linear scan that returns the first match or null.
			return this.FirstOrDefault(item => item.SourceDefGuid == sourceDefGuid);
		}

		/// <summary>
		/// Filters by owner InfoId and returns a materialized list, so later changes do not affect
		/// it.
		/// </summary>
		public IEnumerable<ClassificationInfo> GetClassificationsFor(IInfo classificationOwner)
		{
			return this.Where(v => v is ClassificationInfo)
				.Select(info => ((ClassificationInfo) info))
				.Where(v => v.ClassificationOwnerInfoId == classificationOwner.InfoId).ToList();
		}

		public ClassificationInfo GetClassification(IInfo classificationOwner, String classificationName)
		{
			return GetClassificationsFor(classificationOwner).FirstOrDefault(info => info.ClassificationName == classificationName);
		}

		private static List<LogicInfo> _emptyLogicList = new List<LogicInfo>();
		/// <summary>
		/// Returns a shared empty list for an unknown container. A null group key returns every
		/// logic item under that container.
		/// </summary>
		public IEnumerable<LogicInfo> GetChildLogicFor(ILogicalContainerInfo logicContainerInfo, String logicalGroupKey)
		{
			List<LogicInfo> result;
			if (!_childLogicByParentContainer.TryGetValue(logicContainerInfo.InfoId, out result))
			{
				return _emptyLogicList;
			}

			if (logicalGroupKey == null)
			{
				return result;
			}

			return result.Where(v => v.LogicalGroupKey == logicalGroupKey);
		}

		private void AddMemberToCachedChildLogicByContainerList(ValueInfo child)
		{
			if (!(child is LogicInfo)) return;

			List<LogicInfo> result;
			if (!_childLogicByParentContainer.TryGetValue(child.LogicalParentContainerInfoId, out result))
			{
				result = new List<LogicInfo>();
				_childLogicByParentContainer.Add(child.LogicalParentContainerInfoId, result);
			}

			result.Add((LogicInfo)child);
		}

		public IEnumerable<FieldInfo> AllFields()
		{
			return this.Cache.AllFields;
		}
		public IEnumerable<FieldInfo> NonSystemFields
		{
			get { return this.Cache.NonSystemFields; }
		}
		public IEnumerable<FieldInfo> ImplicitNameResolutionContexts
		{
			get { return this.Cache.ImplicitResolutionContexts; }
		}
		

		#region AddNew

		// overridden to support defaulting the parent and loadsequence
		//
		internal FieldInfo AddNewField()
		{
			return AddNew<FieldInfo>(ContainerInfo, "Field");
		}
		
		/// <summary>
		/// Calls base.AddNew directly and skips the override below, so the parent-defaulting step
		/// does not run. A logic item is indexed under the given parent. The ordinal is Count - 1
		/// after the add, so the third item gets 2.
		/// </summary>
		public TChildInfoType AddNew<TChildInfoType>(ILogicalContainerInfo logicalParentContainer, String logicalGroupKey)
			where TChildInfoType : ValueInfo
		{
			var result = base.AddNew<TChildInfoType>();
			result.LogicalGroupKey = logicalGroupKey;
			result.LogicalParentContainerInfoId = logicalParentContainer.InfoId;
			if(result is LogicInfo)
			{
				AddMemberToCachedChildLogicByContainerList(result);
			}
			
			result.LoadSequence = this.ContainerInfo.Provider.GetNextValueLoadSeq();
			result.ElementOrdinal = Count - 1;
			ContainerInfo.AssignOrdinalValueInfo(result);
			return result;
		}

		public override TChildInfoType AddNew<TChildInfoType>()
		{
			var result = base.AddNew<TChildInfoType>();
			// Only an item whose parent id is still 0 gets this container as its parent and is
			// indexed. An item that already has a parent is not added to the logic index.
			if (result.LogicalParentContainerInfoId == default(int))
				// default parentContainerInfoId to infoId of our containerInfo.
			{
				result.LogicalParentContainerInfoId = ContainerInfo.InfoId;
				AddMemberToCachedChildLogicByContainerList(result);
			}

			result.LoadSequence = ContainerInfo.Provider.GetNextValueLoadSeq();
			result.ElementOrdinal = Count - 1;
			ContainerInfo.AssignOrdinalValueInfo(result);
			return result;
		}

		public ValueInfo GetByInfoId(int infoId)
		{
			return this.FirstOrDefault(info => info.InfoId == infoId);
		}

		internal IEnumerable<IValueInfo> GetChildElementsUnder(ILogicalContainerInfo logicalContainerInfo)
		{
			// Matches the logical parent with ==, not by InfoId.
			return this.Where(info=>info.LogicalParentContainer==logicalContainerInfo).Cast<IValueInfo>();
		}

		#endregion

	}
}
