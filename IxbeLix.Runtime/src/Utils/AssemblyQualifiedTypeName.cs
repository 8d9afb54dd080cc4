using System;
using System.Collections.Generic;

namespace IxbeLix.Runtime.Utils
{
	/// <summary>
	/// Class that encapsulates a fully-qualified .NET typename,
	/// including optional container and declaring types and/or
	/// optional assembly name. This class parses a typename string
	/// into components and can provide fully-qualified or simple
	/// type (including declaring type) and assembly name parts.
	/// </summary>
	/// <remarks>This is a simpler, but not as
	/// robust replacement for System.Tpye.GetType(). This class
	/// is meant for those special situations where a .NET Type class
	/// can't be used. Use of this class should be limited as much as
	/// possible.
	/// </remarks>
	internal sealed class AssemblyQualifiedTypeName
	{
		private readonly short _fqTypeStartIndex;
		private readonly short _fqTypeLength;
		private readonly short _assemblyStartIndex;
		private readonly short _assemblyLength;
		private const short Unresolved = -1;

		private static bool IsDelimiter(char c)
		{
			// NOTE: Handling of whitespace is not ideal, since whitespace can technically
			//       be part of a type name, but this is possibly what the CLR would do anyway.
			return c == ',' || char.IsWhiteSpace(c);
		}

		private static bool IsGenericOpenBracket(char c)
		{
			return c == '[';
		}

		private static bool IsGenericCloseBracket(char c)
		{
			return c == ']';
		}

		/// <summary>
		/// Lengths hold Unresolved (-1) when a part was not found, and the accessors test for that
		/// before calling Substring.
		/// </summary>
		private AssemblyQualifiedTypeName(string parsedInput,
			short fqTypeStartIndex,
			short fqTypeLength,
			short assemblyStartIndex,
			short assemblyLength)
		{
			ParsedInput = parsedInput;
			_fqTypeStartIndex = fqTypeStartIndex;
			_fqTypeLength = fqTypeLength;
			_assemblyStartIndex = assemblyStartIndex;
			_assemblyLength = assemblyLength;
		}

		/// <summary>
		/// Results are cached per exact input string for the life of the process and are never
		/// evicted; the lock below also guards reads.
		/// </summary>
		private static readonly Dictionary<string, AssemblyQualifiedTypeName> ParsedTypeNameCache = new Dictionary<string, AssemblyQualifiedTypeName>();

		public static AssemblyQualifiedTypeName Parse(string input)
		{
			lock (ParsedTypeNameCache)
			{
				AssemblyQualifiedTypeName result;
				if (ParsedTypeNameCache.TryGetValue(input, out result))
				{
					return result;
				}

				// Initialize ending index values to a termination condition.
				short fqTypeStartIndex = Unresolved;
				short fqTypeEndIndex = Unresolved;
				short assemblyStartIndex = Unresolved;
				short assemblyEndIndex = Unresolved;
				short lastCharIndex = Unresolved;
				int genericBracketCount = 0;

				// The index is a short, so input longer than 32767 characters overflows it and the
				// loop never ends normally.
				for (short i = 0; i < input.Length; i++)
				{
					char c = input[i];

					// Scans in four phases (type start, type end, assembly start, assembly end),
					// each beginning only after the previous index is set.
					if (fqTypeStartIndex == Unresolved)
					{
						// Find the first char of the type name.
						if (!IsDelimiter(c))
						{
							// Found the first char of the type name!
							fqTypeStartIndex = i;
							if (char.IsLetterOrDigit(c))
							{
								lastCharIndex = i;
							}
						}
					}
					else if (fqTypeEndIndex == Unresolved)
					{
						// Find the end of the type name.
						if (IsGenericOpenBracket(c))
						{
							genericBracketCount++;
						}
						if (IsGenericCloseBracket(c))
						{
							genericBracketCount--;
						}
						// Delimiters inside brackets are ignored, so "List`1[[A, B]], Asm" ends
						// the type only after the final ']'.
						if (genericBracketCount == 0 && IsDelimiter(c))
						{
							// End of type name reached.
							fqTypeEndIndex = (short)(i - fqTypeStartIndex);
						}
						else if (char.IsLetterOrDigit(c) || IsGenericCloseBracket(c))
						{
							// Keep track of last char of type name.
							lastCharIndex = i;
						}
					}
					else if (assemblyStartIndex == Unresolved)
					{
						// Find the first char of the assembly name.
						if (!IsDelimiter(c))
						{
							// Found the first char of the assembly name!
							assemblyStartIndex = i;
						}
					}
					else if (assemblyEndIndex == Unresolved)
					{
						// Find the end of the assembly name.
						if (IsDelimiter(c))
						{
							// End of assembly name reached.
							assemblyEndIndex = (short)(i - assemblyStartIndex);
							// Everything after the assembly name, such as Version or Culture, is
							// not stored.
							break;
						}
						else if (char.IsLetterOrDigit(c))
						{
							// Keep track of last char of assembly name.
							lastCharIndex = i;
						}
					}
				}

				// Type reached the end of the input string?
				if (fqTypeEndIndex == Unresolved && lastCharIndex >= 0)
				{
					// By implication, last character of the type is the end
					// of the type name.
					fqTypeEndIndex = (short)(lastCharIndex - fqTypeStartIndex + 1);
				}
				else if (assemblyEndIndex == Unresolved && assemblyStartIndex != Unresolved && lastCharIndex > assemblyStartIndex)
				{
					// By implication, last character of the assembly is the end
					// of the assembly name.
					assemblyEndIndex = (short)(lastCharIndex - assemblyStartIndex + 1);
				}

				result = new AssemblyQualifiedTypeName(input,
					fqTypeStartIndex, fqTypeEndIndex, assemblyStartIndex, assemblyEndIndex);

				ParsedTypeNameCache[input] = result;

				return result;
			}
		}

		public string ParsedInput { get; private set; }

		public string TypeFullName
		{
			get
			{
				if (_fqTypeLength != Unresolved)
				{
					return ParsedInput.Substring(_fqTypeStartIndex, _fqTypeLength);
				}
				return null;
			}
		}

		public string AssemblyName
		{
			get
			{
				if (_assemblyLength != Unresolved)
				{
					return ParsedInput.Substring(_assemblyStartIndex, _assemblyLength);
				}
				return null;
			}
		}

		public bool IsFullyQualified
		{
			get
			{
				// Consider a type that is partially qualified (has assembly name) to be a qualified type.
				return _assemblyLength != Unresolved;
			}
		}
	}
}
