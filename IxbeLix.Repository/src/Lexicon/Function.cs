/*
 * Describes a callable in a signature table: a name keyword, a return type, and one parameter list
 * per overload. GetSignature picks an overload by index and joins the return type with the short
 * or long text produced by the name and that list, shaped by the name's category.
 */
using System;

namespace IxbeLix.Repository.Lexicon
{
	[Serializable]
	public abstract class Function<TDataType, TParameterList, TParameter>
		where TParameterList : FunctionParameterList<TDataType, TParameter>
		where TParameter : FunctionParameter<TDataType>
	{
		protected readonly Keyword _name;
		protected readonly TDataType _returnType;
		protected readonly TParameterList[] _parameters;

		protected Function(Keyword name, TDataType returnType, params TParameterList[] overloads)
		{
			_name = name;
			_returnType = returnType;
			// Copies the overloads so that later changes to the caller's array do not reach this
			// instance; Parameters still hands out this internal array.
			_parameters = new TParameterList[overloads.Length];
			overloads.CopyTo(_parameters, 0);
		}

		public Keyword Name
		{
			get
			{
				return _name;
			}
		}

		public TDataType ReturnType
		{
			get
			{
				return _returnType;
			}
		}

		public TParameterList[] Parameters
		{
			get
			{
				return _parameters;
			}
		}

		public String GetSignature()
		{
			return GetSignature(false, 0);
		}

		public String GetSignature(Boolean useLongFormat)
		{
			return GetSignature(useLongFormat, 0);
		}

		public virtual String GetSignature(Boolean useLongFormat, Int32 overloadIndex)
		{
			// An index outside the overload array, including 0 when there are no overloads, throws
			// IndexOutOfRangeException.
			TParameterList parameterList = _parameters[overloadIndex];

			IFunctionSignaturePart signatureName = _name;
			IFunctionSignaturePart signatureParameterList = parameterList;

			String name, parameters;

			if(useLongFormat)
			{
				name = signatureName.ToLongSignature(null);
				parameters = signatureParameterList.ToLongSignature(null);
			}
			else
			{
				name = signatureName.ToShortSignature(null);
				parameters = signatureParameterList.ToShortSignature(null);
			}

			switch(_name.Category)
			{
				// Example: return type int, name Max and a list rendered as "(int,int)" give "int
				// Max(int,int)"; an Operator named + gives "int operator+(int,int)". Any other
				// category falls through to the throw.
				case KeywordCategory.Function: return String.Format("{0} {1}{2}", _returnType, name, parameters);
				case KeywordCategory.Operator: return String.Format("{0} operator{1}{2}", _returnType, name, parameters);
			}

			throw ExceptionFactory.UnexpectedEnumValue(_name.Category);
		}
	}
}
