/*
 * Holds an XsdModelGroup together with the StateContainer it belongs to, as one immutable pair of
 * public readonly fields.
 */
using IxbeLix.Repository.SchemaOperations.XsdSerializationDirectives;

namespace IxbeLix.Runtime.Engine.State.Serialization.Xml
{
	internal sealed class ModelGroupStateContainer
	{
		public readonly XsdModelGroup ModelGroup;
		public readonly StateContainer Container;

		public ModelGroupStateContainer(XsdModelGroup modelGroup, StateContainer container)
		{
			ModelGroup = modelGroup;
			Container = container;
		}
	}
}
