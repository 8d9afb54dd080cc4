/*
 * Describes a collection data type in the rule element tree, whose behaviour mostly follows its
 * member data type. New instances get the Collection value class. Building, build-error ownership
 * and the check on which items may be added are all handed on to MemberDataType, while build-error
 * names stay with the collection itself. Assignment is accepted from this same info, or from
 * another collection of primitives when this one maps to a primitive collection.
 */
using System;

using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// A collection that exists within the Rule Element Tree.
    /// </summary>
    internal class CollectionInfo : DataTypeInfo, ICollectionInfo, IInitializeNewInfo, IBuildableInfo, IBuildErrorOwner
    {
        protected override void Initialize()
        {
            base.Initialize();
        }
        public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            base.AppendInfoUsages(infoUsageTable);
        }

        IDataTypeInfo ICollectionInfo.MemberDataType
        {
            get { return this.MemberDataType; }
        }

        public DataTypeInfo MemberDataType { get; set; }
        public bool MapsToPrimitiveCollection { get; set; }

        void IInitializeNewInfo.InitializeNewInfo(IRuleAppInfoProvider ruleAppInfoProvider)
        {
            this.ValueClass = ValueClass.Collection;
        }

        /// <summary>
        /// Build errors are filed under the member type's def when that type can own errors;
        /// otherwise Guid.Empty is returned.
        /// </summary>
        Guid IBuildErrorOwner.GetBuildErrorOwnerDefGuid()
        {
            if (this.MemberDataType is IBuildErrorOwner)
                return ((IBuildErrorOwner)this.MemberDataType).GetBuildErrorOwnerDefGuid();

            return Guid.Empty;
        }

        string IBuildErrorOwner.GetBuildErrorOwnerFullName()
        {
            return this.FullName;
        }

        string IBuildErrorOwner.GetBuildErrorOwnerLocalName()
        {
            return this.Name;
        }

        /// <summary>
        /// Asks the engine to build the member type within the current task frame; a member type
        /// that isn't buildable leaves nothing to do.
        /// </summary>
        void IBuildableInfo.Build(BuildEngine engine, BuildTaskFrame currentTaskFrame)
        {
            if (this.MemberDataType is IBuildableInfo)
                engine.BuildInfo(currentTaskFrame, (IBuildableInfo)this.MemberDataType);
        }

        public override bool IsCollection
        {
            get { return true; }
        }

        public override bool SupportsAssignmentFrom(DataTypeInfo info)
        {
            if (info == this) // same type is fine
                return true;

            // Example: if this collection maps to a primitive collection and info is a collection
            // whose member type is primitive, assignment succeeds. If this collection is not
            // primitive-mapped, any other collection falls through to false.
            if (MapsToPrimitiveCollection && info.IsCollection)
            {
                var infoCollection = info.ToCollectionInfo();
                if (infoCollection.MapsToPrimitiveCollection) return true;
                if (infoCollection.MemberDataType.IsPrimitive) return true;
            }

            return false;
        }

        /// <summary>
        /// Delegates to the member type's assignment rule, so MemberDataType must be set before
        /// this is called.
        /// </summary>
        public bool SupportsAddingMembersOfType(DataTypeInfo info)
        {
            return this.MemberDataType.SupportsAssignmentFrom(info);
        }

        protected override bool TryGetIxbeLixDataType(out IxbeLix.Runtime.Engine.State.Serialization.RuleSessionState.IxbeLixDataType ixbeLixDataType)
        {
            // Saved state holds a collection as the load sequences of its members.
            ixbeLixDataType = IxbeLix.Runtime.Engine.State.Serialization.RuleSessionState.IxbeLixDataType.CONTAINER;
            return true;
        }
    }
}
