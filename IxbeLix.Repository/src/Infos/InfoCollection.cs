/*
 * Base for typed lists of infos that come from one IRuleAppInfoProvider. AddNew asks the provider
 * for a new info, lets the optional foreign-key callback link it to its owner, and then stores it
 * through Add. Add raises the change hook, which subclasses override through OnCollectionChanged
 * to react to additions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Vocabulary;

namespace IxbeLix.Repository.Infos
{
	internal abstract class InfoCollection<TInfo, TInfoInterface> : IEnumerable<TInfo>
		where TInfo : class, TInfoInterface
		where TInfoInterface : IInfo
	{
		private readonly IRuleAppInfoProvider _provider;
		private readonly Action<TInfo> _assignForeignKey;
		protected readonly List<TInfo> _membersList;

		protected InfoCollection(IRuleAppInfoProvider provider, Action<TInfo> assignForeignKey = null)
		{
			_provider = provider;
			_assignForeignKey = assignForeignKey;
			_membersList = new List<TInfo>();
		}

		public List<TInfoInterface> ToReadOnlyList()
		{
			// Builds a new list on each call, so members added later do not appear in a list
			// already returned.
			return _membersList.Select(info => (TInfoInterface)info).ToList();
		}

		public TInfo GetMember(Expression<Func<TInfo, bool>> predicate)
		{
			return _membersList.AsQueryable().FirstOrDefault(predicate);
		}
		
		public int Count
		{
			get { return _membersList.Count; }
		}

		public virtual void Add(TInfo member)
		{
			_membersList.Add(member);
			// Adds made through AddRange and AddNew also pass through here and report
			// CollectionChangeAction.Add for the member.
			_onCollectionChanged(new CollectionChangeEventArgs(CollectionChangeAction.Add, member));
		}

		public virtual void AddRange(IEnumerable<TInfo> members)
		{
			foreach (var member in members)
			{
				this.Add(member);
			}
		}

		public virtual TChildInfoType AddNew<TChildInfoType>()
			where TChildInfoType : class, TInfo
		{
			var newInfo = _provider.NewInfo<TChildInfoType>();
			// The foreign key is set before Add, so change handlers already see the info linked to
			// its owner.
			if (_assignForeignKey != null)
				_assignForeignKey(newInfo);
			Add(newInfo);
			return newInfo;
		}

		public virtual TInfo AddNew()
		{
			return AddNew<TInfo>();
		}

		protected virtual void _onCollectionChanged(CollectionChangeEventArgs e)
		{
			OnCollectionChanged(e);
		}

		protected virtual void OnCollectionChanged(CollectionChangeEventArgs e)
		{
			
		}

		#region IEnumerable Interface

		IEnumerator<TInfo> IEnumerable<TInfo>.GetEnumerator()
		{
			return _membersList.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _membersList.GetEnumerator();
		}

		#endregion
	}
}
