/*
 * Classifies what a value is: a primitive, a container, a collection, a table, a query, an XML
 * document or an accessor. Unknown and Null are also among the cases.
 */
#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
  enum ValueClass
  {
    Primitive,
    EntityContainer,
    ComplexFieldContainer,
    ComplexCollectionMemberContainer,
    DataCollection,
    DataCollectionMember,
    IndependentRuleset,
    Unknown,
    Null,
    Collection,
    ContextContainer,
    Table,
    Query,
    XmlDocument,
    EnumerableObjectAccessor,
    NamedValueAccessor,
    DecisionContainer,
  }
}
#pragma warning restore 1591
