/*
 * Defines a rule action that runs a nested list of rule elements once per item of a collection
 * expression, with an optional filter expression and either a declared iterator variable or an
 * existing-variable expression as the iteration target. The expression properties and the child
 * list create themselves on first read and parent any assigned value to this instance. The element
 * takes part in the repository's tree operations: child-collection lookup, text search, difference
 * detection and refactoring. It also resolves names, where the declared iterator's name opens up
 * members of the collection field's entity type before lookup falls back to the parent's resolver.
 */
using System;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.Differences;
using IxbeLix.Repository.SchemaOperations;
using IxbeLix.Repository.Serialization;
using System.Xml.Serialization;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// Allows actions to be applied to elements that contain cardinality.
	/// </summary>
	[Serializable, XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public sealed class ForEachActionDef : RuleActionDef, IContainsRuleElements, INameResolver
	{
		/// <summary>
		/// Backing fields stay null until the matching property is first read or assigned; the
		/// getters below fill them on demand.
		/// </summary>
		private CalcDef _collection;
		private CalcDef _filter;
		private CalcDef _existingIteratorVariable;
		/// <summary>
		/// Unlike the other expression members this has no lazy getter, so null here means no
		/// iterator variable is declared.
		/// </summary>
		private DeclareVariableActionDef _declaredIteratorVariable;
		private RuleElementDefCollection _ruleElements;

		public ForEachActionDef() { }

		public ForEachActionDef(string name) : base(name) { }

		/// <summary>
		/// Optional local variable which will contain the collection item that is currently being enumerated.
		/// When specified, this variable becomes the primary expression context for the ForEach.
		/// </summary>
		/// <remarks>
		/// These variables are only in the context of the ForEach rule element.
		/// </remarks>
		public DeclareVariableActionDef DeclaredIteratorVariable
		{
			get => _declaredIteratorVariable;
			set
            {
				// Clearing to null detaches the previously held variable from this parent; a
				// non-null value is then parented to this element.
				if (value == null)
					_declaredIteratorVariable?.SetParent(null);
				_declaredIteratorVariable = value;
				value?.SetParent(this);
            }
		}

		public CalcDef ExistingIteratorVariable
		{
			// Lazy creation means readers such as ContainsText and FindModifiedDifferences can
			// read FormulaText without null checks.
			get => _existingIteratorVariable ?? (_existingIteratorVariable = new CalcDef(this));
			set
			{
				_existingIteratorVariable = value;
				_existingIteratorVariable?.SetParent(this);
			}
		}

		public CalcDef Collection
		{
			get => _collection ?? (_collection = new CalcDef(this));
			set
			{
				_collection = value;
				_collection?.SetParent(this);
			}
		}

		public CalcDef Filter
		{
			get => _filter ?? (_filter = new CalcDef(this));
			set
			{
				_filter = value;
				_filter?.SetParent(this);
			}
		}

		public RuleElementDefCollection RuleElements
		{
			get => _ruleElements ?? (_ruleElements = new RuleElementDefCollection(this));
			set
            {
				_ruleElements = value;
				if (_ruleElements == null)
					return;
				// Assigns this element as the item parent of an assigned collection; a null
				// assignment leaves the field null until the next read recreates an empty
				// collection.
				_ruleElements._itemParent = this;
			}
		}

		/// <summary>
		/// Outside any rule set the action is always allowed; inside one it is rejected only when
		/// that rule set is optimized or equivalence-restricted.
		/// </summary>
		public override bool IsAllowedInParentContext => ThisRuleSet == null || !ThisRuleSet.IsOptimizedOrEquivRestrictedRuleSet;

		public override RuleActionType RuleActionType => RuleActionType.ForEach;

		[XmlIgnore]
		public override string AuthoringElementTypeName => Strings.For_Each;

		[XmlIgnore]
		public override string AuthoringContextName
		{
			get
			{
				// A declared variable's name takes precedence over the existing-variable
				// expression; blank parts fall back to placeholders. For example, with an iterator
				// named item and an empty collection formula, the result is the For_Each text,
				// then item, then the In text, then the collection placeholder.
				if (AuthoringUseNameForElementTreeName)
					return Name;

				// notice that collection is more general or "deeper" thath the iterator variable, so it should be dropped from 
				//left longest context side... there are other nodes in the tree below us to indicate iteration, so we should be concise.
				var collectionText = Collection.FormulaText;
				if (string.IsNullOrWhiteSpace(collectionText))
					collectionText = "<collection>";

				var iteratorText = 
					DeclaredIteratorVariable == null ? ExistingIteratorVariable.FormulaText : DeclaredIteratorVariable.Name;
				if (string.IsNullOrWhiteSpace(iteratorText))
					iteratorText = "<variable>";
				return $"{Strings.For_Each} {iteratorText} {Strings.In} {collectionText}";
			}
		}
		
		public override RuleRepositoryDefCollection GetChildCollection(Type collectionMemberType)
		{
			// Any RuleElementDef type or subclass maps to the single child list; every other
			// member type throws.
			if (ReflectionUtils.IsOrIsSubclassOf(typeof(RuleElementDef), collectionMemberType))
				return RuleElements;
			throw new ApplicationException("Unsupported type: " + collectionMemberType.Name);
		}

		public override RuleRepositoryDefCollection[] GetAllChildCollections()
		{
			return new[] {RuleElements};
		}

		public override RuleRepositoryDefBase[] GetAllRootItems()
		{
			// When a variable is declared, it becomes the only root item; otherwise the base rule
			// decides.
			if (DeclaredIteratorVariable == null)
				return base.GetAllRootItems();
			return new RuleRepositoryDefBase[] {DeclaredIteratorVariable};
		}

		[XmlIgnore]
		public override RuleRepositoryDefCollection ParentCollection
		{
			get
			{
				// Returns the parent's RuleElementDef collection, which is the list this element
				// belongs to; an unparented element throws instead.
				if (Parent == null)
					throw new RuleException("Parent has not been set for '" + Name + "'");
				return Parent.GetChildCollection(typeof (RuleElementDef));
			}
		}

		public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren)
		{
			var foundOn = base.ContainsText(searchMode, searchText, recurseIntoChildren);

			// Matching is a case-insensitive substring test on the three expressions. A hit adds
			// the Expressions flag to whatever the base search found.
			if ((searchMode & RuleTextSearchContext.Expressions) == RuleTextSearchContext.Expressions)
			{
				if (ExistingIteratorVariable.FormulaText.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0 ||
					Collection.FormulaText.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0 ||
					Filter.FormulaText.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0)
					foundOn |= RuleTextSearchContext.Expressions;
			}

			if (!recurseIntoChildren)
				return foundOn;

			// Children are always searched with recursion on, so one top-level request covers the
			// whole subtree.
			foreach (RuleElementDef rule in RuleElements)
				foundOn |= rule.ContainsText(searchMode, searchText, true);
			return foundOn;
		}

		protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
		{
			// The cast assumes the edited definition is the same type. A message is added for each
			// differing expression, and the method returns true if any differ.
			var editedForEach = (ForEachActionDef)editedDef;
			var modified = false;

			if (ExistingIteratorVariable.FormulaText != editedForEach.ExistingIteratorVariable.FormulaText)
			{
				AddStandardChangeMessage(messages, "iterator variable", ExistingIteratorVariable.FormulaText, editedForEach.ExistingIteratorVariable.FormulaText);
				modified = true;
			}

			if (Collection.FormulaText != editedForEach.Collection.FormulaText)
			{
				AddStandardChangeMessage(messages, "collection", Collection.FormulaText, editedForEach.Collection.FormulaText);
				modified = true;
			}

			if (Filter.FormulaText != editedForEach.Filter.FormulaText)
			{
				AddStandardChangeMessage(messages, "filter", Filter.FormulaText, editedForEach.Filter.FormulaText);
				modified = true;
			}

			// For the declared variable, only its presence is compared here, reported as True or
			// False text; its contents are not compared.
			if ((DeclaredIteratorVariable == null) != (editedForEach.DeclaredIteratorVariable == null))
			{
				AddStandardChangeMessage(messages, "declare iterator variable", (DeclaredIteratorVariable != null).ToString(), (editedForEach.DeclaredIteratorVariable != null).ToString());
				modified = true;
			}
			return modified;
		}

		internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
		{
			// Expression text is rewritten first, then the refactor is passed on to each child
			// element in list order.
			ChangeCalcExpressionAsNeeded(ExistingIteratorVariable, e);
			ChangeCalcExpressionAsNeeded(Collection, e);
			ChangeCalcExpressionAsNeeded(Filter, e);
			for (var i = 0; i < RuleElements.Count; i++)
				RuleElements[i].HandleRuleRefactor(e);
		}

		RuleRepositoryDefBase INameResolver.FindDef(string[] names, int startIndex)
		{
			// Returns null for a null or empty name path, or when startIndex is past its end.
			if (names == null || names.Length == 0 || startIndex >= names.Length)
				return null;
			// For declared iterators, expose the member properties and methods of the values.
			if (DeclaredIteratorVariable != null && DeclaredIteratorVariable.Name.Equals(names[startIndex], StringComparison.Ordinal))
			{
				// If it's the last name we're matching, return the variable.
				if (startIndex == names.Length - 1)
					return DeclaredIteratorVariable;
				// For example, names {"item","Amount"} with startIndex 0 and a declared iterator
				// named item: the collection formula is resolved to a FieldDef, its entity is
				// fetched, and that entity resolves "Amount" from index 1.
				var ruleApp = ThisRuleApp;
				if (ruleApp != null)
				{
					// Reads the backing field rather than the Collection property, so resolving a
					// name never creates an empty collection expression.
					if (!string.IsNullOrWhiteSpace(this._collection?.FormulaText))
					{
						var collectionDef = Parent?.FindDef(this._collection.FormulaText) as FieldDef;
						if (!string.IsNullOrWhiteSpace(collectionDef?.DataTypeEntityName))
						{
							var entity = ruleApp.Entities[collectionDef.DataTypeEntityName];
							// If the entity resolver yields null, null is returned directly, with
							// no fallback to the parent.
							return
								((INameResolver) entity)
								?.FindDef(names, startIndex + 1);
						}
					}
				}
			}
			// Reached when the first name is not the declared iterator, or when the app,
			// collection field or entity type name is missing; lookup then restarts at the same
			// index in the parent's resolver.
			return Parent?.GetNameResolver()?.FindDef(names, startIndex);
		}
	}
}
