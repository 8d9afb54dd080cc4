/*
 * Defines the argument objects passed with rule-repository refactor notifications, and each
 * concrete class reports which RuleRefactorType it stands for. Most hold the def or names
 * involved, and the rename arguments capture the old name when they are built. The two collection
 * classes gather lower-cased names with their owning Guids so that clashes can be found. Chained
 * arguments form a singly linked list that callers build through Chain.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Serialization;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Lexicon;
using IxbeLix.Repository.Vocabulary;

namespace IxbeLix.Repository
{
	[XmlType(Namespace = "http://www.rules.example/XmlSchema/Schema")]
	internal abstract class ChainedRefactorEventArgs<T> : RuleRefactorEventArgs where T : ChainedRefactorEventArgs<T>
	{
		/// <summary>
		/// Link to the next arguments in the chain, or null at the tail.
		/// </summary>
		ChainedRefactorEventArgs<T> _nextArgs;

		// Xml serialization expects a parameterless constructor
		protected ChainedRefactorEventArgs() { }

		public ChainedRefactorEventArgs<T> Next
		{
			get
			{
				return _nextArgs;
			}
		}

		/// <summary>
		/// Sets the next link and returns it, so a.Chain(b).Chain(c) builds a→b→c. Any existing
		/// link is overwritten, so calling Chain twice on the same node drops the earlier tail.
		/// </summary>
		public ChainedRefactorEventArgs<T> Chain(ChainedRefactorEventArgs<T> nextLink)
		{
			_nextArgs = nextLink;
			return nextLink;
		}
	}

	[XmlType(Namespace = "http://www.rules.example/XmlSchema/Schema")]
	internal class CollectInvalidFunctionNamesEventArgs : RuleRefactorEventArgs
	{
		public readonly RuleRepositoryDefBase Def;

		/// <summary>
		/// Each tuple holds the lower-cased name, the Guid of its owner and an optional found name,
		/// which is null for the seeded built-in functions.
		/// </summary>
		readonly List<Tuple<string, Guid, string>> _invalidNameAndGuidAndFoundNames;

		public CollectInvalidFunctionNamesEventArgs(RuleRepositoryDefBase def)
		{
			Def = def;
			_invalidNameAndGuidAndFoundNames = new List<Tuple<string, Guid, string>>();

			// Seeds the list with every function in MasterFunctionList, so those names are already
			// counted before any def adds its own.
			foreach (RuleFunction function in  MasterFunctionList.Functions)
			{
				Add(function.Name.Value, function.Guid, null);
			}
		}

		public void Add(string invalidName, Guid associatedGuid, string foundName = null)
		{
			// Lower-casing with the invariant culture makes later comparisons case-insensitive and
			// independent of the current culture, so "Sum" is stored as "sum".
			var tuple = new Tuple<string, Guid, string>(System.Globalization.CultureInfo.InvariantCulture.TextInfo.ToLower(invalidName), associatedGuid, foundName);
			_invalidNameAndGuidAndFoundNames.Add(tuple);
		}

		public IEnumerable<Tuple<string, Guid, string>> InvalidNames
		{
			get
			{
				return _invalidNameAndGuidAndFoundNames;
			}
		}

		public override RuleRefactorType RefactorType
		{
			get
			{
				return RuleRefactorType.CollectInvalidFunctionNames;
			}
		}
	}

	[XmlType(Namespace = "http://www.rules.example/XmlSchema/Schema")]
	internal class CollectInvalidTemplateNamesEventArgs : RuleRefactorEventArgs
	{
		public readonly RuleRepositoryDefBase Def;

		/// <summary>
		/// Names of templates themselves.
		/// </summary>
		readonly List<Tuple<string, Guid>> _invalidNameAndGuids;
		/// <summary>
		/// Display names of fields and entities, which GetCollisions checks against the template
		/// names.
		/// </summary>
		readonly List<Tuple<string, Guid>> _invalidDisplayNameAndGuids;

		public CollectInvalidTemplateNamesEventArgs(RuleRepositoryDefBase def)
		{
			Def = def;
			_invalidNameAndGuids = new List<Tuple<string, Guid>>();
			_invalidDisplayNameAndGuids = new List<Tuple<string, Guid>>();
		}

		public void Add(string invalidName, Guid associatedGuid, InvalidTemplateNameType type)
		{
			// A null name is stored as the empty string, so Item1 is never null in either list and
			// nulls still take part in duplicate and collision checks as "".
			var tuple = new Tuple<string, Guid>(
				invalidName == null ? string.Empty : System.Globalization.CultureInfo.InvariantCulture.TextInfo.ToLower(invalidName),
				associatedGuid);
			
			switch (type)
			{
				case InvalidTemplateNameType.Template:
					_invalidNameAndGuids.Add(tuple);
					break;
				// Field and entity display names share one list, so either kind can collide with a
				// template name.
				case InvalidTemplateNameType.Field:
				case InvalidTemplateNameType.Entity:
					_invalidDisplayNameAndGuids.Add(tuple);
					break;
				default:
					// Any other enum value throws, so no name is silently dropped.
					throw ExceptionFactory.UnexpectedEnumValue(type);
			}
		}

		/// <summary>
		/// Returns every item after the first whose key repeats, and never the first occurrence
		/// itself. For keys a, b, a, a it returns the second and third "a" items. Items with a null
		/// key are skipped, and the dictionary serves only as a set with one shared placeholder
		/// value.
		/// </summary>
		private static List<T> CheckForDuplicates<T>(IEnumerable<T> invalidNames, ElementConversion<T, string> getDupeKey)
		{
			var dupeNames = new List<T>();
			var dummyObj = new object();
			var foundNames = new Dictionary<string, object>();
			foreach (var temp in invalidNames)
			{
				var foundName = getDupeKey(temp);
				if (foundName == null)
					continue;

				if (foundNames.ContainsKey(foundName))
				{
					dupeNames.Add(temp);
				}
				else
				{
					foundNames[foundName] = dummyObj;
				}
			}
			return dupeNames;
		} 

		public List<Tuple<string, Guid>> GetDuplicates()
		{
			// The key is the lower-cased name alone, so "Foo" and "foo" count as duplicates, and
			// so does the same Guid added twice.
			return CheckForDuplicates(_invalidNameAndGuids, item => item.Item1);
		}

		/// <summary>
		/// Groups display names by name, then pairs each template name with every display entry of
		/// the same name but a different Guid; each pair is (display entry, template entry). With
		/// template ("x", G1), field ("x", G2) and entity ("x", G1), only the field pairs with the
		/// template.
		/// </summary>
		public List<Pair<Tuple<string, Guid>>> GetCollisions()
		{
			var collisions = new List<Pair<Tuple<string, Guid>>>();

			var displayNames = new Dictionary<string, List<Tuple<string, Guid>>>();
			foreach (var invalidName in _invalidDisplayNameAndGuids)
			{
				List<Tuple<string, Guid>> matches;
				// Display names may repeat, so all entries per name are kept rather than only the
				// first.
				if (displayNames.TryGetValue(invalidName.Item1, out matches))
				{
					matches.Add(invalidName);
					continue;
				}
				matches = new List<Tuple<string, Guid>>();
				matches.Add(invalidName);
				displayNames.Add(invalidName.Item1, matches);
			}

			foreach (var invalidName in _invalidNameAndGuids)
			{
				List<Tuple<string, Guid>> matches;
				if (!displayNames.TryGetValue(invalidName.Item1, out matches)) 
					continue;
				
				foreach (var match in matches)
				{
					// A matching Guid means the template and the display name belong to the same
					// owner, so it is not a collision.
					if (match.Item2 != invalidName.Item2)
					{
						collisions.Add(new Pair<Tuple<string, Guid>>(match, invalidName));
					}
				}
			}

			return collisions;
		}

		public IEnumerable<Tuple<string, Guid>> InvalidNames
		{
			get
			{
				return _invalidNameAndGuids;
			}
		}

		public IEnumerable<Tuple<string, Guid>> InvalidDisplayNames
		{
			get
			{
				return _invalidDisplayNameAndGuids;
			}
		}

		public override RuleRefactorType RefactorType
		{
			get
			{
				return RuleRefactorType.CollectInvalidTemplateNames;
			}
		}
	}

	[XmlType(Namespace = "http://www.rules.example/XmlSchema/Schema")]
	internal class DefNameRefactorEventArgs : RuleRefactorEventArgs
	{
		public readonly RuleRepositoryDefBase Def;
		public readonly string OldName;
		public readonly string OldFullName;
		public readonly string NewName;

		/// <summary>
		/// Starts empty; the constructor adds no callbacks.
		/// </summary>
		internal readonly List<Handler> AfterRenamedCallbacks;

		public DefNameRefactorEventArgs(RuleRepositoryDefBase def, string defNewName)
		{
			AfterRenamedCallbacks = new List<Handler>();

			Def = def;
			// OldName and OldFullName are read from the def when the arguments are built, so if
			// they are built after the def has been renamed, they already hold the new name.
			OldName = Def.Name;
			OldFullName = Def.GetFullName();
			NewName = defNewName;
		}

		public override RuleRefactorType RefactorType
		{
			get
			{
				return RuleRefactorType.DefRenaming;
			}
		}
	}

	[XmlType(Namespace = "http://www.rules.example/XmlSchema/Schema")]
	internal class DefTemplatePlaceholdersRefactorEventArgs : RuleRefactorEventArgs
	{
		public readonly DefTemplateBaseDef Def;

		public DefTemplatePlaceholdersRefactorEventArgs(DefTemplateBaseDef def)
		{
			Def = def;
		}

		public override RuleRefactorType RefactorType
		{
			get
			{
				return RuleRefactorType.DefTemplatePlaceholdersChanged;
			}
		}
	}

	[XmlType(Namespace = "http://www.rules.example/XmlSchema/Schema")]
	internal class DefTemplateRemovedRefactorEventArgs : RuleRefactorEventArgs
	{
		public readonly DefTemplateBaseDef Def;

		public DefTemplateRemovedRefactorEventArgs(DefTemplateBaseDef def)
		{
			Def = def;
		}

		public override RuleRefactorType RefactorType
		{
			get
			{
				return RuleRefactorType.DefTemplateRemoved;
			}
		}
	}

	[XmlType(Namespace = "http://www.rules.example/XmlSchema/Schema")]
	internal class FunctionNameRefactorEventArgs : RuleRefactorEventArgs
	{
		public readonly string OldName;
		public readonly string NewName;

		public FunctionNameRefactorEventArgs(string functionName, string functionNewName)
		{
			OldName = functionName;
			NewName = functionNewName;
		}

		public override RuleRefactorType RefactorType
		{
			get
			{
				return RuleRefactorType.FunctionRenamed;
			}
		}
	}

	[XmlType(Namespace = "http://www.rules.example/XmlSchema/Schema")]
	internal class FunctionPlaceholderNameRefactorEventArgs : DefNameRefactorEventArgs
	{
		public readonly ExpressionTemplateDef TemplateDef;

		/// <summary>
		/// The placeholder goes to the base constructor, so OldName and OldFullName describe the
		/// placeholder, while TemplateDef keeps the expression template that owns it.
		/// </summary>
		public FunctionPlaceholderNameRefactorEventArgs(ExpressionTemplateDef templateDef, TemplatePlaceholderDef def, string newName)
			: base(def, newName)
		{
			TemplateDef = templateDef;
		}

		public override RuleRefactorType RefactorType
		{
			get
			{
				return RuleRefactorType.FunctionPlaceholderNameChanged;
			}
		}
	}

	[XmlType(Namespace = "http://www.rules.example/XmlSchema/Schema")]
	internal class FunctionPlaceholdersRefactorEventArgs : RuleRefactorEventArgs
	{
		public readonly ExpressionTemplateDef Def;

		public FunctionPlaceholdersRefactorEventArgs(ExpressionTemplateDef def)
		{
			Def = def;
		}

		public override RuleRefactorType RefactorType
		{
			get
			{
				return RuleRefactorType.FunctionPlaceholdersChanged;
			}
		}
	}

	[XmlType(Namespace = "http://www.rules.example/XmlSchema/Schema")]
	internal class FunctionRemovedRefactorEventArgs : RuleRefactorEventArgs
	{
		public readonly ExpressionTemplateDef Def;

		public FunctionRemovedRefactorEventArgs(ExpressionTemplateDef def)
		{
			Def = def;
		}

		public override RuleRefactorType RefactorType
		{
			get
			{
				return RuleRefactorType.FunctionRemoved;
			}
		}
	}

	[XmlType(Namespace = "http://www.rules.example/XmlSchema/Schema")]
	internal class FunctionSyntaxRefactorEventArgs : ChainedRefactorEventArgs<FunctionSyntaxRefactorEventArgs>
	{
		public readonly ExpressionTemplateDef TemplateDef;
		/// <summary>
		/// Carries the new setting for whether the template supports function syntax.
		/// </summary>
		public readonly bool SupportsFunctionSyntax;

		public FunctionSyntaxRefactorEventArgs(ExpressionTemplateDef templateDef, bool supportsFunctionSyntax)
		{
			TemplateDef = templateDef;
			SupportsFunctionSyntax = supportsFunctionSyntax;
		}

		public override RuleRefactorType RefactorType
		{
			get
			{
				return RuleRefactorType.FunctionSyntaxChanged;
			}
		}
	}

	[XmlType(Namespace = "http://www.rules.example/XmlSchema/Schema")]
	internal class ListValuesChangedRefactorEventArgs : ChainedRefactorEventArgs<ListValuesChangedRefactorEventArgs>
	{
		public readonly string ListName;
		public readonly List<Pair<string>> Changes;

		public ListValuesChangedRefactorEventArgs(string listName, List<Pair<string>> valueChanges)
		{
			// A null or empty change list is rejected with RuleException; listName is not checked.
			if ((valueChanges == null) || (valueChanges.Count == 0))
				throw new RuleException("Invalid value list arguments");

			ListName = listName;
			Changes = valueChanges;
		}

		public override RuleRefactorType RefactorType
		{
			get
			{
				return RuleRefactorType.ListValuesChanged;
			}
		}
	}

	[XmlType(Namespace = "http://www.rules.example/XmlSchema/Schema")]
	internal class PlaceholderNameRefactorEventArgs : DefNameRefactorEventArgs
	{
		public readonly TemplateDef TemplateDef;

		/// <summary>
		/// As with function placeholders, the names come from the placeholder def and TemplateDef
		/// records its owning template.
		/// </summary>
		public PlaceholderNameRefactorEventArgs(TemplateDef templateDef, TemplatePlaceholderDef def, string newName)
			: base(def, newName)
		{
			TemplateDef = templateDef;
		}

		public override RuleRefactorType RefactorType
		{
			get
			{
				return RuleRefactorType.PlaceholderNameChanged;
			}
		}
	}

	[Obfuscation(Exclude = true, StripAfterObfuscation = true)]
	[XmlType(Namespace = "http://www.rules.example/XmlSchema/Schema")]
	internal class PruneSyntaxRefactorEventArgs : RuleRefactorEventArgs
	{
		// Xml serialization expects a parameterless constructor
		public PruneSyntaxRefactorEventArgs() { }

		/// <summary>
		/// Carries no data beyond its refactor type.
		/// </summary>
		public override RuleRefactorType RefactorType
		{
			get
			{
				return RuleRefactorType.PruneSyntax;
			}
		}
	}
}
