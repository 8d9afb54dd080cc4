/*
 * Holds one container's captured data during session state deserialization: its schema, its load
 * sequences, its field values and any collection members collected so far. The Container is set
 * once the schema creates it. Collection members are first gathered by field with
 * CollectCollectionMemberReference and then handed to the schema by AssignCollectionMembers, which
 * therefore needs Container to be set first.
 */
using System.Runtime.Serialization.Formatters.Binary;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.State;

namespace IxbeLix.Runtime.Engine.State.Serialization.RuleSessionState
{
	/// <summary>
	/// Used as a capture mechanism during session state deserialization.
	/// </summary>
	internal sealed class StateContainerData
	{
		#region Fields

		private readonly ContainerSchema_v11 _schema;
		private readonly uint _loadSequence;
		private readonly uint _typeLoadSequence;
		private readonly object[] _values;
		/// <summary>
		/// One slot per field value, each holding that field's collection members by position, or
		/// null if the field has none.
		/// </summary>
		private readonly StateContainerData[][] _collections;
		private StateContainer _container;

		#endregion

		#region Ctor

		public StateContainerData(ContainerSchema_v11 schema, uint loadSequence, uint typeLoadSequence, object[] values)
		{
			_schema = schema;
			_container = null;
			_loadSequence = loadSequence;
			_typeLoadSequence = typeLoadSequence;
			_values = values;
			_collections = new StateContainerData[values.Length][];
		}

		#endregion

		#region Properties

		public ContainerSchema_v11 Schema => _schema;
		public uint LoadSequence => _loadSequence;
		public uint TypeLoadSequence => _typeLoadSequence;
		public object[] Values => _values;
		public bool IsCreated => _container != null;
		public StateContainer Container
		{
			get { return _container; }
			set { _container = value; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// For collection member assignment after the container has been created.
		/// </summary>
		public void CollectCollectionMemberReference(int fieldIndex, int collectionIndex, int collectionSize, StateContainerData child)
		{
			var collectionValues = _collections[fieldIndex];
			if(collectionValues == null)
				_collections[fieldIndex] = collectionValues = new StateContainerData[collectionSize];
			collectionValues[collectionIndex] = child;
		}

		/// <summary>
		/// Responsible for setting all references at the end of deserialization state.
		/// </summary>
		public void AssignCollectionMembers(DependencyScope scope, long frameId, IValueStack stack)
		{
			// Fields with no collected members are skipped; the rest are assigned to the
			// already-created _container.
			for(var index = 0; index < _collections.Length; index++)
			{
				if(_collections[index] != null)
					_schema.AssignCollectionMembers(_container, index, _collections[index], scope, frameId, stack);
			}
		}

		#endregion
	}
}
