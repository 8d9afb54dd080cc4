/*
 * Holds a mutable name and untyped value pair; the constructor and both setters store whatever is
 * given, including null.
 */
namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Data
{
	internal sealed class FunctionParameter
	{
		public FunctionParameter(string name, object value)
		{
			_name = name;
			_value = value;
		}

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public object Value
		{
			get { return _value; }
			set { _value = value; }
		}

		private string _name;
		private object _value;
	}
}
