// Stand-in for Microsoft.Scripting.SymbolId and SymbolTable, types the DynamicLanguageRuntime
// package (1.3.5) no longer has. Only the members the IxbeLix IntelliSense code calls are here:
// a SymbolId is an interned name, compared by ordinal string equality.
using System;

namespace Microsoft.Scripting
{
	[Serializable]
	internal struct SymbolId : IEquatable<SymbolId>
	{
		public static readonly SymbolId Empty = new SymbolId(string.Empty);

		private readonly string _name;

		internal SymbolId(string name)
		{
			_name = name;
		}

		internal string Name
		{
			get { return _name ?? string.Empty; }
		}

		public bool Equals(SymbolId other)
		{
			return string.Equals(Name, other.Name, StringComparison.Ordinal);
		}

		public override bool Equals(object obj)
		{
			return obj is SymbolId && Equals((SymbolId)obj);
		}

		public override int GetHashCode()
		{
			return StringComparer.Ordinal.GetHashCode(Name);
		}

		public override string ToString()
		{
			return Name;
		}

		public static bool operator ==(SymbolId a, SymbolId b)
		{
			return a.Equals(b);
		}

		public static bool operator !=(SymbolId a, SymbolId b)
		{
			return !a.Equals(b);
		}
	}

	internal static class SymbolTable
	{
		public static SymbolId StringToId(string name)
		{
			if (name == null)
				throw new ArgumentNullException("name");
			return new SymbolId(string.Intern(name));
		}

		public static string IdToString(SymbolId id)
		{
			return id.Name;
		}
	}
}
