using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository;

namespace IxbeLix.Repository.Expressions
{
	/// <summary>
	/// Enum specifying the type of operator used in the operator node
	/// </summary>
	[Serializable()]
	public enum OperatorType
	{
		/// <summary>
		/// Explicit numeric values keep serialized data stable.
		/// </summary>
		Unspecified = 0,
		Logical =1,
		Mathmatical=2,
		Comparison=3
	}
}
