/*
 * Holds one named field value together with its data type, and all three can be changed after
 * construction.
 */
using IxbeLix.Repository.Infos;
namespace IxbeLix.Runtime.Engine.Data
{
	internal sealed class QueryParameter
	{
		string _fieldName;
		object _fieldValue;
		DataTypeInfo _fieldDataType;

		/// <summary>
		/// Arguments are stored as given without checks, so a null name or type is kept.
		/// </summary>
		public QueryParameter(string fieldName, DataTypeInfo fieldDataType, object fieldValue)
		{
			_fieldName = fieldName;
			_fieldDataType = fieldDataType;
			_fieldValue = fieldValue;
		}
		
		public string FieldName
		{
			get { return _fieldName; }
			set { _fieldName = value; }
		}
		
		public DataTypeInfo FieldDataType
		{
			get { return _fieldDataType; }
			set { _fieldDataType = value; }
		}

		public object FieldValue
		{
			get { return _fieldValue; }
			set { _fieldValue = value; }
		}
	}
}
