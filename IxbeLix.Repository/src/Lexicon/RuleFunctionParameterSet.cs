/*
 * A params-array parameter of data type Set that groups member parameters. The members are copied
 * into a private array on construction and are listed as numbered repetitions when signatures and
 * documentation are rendered.
 */
using System;

namespace IxbeLix.Repository.Lexicon
{
	[Serializable]
	sealed class RuleFunctionParameterSet : RuleFunctionParameter
	{
		private readonly RuleFunctionParameter[] _parameters;

		public RuleFunctionParameterSet(string name, RuleDocumentation documentation, params RuleFunctionParameter[] parameters)
			: base(name, RuleFunctionDataType.Set, documentation, true, false, false)
		{
			_parameters = new RuleFunctionParameter[parameters.Length];
			parameters.CopyTo(_parameters, 0);
		}

		public RuleFunctionParameter[] Parameters
		{
			get { return _parameters; }
		}
	}
}
