/*
 * Keeps, for one numbered execution ring of a container, three lists of value infos: values to
 * walk, values to execute and values for the agenda. Each list is an InfoCollection bound to its
 * ring, paired with a read-only wrapper that is built lazily and discarded whenever the list
 * changes, at which point the ring's matching _HasMembers flag is set to true. The lists exist
 * only after SetInfoProvider has stored the provider and called Initialize, because each
 * collection takes its provider from the parent ring. The CheckAddTo methods add a value only when
 * the list does not already hold it.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Vocabulary;
using IxbeLix.Repository;
using IxbeLix.Repository.Serialization;
using IxbeLix.Repository.Exceptions;
using IxbeLix.Repository.Data;
namespace IxbeLix.Repository.Infos
{
	/// <summary>
	/// Read-only face of the walk list, built over the list returned by ToReadOnlyList and exposed
	/// through IContainerExecutionRingInfoValuesToWalkCollection.
	/// </summary>
	internal class ReadOnlyContainerExecutionRingInfoValuesToWalkCollection : ReadOnlyInfoCollection<IValueInfo>, IContainerExecutionRingInfoValuesToWalkCollection
	{
		internal ReadOnlyContainerExecutionRingInfoValuesToWalkCollection(List<IValueInfo> inner)
		 : base(inner)
		{
		}
	}
	/// <summary>
	/// Mutable walk list owned by one ring; the constructor reads parentInfo.Provider, so the ring
	/// must already have its provider when this is created.
	/// </summary>
	internal class ContainerExecutionRingInfoValuesToWalkCollection : InfoCollection<ValueInfo, IValueInfo>
	{
		public ContainerExecutionRingInfo ContainerExecutionRingInfo { get; private set; }

		public ContainerExecutionRingInfoValuesToWalkCollection(ContainerExecutionRingInfo parentInfo)
		 : base(parentInfo.Provider)
		{
			this.ContainerExecutionRingInfo = parentInfo;
		}

		private ReadOnlyContainerExecutionRingInfoValuesToWalkCollection _readOnlyCopy = null;

		/// <summary>
		/// Builds the wrapper on first read and hands back the same instance until a change clears
		/// _readOnlyCopy; the next read then builds a new wrapper from ToReadOnlyList.
		/// </summary>
		public ReadOnlyContainerExecutionRingInfoValuesToWalkCollection ReadOnly
		{
			get
			{
				if (_readOnlyCopy == null)
				{
					_readOnlyCopy = new ReadOnlyContainerExecutionRingInfoValuesToWalkCollection(this.ToReadOnlyList());
				}
				return _readOnlyCopy;
			}
		}
		
		/// <summary>
		/// A change of any kind marks the ring as having walk members and drops the cached wrapper
		/// before the base handling runs. Nothing here sets the flag back to false.
		/// </summary>
		protected override void _onCollectionChanged(CollectionChangeEventArgs e)
		{
			this.ContainerExecutionRingInfo.ValuesToWalk_HasMembers = true;
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
	}
}

namespace IxbeLix.Repository.Infos
{
	/// <summary>
	/// Read-only face of the execute list, built the same way as the walk wrapper.
	/// </summary>
	internal class ReadOnlyContainerExecutionRingInfoValuesToExecuteCollection : ReadOnlyInfoCollection<IValueInfo>, IContainerExecutionRingInfoValuesToExecuteCollection
	{
		internal ReadOnlyContainerExecutionRingInfoValuesToExecuteCollection(List<IValueInfo> inner)
		 : base(inner)
		{
		}
	}
	/// <summary>
	/// Execute list owned by one ring; it follows the walk list's pattern but raises
	/// ValuesToExecute_HasMembers on change.
	/// </summary>
	internal class ContainerExecutionRingInfoValuesToExecuteCollection : InfoCollection<ValueInfo, IValueInfo>
	{
		public ContainerExecutionRingInfo ContainerExecutionRingInfo { get; private set; }

		public ContainerExecutionRingInfoValuesToExecuteCollection(ContainerExecutionRingInfo parentInfo)
		 : base(parentInfo.Provider)
		{
			this.ContainerExecutionRingInfo = parentInfo;
		}

		private ReadOnlyContainerExecutionRingInfoValuesToExecuteCollection _readOnlyCopy = null;

		public ReadOnlyContainerExecutionRingInfoValuesToExecuteCollection ReadOnly
		{
			get
			{
				if (_readOnlyCopy == null)
				{
					_readOnlyCopy = new ReadOnlyContainerExecutionRingInfoValuesToExecuteCollection(this.ToReadOnlyList());
				}
				return _readOnlyCopy;
			}
		}
		
		protected override void _onCollectionChanged(CollectionChangeEventArgs e)
		{
			this.ContainerExecutionRingInfo.ValuesToExecute_HasMembers = true;
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
	}
}

namespace IxbeLix.Repository.Infos
{
	internal class ReadOnlyContainerExecutionRingInfoValuesToAgendaCollection : ReadOnlyInfoCollection<IValueInfo>, IContainerExecutionRingInfoValuesToAgendaCollection
	{
		internal ReadOnlyContainerExecutionRingInfoValuesToAgendaCollection(List<IValueInfo> inner)
		 : base(inner)
		{
		}
	}
	/// <summary>
	/// Agenda list owned by one ring; it follows the walk list's pattern but raises
	/// ValuesToAgenda_HasMembers on change.
	/// </summary>
	internal class ContainerExecutionRingInfoValuesToAgendaCollection : InfoCollection<ValueInfo, IValueInfo>
	{
		public ContainerExecutionRingInfo ContainerExecutionRingInfo { get; private set; }

		public ContainerExecutionRingInfoValuesToAgendaCollection(ContainerExecutionRingInfo parentInfo)
		 : base(parentInfo.Provider)
		{
			this.ContainerExecutionRingInfo = parentInfo;
		}

		private ReadOnlyContainerExecutionRingInfoValuesToAgendaCollection _readOnlyCopy = null;

		public ReadOnlyContainerExecutionRingInfoValuesToAgendaCollection ReadOnly
		{
			get
			{
				if (_readOnlyCopy == null)
				{
					_readOnlyCopy = new ReadOnlyContainerExecutionRingInfoValuesToAgendaCollection(this.ToReadOnlyList());
				}
				return _readOnlyCopy;
			}
		}
		
		protected override void _onCollectionChanged(CollectionChangeEventArgs e)
		{
			this.ContainerExecutionRingInfo.ValuesToAgenda_HasMembers = true;
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
	}
}

namespace IxbeLix.Repository.Infos
{
	/// <summary>
	/// One ring of a container's execution: its number, its container and the three value lists.
	/// ToString gives text such as "Ring 5".
	/// </summary>
	internal class ContainerExecutionRingInfo : IRequiresInfoProvider, IInfo, Info, IContainerExecutionRingInfo
	{
		protected IRuleAppInfoProvider _provider;
		/// <summary>
		/// Each collection constructor reads Provider from this ring, so this must run after
		/// _provider is assigned.
		/// </summary>
		protected virtual void Initialize()
		{
			_valuesToWalk = new ContainerExecutionRingInfoValuesToWalkCollection(this);
			_valuesToExecute = new ContainerExecutionRingInfoValuesToExecuteCollection(this);
			_valuesToAgenda = new ContainerExecutionRingInfoValuesToAgendaCollection(this);
		}

		public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			
		}
		/// <summary>
		/// The provider is stored before Initialize runs; reversing the two steps would hand the
		/// new collections a null provider.
		/// </summary>
		void IRequiresInfoProvider.SetInfoProvider(IRuleAppInfoProvider provider)
		{
			_provider = provider;
			this.Initialize();
		}
		public IRuleAppInfoProvider Provider
		{
			get { return _provider; }
		}
		
		public int InfoId { get; set; }
		IContainerInfo IContainerExecutionRingInfo.Container
		{
			get { return this.Container; }
		}

		public int RingNumber { get; set; }

		public ContainerInfo Container { get; set; }

		/// <summary>
		/// Null until Initialize runs; ValuesToWalk and CheckAddToWalkList use it without a null
		/// check.
		/// </summary>
		private ContainerExecutionRingInfoValuesToWalkCollection _valuesToWalk = null;

		public ContainerExecutionRingInfoValuesToWalkCollection ValuesToWalk
		{
			get { return _valuesToWalk; }
		}

		/// <summary>
		/// Set to true by the walk collection on every change; it is a plain settable flag, not a
		/// count.
		/// </summary>
		public bool ValuesToWalk_HasMembers { get; set; }

		private ContainerExecutionRingInfoValuesToExecuteCollection _valuesToExecute = null;

		public ContainerExecutionRingInfoValuesToExecuteCollection ValuesToExecute
		{
			get { return _valuesToExecute; }
		}

		public bool ValuesToExecute_HasMembers { get; set; }

		private ContainerExecutionRingInfoValuesToAgendaCollection _valuesToAgenda = null;

		public ContainerExecutionRingInfoValuesToAgendaCollection ValuesToAgenda
		{
			get { return _valuesToAgenda; }
		}

		public bool ValuesToAgenda_HasMembers { get; set; }

		public override string ToString()
		{
			return "Ring " + this.RingNumber.ToString();
		}
		/// <summary>
		/// Scans the list with == before adding, so offering the same ValueInfo twice leaves one
		/// entry. The Add triggers _onCollectionChanged, which sets ValuesToExecute_HasMembers and
		/// drops the cached wrapper.
		/// </summary>
		internal void CheckAddToExecuteList(ValueInfo valueInfo)
		{
			if (!this.ValuesToExecute.Any(item => item == valueInfo))
			{
				this.ValuesToExecute.Add(valueInfo);
			}
		}

		/// <summary>
		/// Same duplicate check as CheckAddToExecuteList, applied to the agenda list.
		/// </summary>
		internal void CheckAddToAgendaList(ValueInfo valueInfo)
		{
			if (!this.ValuesToAgenda.Any(item => item == valueInfo))
			{
				this.ValuesToAgenda.Add(valueInfo);
			}
		}

		/// <summary>
		/// Same duplicate check as CheckAddToExecuteList, applied to the walk list.
		/// </summary>
		internal void CheckAddToWalkList(ValueInfo valueInfo)
		{
			if (!this.ValuesToWalk.Any(item => item == valueInfo))
			{
				this.ValuesToWalk.Add(valueInfo);
			}
		}
	}
}
