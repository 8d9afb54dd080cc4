/*
 * Builds, once per process in the static constructor, a flat list of Keyword objects that pairs C#
 * terms with their Visual Basic counterparts, grouped by KeywordCategory. The constructor walks
 * twelve categories, the category switch lists each pair, and the three-argument Add turns a pair
 * into a CSharpKeyword and/or a VisualBasicKeyword, skipping a null or empty side. The list is
 * filled only during type initialization; Keywords and FindAll then read it. The same text may
 * appear many times, within one category or across several, so consumers see duplicates rather
 * than a set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeLix.Repository.Lexicon
{
	internal static class ClrKeywords
	{
		/// <summary>
		/// Filled in the order of the Add calls below: categories in constructor order, and within
		/// a pair the C# entry before the Visual Basic one.
		/// </summary>
		private static readonly List<Keyword> _keywords;

		static ClrKeywords()
		{
			_keywords = new List<Keyword>();

			// The call order fixes the list order; reordering these lines changes what Keywords
			// yields first, though not its contents.
			Add(KeywordCategory.Contextual);
			Add(KeywordCategory.Declarator);
			Add(KeywordCategory.ClassModifier);
			Add(KeywordCategory.MemberModifier);
			Add(KeywordCategory.FunctionModifier);
			Add(KeywordCategory.ParameterModifier);
			Add(KeywordCategory.ControlFlow);
			Add(KeywordCategory.Operator);
			Add(KeywordCategory.General);
			Add(KeywordCategory.BuiltInType);
			Add(KeywordCategory.FileExtension);
			Add(KeywordCategory.Linq);
		}

		/// <summary>
		/// Filtering is deferred: match runs only as the result is enumerated, once per keyword on
		/// each enumeration, and a null match throws only then.
		/// </summary>
		public static IEnumerable<Keyword> FindAll(Predicate<Keyword> match)
		{
			return _keywords.Where(kw => match(kw));
		}

		/// <summary>
		/// Returns the live list typed as IEnumerable, not a copy.
		/// </summary>
		public static IEnumerable<Keyword> Keywords
		{
			get
			{
				return _keywords;
			}
		}

		/// <summary>
		/// Each case lists pairs as (C# term, Visual Basic term); a null side means that language
		/// has no counterpart in this table, and only the other keyword is created. A category not
		/// named in a case adds nothing, since the switch has no default.
		/// </summary>
		private static void Add(KeywordCategory category)
		{
			switch(category)
			{
				case KeywordCategory.Contextual:
					Add("public", "Public", category);
					Add("private", "Private", category);
					Add("protected", "Protected", category);
					break;

				case KeywordCategory.Declarator:
					Add("class", "Class", category);
					Add("struct", "Structure", category);
					Add("interface", "Interface", category);
					Add("enum", "Enum", category);
					Add("delegate", "Delegate", category);
					// These are Visual Basic-only declarators: with a null C# side, each of these
					// three calls adds one VisualBasicKeyword.
					Add(null, "Sub", category);
					Add(null, "Function", category);
					Add(null, "Dim", category);
					break;

				case KeywordCategory.ClassModifier:
					Add("abstract", "MustInherit", category);
					Add("sealed", "NotInheritable", category);
					Add("const", "Const", category);
					Add("public", "Public", category);
					Add("private", "Private", category);
					Add("protected", "Protected", category);
					Add("internal", "Friend", category);
					// Both Inherits and Implements map to the colon, so this category gets two C#
					// ":" entries.
					Add(":", "Inherits", category);
					Add(":", "Implements", category);
					Add("partial", "Partial", category);
					// Example: this adds a single CSharpKeyword "where" and no Visual Basic entry.
					Add("where", null, category);
					break;

				case KeywordCategory.MemberModifier:
					Add("const", "Const", category);
					Add("readonly", "ReadOnly", category);
					Add(null, "WriteOnly", category);
					Add("static", "Shared", category);
					Add("public", "Public", category);
					Add("private", "Private", category);
					Add("protected", "Protected", category);
					Add("internal", "Friend", category);
					Add("volatile", null, category);
					Add(null, "Key", category);
					Add("new", "Shadows", category);
					break;

				case KeywordCategory.FunctionModifier:
					Add("virtual", "Overridable", category);
					Add("sealed", "NotOverridable", category);
					Add("abstract", "MustOverride", category);
					Add("override", "Overrides", category);
					Add("static", "Shared", category);
					Add("public", "Public", category);
					Add("private", "Private", category);
					Add("protected", "Protected", category);
					Add("internal", "Friend", category);
					Add("extern", "Declare", category);
					Add("explicit", null, category);
					Add("implicit", null, category);
					Add("operator", "Operator", category);
					Add(null, "Narrowing", category);
					Add(null, "Widening", category);
					Add(null, "WithEvents", category);
					Add(null, "Shadowing", category);
					Add(null, "Overloads", category);
					Add(null, "Handles", category);
					// Multi-word terms are kept as one keyword whose value contains a space.
					Add("protected internal", "Protected Friend", category);
					Add("unsafe", null, category);
					Add("partial", "Partial", category);
					Add("new", "Shadows", category);
					break;
	
				case KeywordCategory.ParameterModifier:
					// out and ref both map to ByRef, giving two Visual Basic "ByRef" entries.
					Add("out", "ByRef", category);
					Add("ref", "ByRef", category);
					Add("params", "ParamArray", category);
					Add(null, "ByVal", category);
					Add(null, "Optional", category);
					break;

				case KeywordCategory.ControlFlow:
					Add("switch", "Select", category);
					Add("case", "Case", category);
					Add("default", "Case Else", category);
					// break maps to several Exit forms here and again below, so "break" appears
					// five times in ControlFlow: here and for Exit Select, Do, While and Try.
					Add("break", "Exit", category);
					Add("goto", "GoTo", category);
					Add("if", "If", category);
					Add("else", "Else", category);
					Add("do", "Do", category);
					Add("while", "While", category);
					Add("continue", null, category);
					Add("for", "For", category);
					Add("foreach", "For Each", category);
					Add("return", "Return", category);
					Add("yield return", null, category);
					Add("yield break", null, category);
					Add("in", "In", category);
					Add("try", "Try", category);
					Add("catch", "Catch", category);
					Add("finally", "Finally", category);
					Add("throw", "Throw", category);
					Add(null, "When", category);
					Add(null, "Then", category);
					Add("else if", "ElseIf", category);
					Add(null, "Until", category);
					// The closing brace stands for Loop, End Set and End Get, so "}" is added
					// three times.
					Add("}", "Loop", category);
					Add(null, "Next", category);
					Add(null, "Step", category);
					Add("get", "Get", category);
					Add("set", "Set", category);
					Add("}", "End Set", category);
					Add("}", "End Get", category);
					Add("break", "Exit Select", category);
					Add("break", "Exit Do", category);
					Add("break", "Exit While", category);
					Add("break", "Exit For", category);
					Add("return", "Exit Sub", category);
					Add("break", "Exit Try", category);
					Add("fixed", null, category);
					Add("using", null, category);
					break;

				case KeywordCategory.Operator:
					Add("true", "True", category);
					Add("false", "False", category);
					Add("new", "New", category);
					Add("is", "Is", category);
					Add("as", "As", category);
					Add("sizeof", null, category);
					Add("typeof", "GetType", category);
					Add("checked", null, category);
					Add("unchecked", null, category);
					Add("stackalloc", null, category);
					Add("==", "=", category);
					Add("!=", "<>", category);
					Add("+", "+", category);
					Add("-", "-", category);
					Add("*", "*", category);
					Add("/", "/", category);
					// The C# literal "\\" is one backslash character; "/" is paired with both "/"
					// and the backslash, so two C# "/" entries result.
					Add("/", "\\", category);
					Add(null, "^", category);
					Add("=", "=", category);
					Add("%", "Mod", category);
					Add("&", "And", category);
					Add("|", "Or", category);
					Add("^", "Xor", category);
					Add("!", "Not", category);
					Add("~", null, category);
					Add("&&", "AndAlso", category);
					// && maps to both AndAlso and And; & already maps to And above, so "And"
					// appears twice.
					Add("&&", "And", category);
					Add("||", "OrElse", category);
					Add("+", "+", category);
					// Together with the lines above, "+" is added three times for C# and twice for
					// Visual Basic in this category.
					Add("+", "&", category);
					Add("+=", "+=", category);
					Add("-=", "-=", category);
					Add("*=", "*=", category);
					Add("/=", "/=", category);
					Add("/=", "\\=", category);
					Add("%=", null, category);
					Add("&=", null, category);
					Add("|=", null, category);
					Add("^=", null, category);
					Add(null, "^=", category);
					Add("+=", "&=", category);
					Add("<<", null, category);
					Add(">>", null, category);
					Add("<<=", null, category);
					Add(">>=", null, category);
					Add("++", null, category);
					Add("--", null, category);
					// Square brackets are paired with parentheses.
					Add("[", "(", category);
					Add("]", ")", category);
					Add(".", null, category);
					Add("->", null, category);
					Add("??", null, category);
					Add("=>", null, category);
					break;

				case KeywordCategory.General:
					Add("using", "Imports", category);
					Add("namespace", "Namespace", category);
					Add(null, "Module", category);
					Add("base", "MyBase", category);
					Add(null, "MyClass", category);
					Add("this", "Me", category);
					Add("null", "Nothing", category);
					Add("event", "Event", category);
					Add(null, "Custom", category);
					Add(null, "AddHandler", category);
					Add(null, "RemoveHandler", category);
					Add("lock", "SyncLock", category);
					Add(null, "As", category);
					Add(null, "ReDim", category);
					Add(null, "Preserve", category);
					Add("event", "RaiseEvent", category);
					Add("value", null, category);
					Add(null, "CType", category);
					Add(null, "DirectCast", category);
					Add(null, "TryCast", category);
					// "//" appears twice, paired with the apostrophe and with Rem.
					Add("//", "'", category);
					Add("/*", null, category);
					Add("*/", null, category);
					Add("//", "Rem", category);
					break;

				case KeywordCategory.BuiltInType:
					Add("void", "Void", category);
					Add("byte", "Byte", category);
					Add("sbyte", "SByte", category);
					Add("short", "Short", category);
					Add("int", "Integer", category);
					Add("long", "Long", category);
					Add("ushort", "UInt16", category);
					Add("uint", "UInt32", category);
					Add("ulong", "UInt64", category);
					Add("float", "Single", category);
					Add("double", "Double", category);
					Add("bool", "Boolean", category);
					Add("decimal", "Decimal", category);
					Add("char", "Char", category);
					Add("object", "Object", category);
					Add("string", "String", category);
					Add("dynamic", null, category);
					break;

				case KeywordCategory.FileExtension:
					// This is the only pair in the category, so it yields exactly two keywords.
					Add(".cs", ".vb", category);
					break;

				case KeywordCategory.Linq:
					Add("var", null, category);
					Add("let", "Let", category);
					Add("from", "From", category);
					// "in" and "new" also appear in other categories; here they are added again
					// with the Linq category.
					Add("in", "In", category);
					Add("on", "On", category);
					Add("select", "Select", category);
					Add("join", "Join", category);
					Add("equals", "Equals", category);
					Add("into", "Into", category);
					Add("group", "Group", category);
					Add("by", "By", category);
					Add("orderby", "Order By", category);
					Add("where", "Where", category);
					Add("new", null, category);
					Add(null, "Take", category);
					Add(null, "Take While", category);
					Add(null, "Skip", category);
					Add(null, "Skip While", category);
					break;
			}
		}

		/// <summary>
		/// Creates the keyword objects for one pair. String.IsNullOrEmpty treats an empty string
		/// like null, so "" on either side also adds nothing, and a pair with both sides empty adds
		/// no entries.
		/// </summary>
		private static void Add(String csKeyword, String vbKeyword, KeywordCategory category)
		{
			if(!String.IsNullOrEmpty(csKeyword))
				_keywords.Add(new CSharpKeyword(csKeyword, category));

			if(!String.IsNullOrEmpty(vbKeyword))
				_keywords.Add(new VisualBasicKeyword(vbKeyword, category));
		}
	}
}
