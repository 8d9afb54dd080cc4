/*
 * Detects a StateContainer that is reached again while a container hierarchy is serialized.
 * Callers are expected to Add each container they visit and check fields through ValidateField.
 * Reaching a container that is still in the set throws a RuleException. When duplicate rendering
 * is allowed, Remove takes containers out again, so if Add and Remove are paired around each visit
 * only containers still being visited count, and only cycles fail. Otherwise containers stay in
 * the set, so any second reference anywhere in the hierarchy fails.
 */
using System.Collections.Generic;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime.Engine.State.Serialization
{
	internal class StateContainerSerializationValidator
	{
		private readonly bool _allowDupInstances;
		private readonly StateContainer _rootContainer;
		private readonly HashSet<StateContainer> _circularReferenceCheck = new HashSet<StateContainer>();

		public StateContainerSerializationValidator(StateContainer rootContainer)
		{
			_allowDupInstances = rootContainer.ContainerInfo.SchemaEndPointXmlInfo.AllowDuplicateEntityRenderingOnWriteXml;
			_rootContainer = rootContainer;
		}

		public void ValidateField(IFieldInfo fieldInfo, StateContainer container)
		{
			// Containers not yet in the set pass silently.
			if (!_circularReferenceCheck.Contains(container))
				return;

			if (_allowDupInstances)
				throw new RuleException($"Unable to serialize a circular reference on StateContainer '{container.ContainerInfo.SourceDefInfo.FullName}' from Field '{fieldInfo.FullName}'.");

			// if not serializing rule data back, then throw exception that circular references
			// are not allowed
			throw new RuleException($"Entity '{container.ContainerInfo.SourceDefInfo.FullName}' is referenced more than once in this '{_rootContainer.ContainerInfo.SourceDefInfo.FullName}' hierarchy.");
		}

		public void Add(StateContainer container)
		{
			_circularReferenceCheck.Add(container);
		}

		/// <summary>
		/// Does nothing unless duplicates are allowed, so in the strict mode every container added
		/// stays recorded until this validator is discarded.
		/// </summary>
		public void Remove(StateContainer container)
		{
			if (!_allowDupInstances)
				return;

			_circularReferenceCheck.Remove(container);
		}
	}
}
