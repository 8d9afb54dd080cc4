/*
 * Holds one overload's parameters, copied on construction, and renders them between
 * subclass-defined start and end delimiters, joined by the subclass's separator. The long form
 * puts a space after each separator; the short form does not.
 */
using IxbeLix.Common.Utilities;
using System;
using System.Text;

namespace IxbeLix.Repository.Lexicon
{
	[Serializable]
	public abstract class FunctionParameterList<TDataType, TParameter> : IFunctionSignaturePart
		where TParameter : FunctionParameter<TDataType>
	{
		#region Private Fields

		protected readonly TParameter[] _parameters;
		/// <summary>
		/// Set once from the constructor's array and equal to the number of stored parameters.
		/// </summary>
		public readonly Int32 Length;

		#endregion

		#region Constructors

		protected FunctionParameterList(TParameter[] parameters)
		{
			this.Length = parameters.Length;
			_parameters = new TParameter[this.Length];
			// Copying keeps later changes to the caller's array from altering this list.
			parameters.CopyTo(_parameters, 0);
		}

		#endregion

		#region Public Properties

		public TParameter this[int index]
		{
			get
			{
				// Throws IndexOutOfRangeException for an index outside 0 to Length - 1.
				return _parameters[index];
			}
		}

		protected abstract String StartDelimiter { get; }
		protected abstract String ListSeparator { get; }
		protected abstract String EndDelimiter { get; }

		#endregion

		#region Public Functions

		String IFunctionSignaturePart.ToLongSignature(ElementTransform<String> escapeTagger)
		{
			String signature;

			// An empty list yields just the delimiters, for example "()" when the delimiters are
			// "(" and ")".
			if(_parameters.Length == 0)
				signature = StartDelimiter + EndDelimiter;
			else
			{
				StringBuilder sb = new StringBuilder();

				IFunctionSignaturePart parameter = _parameters[0];
				sb.Append(parameter.ToLongSignature(null));

				// Starting at 1 puts the separator only between items: with "(", "," and ")" and
				// parameters int a and string b, this gives "(int a, string b)".
				for(Int32 i = 1; i < _parameters.Length; i++)
				{
					sb.Append(ListSeparator);
					sb.Append(" ");

					parameter = _parameters[i];
					sb.Append(parameter.ToLongSignature(null));
				}

				signature = StartDelimiter + sb + EndDelimiter;
			}

			// The tagger runs once on the whole list, so each parameter's text
			// is passed through it once.
			if(escapeTagger != null)
				return escapeTagger(signature);

			return signature;
		}

		String IFunctionSignaturePart.ToShortSignature(ElementTransform<String> escapeTagger)
		{
			String signature;

			if (_parameters.Length == 0)
				signature = StartDelimiter + EndDelimiter;
			else
			{
				StringBuilder sb = new StringBuilder();

				IFunctionSignaturePart parameter = _parameters[0];
				sb.Append(parameter.ToShortSignature(null));

				// This is the same walk without the space, so the example above becomes
				// "(int,string)".
				for (Int32 i = 1; i < _parameters.Length; i++)
				{
					sb.Append(ListSeparator);

					parameter = _parameters[i];
					sb.Append(parameter.ToShortSignature(null));
				}

				signature = StartDelimiter + sb + EndDelimiter;
			}

			if (escapeTagger != null)
				return escapeTagger(signature);

			return signature;
		}

		#endregion
	}
}
