/*
 * Signals a products element whose type is not supported, as a kind of InvalidLicenseException,
 * with a serialization constructor that passes its state to the base.
 */
using System.Runtime.Serialization;
using System.ComponentModel;

namespace IxbeLix.Repository.Exceptions
{
	class InvalidProductTypeException : InvalidLicenseException
	{
		public InvalidProductTypeException(string productType)
			: base("The products element's type \"" + productType + "\" is not supported.") { }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public InvalidProductTypeException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
