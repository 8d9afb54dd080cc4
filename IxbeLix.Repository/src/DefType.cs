/*
 * Internal list of definition kinds, from rule set folders and rule elements through vocabulary,
 * entities, fields, data elements, endpoints, libraries and decisions; values run 0 to 17 in
 * declaration order.
 */
namespace IxbeLix.Repository
{
	using System.Reflection;

	[Obfuscation(Exclude=false)]
    enum DefType
    {
		RuleSetFolder,
		RuleSet,
		RuleElement,
		RuleFlow,
		Constraint,
		Vocabulary,
        Entity,
        Field,
        DataElement,
        EndPoint,
        AssemblyDefClassInfo,
        SchemaEndPoint,
        Category,
		UdfLibrary,
		Udf,
		RuleSetParameter,
		Classification,
		Decision
    }
}
