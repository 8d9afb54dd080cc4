/*
 * Collects every word a generated name must avoid and turns arbitrary text into valid names. The
 * keyword list combines the CLR keywords, the names of registered rule functions, and the reserved
 * words, while ReservedWords offers a case-insensitive lookup of the reserved words alone.
 * ConvertToValidNameNullRet replaces disallowed characters, suffixes reserved words and prefixes a
 * leading digit; ConvertToValidName turns its null result into an exception.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Text.RegularExpressions;

namespace IxbeLix.Repository.Lexicon
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class ReservedWordProvider
	{
		#region Types

		public static class ReservedWords
		{
			/// <summary>
			/// Keyed by the lowercase invariant form, so lookups ignore case; a second word
			/// differing only in case makes Dictionary.Add throw ArgumentException.
			/// </summary>
			private static readonly Dictionary<String, Keyword> _reservedWordsByName;

			static ReservedWords()
			{
				_reservedWordsByName = new Dictionary<String, Keyword>();

				ReservedWordProvider.Add("true", false);
				ReservedWordProvider.Add("false", false);
				ReservedWordProvider.Add("null", false);
				ReservedWordProvider.Add("and", false);
				ReservedWordProvider.Add("or", false);
				ReservedWordProvider.Add("xor", false);
				ReservedWordProvider.Add("not", false);
				ReservedWordProvider.Add("parent", false);
				ReservedWordProvider.Add("child", false);
				ReservedWordProvider.Add("sibling", false);
				ReservedWordProvider.Add("self", false);
				ReservedWordProvider.Add("current", false);
				ReservedWordProvider.Add("context", false);
				ReservedWordProvider.Add("currentcontext", false);
				ReservedWordProvider.Add("callingcontext", false);
			}

			internal static void Add(ReservedKeyword keyword)
			{
				_reservedWordsByName.Add(keyword.Value.ToLowerInvariant(), keyword);
			}

			public static Boolean TryGetValue(String reservedWordCandidate, out String reservedWord)
			{
				Keyword keyword;

				// Returns the stored spelling; a null candidate throws NullReferenceException.
				if(_reservedWordsByName.TryGetValue(reservedWordCandidate.ToLowerInvariant(), out keyword))
				{
					reservedWord = keyword.Value;
					return true;
				}
				else
				{
					reservedWord = null;
					return false;
				}
			}
		}

		#endregion
	
		#region Private Fields

		private static readonly List<Keyword> _keywords;
		private static readonly Regex _convertToValidNamePattern;

		#endregion

		#region Constructors

		/// <summary>
		/// Reserved words are added to _keywords when the nested ReservedWords class initializes,
		/// which this constructor forces, so Keywords always includes them.
		/// </summary>
		static ReservedWordProvider()
		{
			// Matches each run of characters outside letters a to z, digits and underscore, in
			// either case.
			_convertToValidNamePattern = new Regex(@"[^a-z0-9_]+", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

			// _keywords must exist before the forced initialization below, because the
			// ReservedWords initializer calls Add, which appends to it.
			_keywords = new List<Keyword>();
			_keywords.AddRange(ClrKeywords.Keywords);

			foreach(RuleFunction ruleFunction in MasterFunctionList.Functions)
				_keywords.Add(ruleFunction.Name);

			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(ReservedWords).TypeHandle);
		}

		#endregion

		#region Constants

		public const String RenameCharacter = "_";

		#endregion

		#region Methods

		public static void Add(String word, Boolean isCaseSensitive)
		{
			ReservedKeyword reservedKeyword = new ReservedKeyword(word, isCaseSensitive);
			// The lookup is updated first, so a duplicate throws before the list gains an entry.
			ReservedWords.Add(reservedKeyword);
			_keywords.Add(reservedKeyword);
		}

		#endregion

		#region Public Properties

		public static IEnumerable<Keyword> Keywords
		{
			get
			{
				return _keywords;
			}
		}

		#endregion

		#region Public Methods

		public static IEnumerable<Keyword> FindAll(Predicate<Keyword> match)
		{
			// List.FindAll returns a new list filled immediately, unlike ClrKeywords.FindAll,
			// which filters lazily.
			return _keywords.FindAll(match);
		}

		[Obfuscation]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static String ConvertToValidNameNullRet(String candidateName)
		{
			String validName = candidateName;

			// Each pass replaces every run at once; for example, "my name!" becomes "my_name_".
			for(Match match = _convertToValidNamePattern.Match(candidateName); match.Success; match = match.NextMatch())
				validName = _convertToValidNamePattern.Replace(validName, RenameCharacter);

			String reservedWord;
			// Reserved words match in any case, so "True" becomes "True_".
			if(ReservedWords.TryGetValue(validName, out reservedWord))
				validName += RenameCharacter;

			if(!IsValidNamePattern(validName))
			{
				if(validName.Length > 0)
				{
					// Only a leading digit is repaired: "9lives" becomes "_9lives". Anything else
					// invalid, such as an empty candidate, returns null.
					switch(validName[0])
					{
						case '0':
						case '1':
						case '2':
						case '3':
						case '4':
						case '5':
						case '6':
						case '7':
						case '8':
						case '9':
							validName = RenameCharacter + validName;
							if(IsValidNamePattern(validName))
								return validName;
							break;
					}
				}

				return null;
			}

			return validName;
		}

		public static Boolean IsValidNamePattern(String s)
		{
			Boolean result = false;

			if(!String.IsNullOrEmpty(s))
			{
				// Char.IsLetter accepts any Unicode letter; a lone "_" is valid, while null or
				// empty is not.
				if(Char.IsLetter(s[0]) || (s[0] == '_'))
				{
					result = true;

					for(Int32 i = 1; i < s.Length; i++)
					{
						Char c = s[i];
						if(!Char.IsLetterOrDigit(c) && (c != '_'))
						{
							result = false;
							break;
						}
					}
				}
			}

			return result;
		}

		public static String ConvertToValidName(String candidateName)
		{
			String validName = ConvertToValidNameNullRet(candidateName);
			if(validName == null)
				throw new ApplicationException("Valid name cannot be derived from: " + candidateName);
			return validName;
		}

		#endregion
	}
}
