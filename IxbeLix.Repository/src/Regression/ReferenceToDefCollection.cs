using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml.Serialization;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository.Serialization.XmlSerializerApi;

namespace IxbeLix.Repository.Regression
{
	/// <summary>
	/// Implements a collection of <see cref="ReferenceToDef"/> objects.
	/// Note that colletion classes don't have freestanding representations inside of reg xml, so no XmlElementAttribute usages are necessary.  The collection is composed of the XmlElementAttribute usages for the containing (parent) Defs.
	/// </summary>
	[DebuggerDisplay("{GetType().Name}: Count = {Count}")]
	[XmlTypeAttribute(Namespace = XmlNamespaceSettings.RegressionSchemaNS)]
	public sealed class ReferenceToDefCollection : DefCollectionBase<ReferenceToDef>
	{
		#region Properties
		/// <summary>
		/// Gets or sets the container (parent) def to whom this collection belongs.
		/// </summary>
		/// <value>The container.</value>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		[XmlIgnore]
		public override IDef Container
		{
			get { return base.Container; }
			set
			{
				// Before the container changes, every referenced def is resolved and given the
				// new container value.
				TestSuiteDef testSuiteDef = GetAncestor<TestSuiteDef>();
				if (testSuiteDef != null)
				{
					foreach (ReferenceToDef referenceToDef in this)
					{
						IDef referencedDef = referenceToDef.EnsureReferencedDef(testSuiteDef);
						referencedDef.Container = value;
					}
				}
				base.Container = value;
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Returns what should be a null-like return value for the item type when a non-match is found.
		/// </summary>
		/// <returns>The null return value.</returns>
		protected override ReferenceToDef GetNullReturnValue() { return null; }

		/// <summary>
		/// For backward compatibility, adds an IdentifiedDefBase or ReferenceToDef to the collection.
		/// </summary>
		/// <param name="child">The child.</param>
		public void Add(IDef child)
		{
			// Plain defs are wrapped in a new reference, and their container is set to this
			// collection's container.
			if (child is ReferenceToDef == true)
				base.Add(child as ReferenceToDef);
			else
			{
				base.Add(new ReferenceToDef(child));
				child.Container = Container;
			}
		}
		
		/// <summary>
		/// Gets the ReferenceToDef object having the given child GUID.
		/// </summary>
		/// <param name="referencedId">The child GUID.</param>
		/// <returns></returns>
		public ReferenceToDef GetByReferencedId(Guid referencedId)
		{
			Int32 idx = IndexOfReferencedId(referencedId);
			if (idx == -1)
				return null;
			return base[idx];
		}

		/// <summary>
		/// Removes ReferenceToDef objects referencing the given child GUID.
		/// </summary>
		/// <param name="referencedId">The child GUID.</param>
		public void RemoveByReferencedId(Guid referencedId)
		{
			// Removes every reference with that id, rescanning from the start after each removal,
			// so duplicates are all cleared.
			while ((IndexOfReferencedId(referencedId)) != -1)
				RemoveAt((IndexOfReferencedId(referencedId)));
		}

		/// <summary>
		/// Gets the index of the ReferenceToDef object having the given child GUID.
		/// </summary>
		/// <param name="guid">The child GUID.</param>
		/// <returns></returns>
		public Int32 IndexOfReferencedId(Guid guid)
		{
			for (Int32 i = 0; i < Count; i++)
				if (this[i].ReferencedDefId == guid)
					return i;
			return -1;
		}

		/// <summary>
		/// For backward compatibility, removes a ReferenceToDef or IdentifiedDefBase to the collection.
		/// </summary>
		/// <param name="child">The child.</param>
		public void Remove(IDef child)
		{
			if (child is ReferenceToDef == true)
				RemoveByReferencedId(((ReferenceToDef)child).ReferencedDefId);
		   else
				RemoveByReferencedId(new ReferenceToDef(child).ReferencedDefId);
		}

		public Boolean ContainsDisplayName(String name)
		{
			foreach (ReferenceToDef referenceToDef in this)
				if (referenceToDef.DisplayName == name)
					return true;
			return false;
		}

		/// <summary>
		/// Picks the first name of the form root plus a number, starting at 1, that is unused here
		/// and anywhere in the suite. For example, "Test1" and "Test2" being taken gives "Test3".
		/// </summary>
		public String GetNextDisplayName(TestSuiteDef testSuiteDef, String root)
		{
			List<Object> nameInTestSuite = new List<Object>
			{
				testSuiteDef.DisplayName,
				testSuiteDef.RootTestsFolder.DisplayName
			};
			GetNamesInSuite(nameInTestSuite, testSuiteDef.RootTestsFolder);
			nameInTestSuite.Add(testSuiteDef.RootDataFolder.DisplayName);
			GetNamesInSuite(nameInTestSuite, testSuiteDef.RootDataFolder);

			Int32 number = 1;
			String nextName = String.Format("{0}{1}", root, number);
			while (ContainsDisplayName(nextName) || nameInTestSuite.Contains(nextName))
			{
				number++;
				nextName = String.Format("{0}{1}", root, number);
			}
			return nextName;
		}
		
		private static void GetNamesInSuite(IList namesInTestSuite, FolderDef rootTestsFolder)
		{
			// Only folders are walked further down; tests and data states add just their own
			// names.
			foreach (ReferenceToDef def in rootTestsFolder.Members)
			{
				if (def.IsFolderDef)
				{
					namesInTestSuite.Add(def.DisplayName);
					GetNamesInSuite(namesInTestSuite, def.ReferencedDef as FolderDef);
				}
				else if (def.IsTestDef)
					namesInTestSuite.Add(def.DisplayName);
				else if (def.IsDataStateDef)
					namesInTestSuite.Add(def.DisplayName);
			}
		}

		/// <summary>
		/// Trailing digits are stripped and numbering restarts at 1, so "Case7" yields "Case1" if
		/// that name is free. A name made only of digits gives a bare number.
		/// </summary>
		public String GetNextDisplayName(String name)
		{
			Int32 endOfNamePart = name.Length;

			foreach (Char c in name.Reverse())
			{
				if (Char.IsNumber(c))
					endOfNamePart--;
				else
					break;
			}

			String nameRoot = name.Substring(0, endOfNamePart);
			Int32 number = 1;
			String nextName;
			do
			{
				nextName = nameRoot + number++;
			}
			while (ContainsDisplayName(nextName));

			return nextName;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ReferenceToDefCollection"/> class.
		/// </summary>
		public ReferenceToDefCollection()
			: base() { }
		#endregion
	}
}
