/*
 * Static lookup tables that index RuleFunction instances by Guid and by name, with user and
 * aggregate functions kept in separate tables.
 */
using IxbeLix.Common.Serialization;
using System;
using System.Collections.Generic;

namespace IxbeLix.Repository.Lexicon
{
	public static partial class MasterFunctionList
	{
		/// <summary>
		/// Guid keys map to arrays, so one Guid can yield several functions, while each name key
		/// yields one.
		/// </summary>
		private static readonly Dictionary<Guid, RuleFunction[]> _functionsByGuid;
		private static readonly Dictionary<string, RuleFunction> _functionsByName;
		private static readonly Dictionary<string, RuleFunction> _aggregateFunctionsByName;
		private static readonly Dictionary<Guid, RuleFunction[]> _userFunctionsByGuid;
		private static readonly Dictionary<string, RuleFunction> _userFunctionsByName;
		private static readonly RuleDocumentation _undocumented;
		private static readonly RuleFunctionParameterList _undocumentedParameterList;
	}
}
