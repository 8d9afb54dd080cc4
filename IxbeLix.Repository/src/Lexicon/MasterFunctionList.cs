/*
 * Keeps a process-wide registry of RuleFunction entries, built once by the static constructor. Add
 * files each function under its Guid, where repeated Guids accumulate in registration order, and
 * under its lowercase name, where only the first registration keeps the slot. Aggregate functions
 * also go into a name table of their own. Lookups try the built-in tables before the user tables
 * and ignore case for names. SpecialFunctions resolves two function names the first time it is
 * touched.
 */
using IxbeLix.Repository.Infos.Builders;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace IxbeLix.Repository.Lexicon
{
	public static partial class MasterFunctionList
	{
		#region Types

		/// <summary>
		/// Both fields stay null if no function is registered under the builder's FunctionId.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static class SpecialFunctions
		{
			public static readonly String _inwardContextFunction;
			public static readonly String _outwardContextFunction;

			static SpecialFunctions()
			{
				MasterFunctionList.TryGetValue(_inwardFunctionBuilder.FunctionId, out _inwardContextFunction);
				MasterFunctionList.TryGetValue(_outwardFunctionBuilder.FunctionId, out _outwardContextFunction);
			}
		}

		#endregion

		#region Private Fields

		private static readonly Dictionary<Guid, RuleFunction[]> _functionsByGuid;
		private static readonly Dictionary<String, RuleFunction> _functionsByName;
		private static readonly Dictionary<String, RuleFunction> _aggregateFunctionsByName;
		private static readonly Dictionary<Guid, RuleFunction[]> _userFunctionsByGuid;
		private static readonly Dictionary<String, RuleFunction> _userFunctionsByName;
		private static readonly RuleDocumentation _undocumented;
		private static readonly RuleFunctionParameterList _undocumentedParameterList;

		#endregion

		#region Constructors

		static MasterFunctionList()
		{
			// These capacities are initial sizes only; the dictionaries grow past them.
			_aggregateFunctionsByName = new Dictionary<String, RuleFunction>(17);
			_functionsByGuid = new Dictionary<Guid, RuleFunction[]>(300);
			_functionsByName = new Dictionary<String, RuleFunction>(300);
			_userFunctionsByGuid = new Dictionary<Guid, RuleFunction[]>(10);
			_userFunctionsByName = new Dictionary<String, RuleFunction>(10);
			_undocumented = new RuleDocumentation("Undocumented");
			_undocumentedParameterList = new RuleFunctionParameterList(_undocumented, new RuleFunctionParameter[] { });

			// Every field is assigned before AddFunctionDescriptors runs, so registrations made
			// during it find the tables in place.
			AddFunctionDescriptors();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Grows the Guid entry by copying it into an array one longer, so each stored array is
		/// non-empty and lists overloads in the order added. Example: a second function with Guid G
		/// turns [f1] into [f1, f2].
		/// </summary>
		private static void Add(RuleFunction ruleFunction)
		{
			RuleFunction[] functions;
			RuleFunction[] newFunctions;

			if (_functionsByGuid.TryGetValue(ruleFunction.Guid, out functions))
			{
				newFunctions = new RuleFunction[functions.Length + 1];
				functions.CopyTo(newFunctions, 0);
			}
			else
				newFunctions = new RuleFunction[1];

			newFunctions[newFunctions.Length - 1] = ruleFunction;
			_functionsByGuid[ruleFunction.Guid] = newFunctions;

			String lowercaseFunctionName = CultureInfo.InvariantCulture.TextInfo.ToLower(ruleFunction.Name.Value);

			// A later function whose lowercase name is already taken is reachable only through its
			// Guid and is never checked for the aggregate table. That table therefore holds only
			// keys already in _functionsByName and cannot hit a duplicate key.
			if (_functionsByName.ContainsKey(lowercaseFunctionName))
				return;

			_functionsByName.Add(lowercaseFunctionName, ruleFunction);

			if (ruleFunction.Categories.Contains(RuleFunctionCategory.Aggregate))
				_aggregateFunctionsByName.Add(lowercaseFunctionName, ruleFunction);
		}

		#endregion

		#region Public Properties

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static IEnumerable<RuleFunction> Functions
		{
			get
			{
				// Yields one function per distinct lowercase name, not every overload.
				return _functionsByName.Values;
			}
		}

		[Obfuscation]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static IEnumerable<RuleFunction> UserFunctions
		{
			get
			{
				return _userFunctionsByGuid.Values.SelectMany(functions => functions);
			}
		}

		[Obfuscation]
		internal static IEnumerable<String> LowercaseFunctionNames
		{
			get
			{
				return _functionsByName.Keys;
			}
		}

		#endregion

		#region Public Functions

		/// <summary>
		/// A Guid present in both tables returns the built-in array; on a miss the out value is
		/// null.
		/// </summary>
		public static Boolean TryGetValue(Guid guid, out RuleFunction[] ruleFunctions)
		{
			if (_functionsByGuid.TryGetValue(guid, out ruleFunctions))
				return true;
			else if (_userFunctionsByGuid.TryGetValue(guid, out ruleFunctions))
				return true;
			else
			{
				ruleFunctions = null;
				return false;
			}
		}

		public static Boolean TryGetFirstValue(Guid guid, out RuleFunction ruleFunction)
		{
			RuleFunction[] ruleFunctions;

			if (TryGetValue(guid, out ruleFunctions))
			{
				// For arrays stored by Add, First never fails, since each holds at least one
				// function.
				ruleFunction = ruleFunctions.First();
				return true;
			}
			else
			{
				ruleFunction = null;
				return false;
			}
		}


		public static Boolean TryGetValue(Guid guid, out String functionName)
		{
			RuleFunction[] ruleFunctions;

			if (_functionsByGuid.TryGetValue(guid, out ruleFunctions))
			{
				functionName = ruleFunctions.First().Name.Value;
				return true;
			}
			else if (_userFunctionsByGuid.TryGetValue(guid, out ruleFunctions))
			{
				functionName = ruleFunctions.First().Name.Value;
				return true;
			}
			else
			{
				functionName = null;
				return false;
			}
		}

		/// <summary>
		/// Names match in any case: "MYFUNC" is lowered to "myfunc" and the function's registered
		/// spelling is returned. A null candidate throws ArgumentNullException from
		/// TextInfo.ToLower.
		/// </summary>
		public static Boolean TryGetValue(String functionCandidate, out String functionName)
		{
			String lowercaseCandidate = CultureInfo.InvariantCulture.TextInfo.ToLower(functionCandidate);

			RuleFunction ruleFunction;
			if (_functionsByName.TryGetValue(lowercaseCandidate, out ruleFunction))
			{
				functionName = ruleFunction.Name.Value;
				return true;
			}
			else if (_userFunctionsByName.TryGetValue(lowercaseCandidate, out ruleFunction))
			{
				functionName = ruleFunction.Name.Value;
				return true;
			}
			else
			{
				functionName = null;
				return false;
			}
		}

		public static Boolean TryGetValue(String functionCandidate, out RuleFunction ruleFunction)
		{
			String lowercaseCandidate = CultureInfo.InvariantCulture.TextInfo.ToLower(functionCandidate);

			if (_functionsByName.TryGetValue(lowercaseCandidate, out ruleFunction))
				return true;
			else if (_userFunctionsByName.TryGetValue(lowercaseCandidate, out ruleFunction))
				return true;
			else
			{
				ruleFunction = null;
				return false;
			}
		}

		[Obfuscation]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static Boolean IsAggregateFunction(String functionCandidate)
		{
			RuleFunction aggregateFunction;
			// Only the first function registered under a lowercase name can count as aggregate
			// here.
			return _aggregateFunctionsByName.TryGetValue(CultureInfo.InvariantCulture.TextInfo.ToLower(functionCandidate), out aggregateFunction);
		}

		[Obfuscation]
		internal static Boolean IsAggregateFunction(RuleFunction functionCandidate)
		{
			RuleFunction aggregateFunction;
			return _aggregateFunctionsByName.TryGetValue(CultureInfo.InvariantCulture.TextInfo.ToLower(functionCandidate.Name.Value), out aggregateFunction);
		}

		#endregion
	}
}
