/*
 * Wraps a definition with its context and builds a dotted path relative to that context, which
 * serves both as the display text and as the sort key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using IxbeLix.Repository;
using IxbeLix.Repository.RuleElements;

namespace IxbeLix.Repository.Utilities
{
	/// <summary>
	/// Represents a <typeparamref name="TDef"/> in a some container list, e.g. <see cref="DecisionListItem"/> extends this where TDef is <see cref="DecisionDef"/>.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never), DebuggerDisplay("{Path}")]
	public class DefListItem<TDef, TListItem> : IComparable, IComparable<TListItem>
		where TDef : RuleRepositoryDefBase
		where TListItem : DefListItem<TDef, TListItem>
	{
		public string Path { get; private set; }
		public TDef Def { get; private set; }
		public RuleRepositoryDefBase Context { get; private set; }
		public RuleSetDef RuleContext { get; private set; }
		public IList<RuleRepositoryDefBase> PathElements { get; private set; }

		protected DefListItem(TDef def, RuleRepositoryDefBase context, RuleSetDef ruleContext, IEnumerable<RuleRepositoryDefBase> fullPathElements)
		{
			Context = context;
			RuleContext = ruleContext;
			Def = def;
			List<RuleRepositoryDefBase> pathElements;
			// Def, Context and RuleContext are assigned first because CreateRelativePath reads all
			// three.
			Path = CreateRelativePath(fullPathElements, out pathElements);
			PathElements = pathElements;
		}

		public int CompareTo(TListItem other)
		{
			// A null other sorts before this item; otherwise paths are compared
			// culture-sensitively through Comparer.Default.
			return other == null ? 1 : Comparer.Default.Compare(Path, other.Path);
		}

		public int CompareTo(object obj)
		{
			// An object that is not a TListItem is treated as null, so the result is 1.
			return CompareTo(obj as TListItem);
		}

		public override string ToString()
		{
			return Path;
		}

		/// <summary>
		/// Variable declarations and rule set parameters use their bare name, and PathElements
		/// keeps the full list. Otherwise the path is cut after Context, then cut after RuleContext
		/// unless RuleContext is Def, and a leading RuleApplicationDef is dropped. For example,
		/// [App, E, R, X] with Context E and RuleContext R gives 'X'.
		/// </summary>
		private string CreateRelativePath(IEnumerable<RuleRepositoryDefBase> fullPathElements, out List<RuleRepositoryDefBase> pathElements)
		{
			pathElements = new List<RuleRepositoryDefBase>(fullPathElements);

			if (Def is DeclareVariableActionDef || Def is RuleSetParameterDef)
				return Def.Name;

			if (pathElements.Count > 1)
				for (int index = 0; index < pathElements.Count; ++index)
					if (ReferenceEquals(pathElements[index], Context))
					{
						pathElements.RemoveRange(0, index + 1);
						break;
					}

			if (RuleContext != null && pathElements.Count > 1 && !ReferenceEquals(RuleContext, Def))
				for (int index = 0; index < pathElements.Count; ++index)
					if (ReferenceEquals(pathElements[index], RuleContext))
					{
						pathElements.RemoveRange(0, index + 1);
						break;
					}

			if (pathElements.Count > 0 &&
				pathElements[0] is RuleApplicationDef)
				pathElements.RemoveAt(0);

			return string.Join(".", pathElements.Select(element => element.Name));
		}
	}
}
