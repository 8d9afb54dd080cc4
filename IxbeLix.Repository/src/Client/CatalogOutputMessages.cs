/*
 * Holds fixed user-facing texts for catalog operations, plus a formatter that adds an exception's
 * type name after its message.
 */
using System;
using System.ServiceModel;

namespace IxbeLix.Repository.Client
{
	public static class CatalogOutputMessages
	{
		public static string GetMessage( Exception ex )
		{
			// For example, an InvalidOperationException with message "Bad" gives "Bad
			// (InvalidOperationException)"; a null ex throws NullReferenceException.
			return ex.Message + " (" + ex.GetType().Name + ")";
		}

		public static readonly string GenericCatalogError = "Error occurred. Please try again";
		public static readonly string ExclusiveRuleAppAccessNeeded = "You must first checkout the Ruleapp and schema in order to perform this operation";
		public static readonly string CannotShareSameNameDef = "Cannot share the def.The ruleapp already has a def with same name.";
		public static readonly string CheckOutSuccess = "CheckOut was successfull.";
	}
}
