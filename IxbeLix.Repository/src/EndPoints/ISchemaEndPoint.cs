/*
 * Contract shared by schema endpoints. Of its members, only SchemaIsActivated can be set; the
 * others expose identity, the owning rule application, entity definitions and flags for circular
 * references and enumeration fields.
 */
using IxbeLix.Repository;
using System;
using System.ComponentModel;

namespace IxbeLix.Repository.EndPoints
{
    public interface ISchemaEndPoint
    {
        bool SchemaIsActivated { get; set; }
        EntityDefsInfo EntityDefsInfo { get; }
        RuleApplicationDef ThisRuleApp { get; }
        string Name { get; }
        Guid Guid { get; }
        /// <summary>
        /// EditorBrowsableState.Never hides this member from IntelliSense, but it can still be
        /// called.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        bool SupportCircularReferences { get; }
        bool BindEnumerationFieldsToValueLists { get; }
        bool CreateConstraintsForEnumerationFields { get; }
    }
}
