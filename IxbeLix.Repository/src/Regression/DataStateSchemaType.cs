/*
 * Schema kinds of a data state. XML serialization ignores IndependentRuleSet, and any use of it in
 * code fails to compile.
 */
using System;
using System.Xml.Serialization;

namespace IxbeLix.Repository.Regression
{
    public enum DataStateSchemaType
    {
        Single,
        Heterogeneous,
        [XmlIgnore]
        [Obsolete("Independent Rule Sets are no longer supported.", true)]
        IndependentRuleSet
    }
}
