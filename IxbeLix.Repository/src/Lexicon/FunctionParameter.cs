/*
 * Renders one parameter as signature text, with params arrays taking precedence over named
 * parameters; subclasses decide which form applies through the three abstract flags. The optional
 * tagger receives the finished text once.
 */
using IxbeLix.Common.Utilities;
using System;

namespace IxbeLix.Repository.Lexicon
{
	[Serializable]
	public abstract class FunctionParameter<TDataType> : IFunctionSignaturePart
	{
		protected readonly String _name;
		protected readonly TDataType _parameterType;
		
		protected FunctionParameter(String name, TDataType parameterType)
		{
			_name = name;
			_parameterType = parameterType;
		}

		public String Name
		{
			get
			{
				return _name;
			}
		}

		public TDataType ParameterType
		{
			get
			{
				return _parameterType;
			}
		}

		public abstract Boolean IsOptional
		{
			get;
		}

		public abstract Boolean IsNamed
		{
			get;
		}

		public abstract Boolean IsParamsArray
		{
			get;
		}

		String IFunctionSignaturePart.ToShortSignature(ElementTransform<String> escapeTagger)
		{
			// Short forms, for type int and name values: a params array gives "params int[]", a
			// named parameter gives "values:int", and a plain parameter gives "int".
			if(IsParamsArray)
			{
				if(escapeTagger != null)
					return escapeTagger(string.Format("params {0}[]", _parameterType));

				return string.Format("params {0}[]", _parameterType);
			}

			if(IsNamed)
			{
				if(escapeTagger != null)
					return escapeTagger(string.Format("{0}:{1}", _name, _parameterType));

				return string.Format("{0}:{1}", _name, _parameterType);
			}

			if(escapeTagger != null)
				return escapeTagger(_parameterType.ToString());

			// A null parameter type throws here, whereas String.Format in the other branches
			// renders it as empty.
			return _parameterType.ToString();
		}

		/// <summary>
		/// Long forms add the name, as in "params int[] values" and "int values"; the named form is
		/// the same as the short one.
		/// </summary>
		String IFunctionSignaturePart.ToLongSignature(ElementTransform<String> escapeTagger)
		{
			if(IsParamsArray)
			{
				if(escapeTagger != null)
					return escapeTagger(string.Format("params {0}[] {1}", _parameterType, _name));

				return string.Format("params {0}[] {1}", _parameterType, _name);
			}

			if(IsNamed)
			{
				if(escapeTagger != null)
					return escapeTagger(string.Format("{0}:{1}", _name, _parameterType));

				return string.Format("{0}:{1}", _name, _parameterType);
			}

			if(escapeTagger != null)
				return escapeTagger(string.Format("{0} {1}", _parameterType, _name));

			return string.Format("{0} {1}", _parameterType, _name);
		}
	}
}
