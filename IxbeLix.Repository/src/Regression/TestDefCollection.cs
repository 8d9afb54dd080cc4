/*
 * Holds the tests of a suite and keeps each test's Container pointing at the collection's own
 * container. Setting Container reassigns it on every existing test, and a test added without a
 * container inherits the current one. Equivalence with another collection is checked item by item
 * in order.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;
using IxbeLix.Repository.Regression;

namespace IxbeLix.Repository.Regression
{
	[DebuggerDisplay("{GetType().Name}: Count = {Count}")]
	[XmlTypeAttribute(Namespace="http://www.ixbelix.com/XmlSchema/Schema/Regression")]
	public sealed class TestDefCollection
	: DefCollectionBase<TestDef>
	{
		[XmlIgnore]
		public override IxbeLix.Repository.Regression.IDef Container
		{
			get { return this._container; }
			set
			{
				// Overwrites the container on every current item, including items that already had
				// one.
				this._container = value;
				foreach (TestDef item in this)
					item.Container = value;
			}
		}

		protected override TestDef GetNullReturnValue()
		{
			return null;
		}

		protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// Only Add notifications are handled. A test that already has a container keeps it.
			if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
			{
				foreach (TestDef item in e.NewItems)
				{
					if (item.Container == null)
						item.Container = this.Container;
				}
			}
			base.OnCollectionChanged(e);
		}

		internal bool IsEquivalentTo(TestDefCollection def)
		{
			// Comparison is positional, so reordered tests are not equivalent, and different
			// counts are never equivalent.
			if (this.Items.Count == def.Items.Count)
			{
				var first = this.Items.ToArray();
				var count = this.Items.Count;
				var second = def.Items.ToArray();

				for (var i = 0; i < count; i++)
				{
					if (first[i].IsEquivalentTo(second[i]) == false)
						return false;
				}
				return true;
			}
			return false;
		}
	}
}
