/*
 * Holds three switches that steer XSD loading: whether anonymous complex types become entities,
 * whether fields bind to value lists, and whether constraints are created. They are set once in a
 * constructor, either passed in directly or copied from a schema endpoint's XML info.
 */
using IxbeLix.Repository.Infos;

namespace IxbeLix.Repository.SchemaOperations
{
	internal sealed class XsdLoaderSettings
	{
		public bool AnonymousComplexTypesAsEntities { get; private set; }
		public bool BindFieldsToValueLists { get; private set; }
		public bool CreateConstraints { get; private set; }

		public XsdLoaderSettings(bool anonymousComplexTypesAsEntities, bool bindFieldsToValueLists, bool createConstraints)
		{
			AnonymousComplexTypesAsEntities = anonymousComplexTypesAsEntities;
			BindFieldsToValueLists = bindFieldsToValueLists;
			CreateConstraints = createConstraints;
		}

		/// <summary>
		/// The info is dereferenced without a null check, so a null argument throws
		/// NullReferenceException.
		/// </summary>
		public XsdLoaderSettings(ISchemaEndPointXmlInfo schemaEndPointXmlInfo)
		{
			AnonymousComplexTypesAsEntities = schemaEndPointXmlInfo.CreateEntitiesForAnonymousComplexTypes;
			BindFieldsToValueLists = schemaEndPointXmlInfo.BindFieldsToValueLists;
			CreateConstraints = schemaEndPointXmlInfo.CreateConstraints;
		}
	}
}
