/*
 * Decides whether an author may assign a value to a data type, returning the refusal message
 * through an out parameter. Also casts data type infos to container or collection infos, raising a
 * BuildException instead of an InvalidCastException when the cast fails.
 */
using IxbeLix.Common;

namespace IxbeLix.Repository.Infos
{
	internal static class DataTypeInfoExtentions
	{
		public static bool DataTypeSupportsAuthoredValueAssignment(this DataTypeInfo dataType, out BuildErrorMessage reason)
		{
			if (dataType.IsPrimitive || dataType.IsEntity)
			{
				reason = null;
				return true;
			}
			// Checked before the complex tests so a complex collection that maps to a primitive
			// collection is accepted; other complex collections fall through to a refusal below.
			if (dataType.IsComplexCollection)
			{
				if (dataType.ToCollectionInfo().MapsToPrimitiveCollection)
				{
					reason = null;
					return true;
				}
			}

			if (dataType.IsComplex)
			{
				reason = AuthoringErrorMessages.Factory.AuthorAssignmentOfComplexFieldsIsNotSupported();
				return false;
			}
			else if (dataType.IsComplexCollection)
			{
				reason = AuthoringErrorMessages.Factory.AuthorAssignmentOfComplexCollectionsIsNotSupported();
				return false;
			}
			if (dataType.IsCollection)
			{
				reason = AuthoringErrorMessages.Factory.AuthorAssignmentOfCollectionsIsNotSupported();
				return false;
			}
			reason = AuthoringErrorMessages.Factory.AuthorAssignmentOfInternalDatatypeIsNotSupported(dataType.Name);
			return false;
		}

		static TOut CheckedDirectCast<TOut, TIn>(TIn objToCast, string errorMessageIfNotOfType)
			where TOut : TIn
			where TIn : class
		{
			// A null argument also fails the is test, so null input throws as well; a blank
			// message is replaced with one naming both types.
			if (!(objToCast is TOut))
			{
				if (string.IsNullOrWhiteSpace(errorMessageIfNotOfType))
				{
					errorMessageIfNotOfType = string.Format("Internal error.  Unable to convert from {0} to {1}", typeof(TIn).Name, typeof(TOut).Name);
				}
				throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage(errorMessageIfNotOfType));
			}
			return (TOut)objToCast;
		}

		public static ContainerInfo ToContainerInfo(this DataTypeInfo objToCast, string errorMessageIfNotOfType = null)
		{
			return CheckedDirectCast<ContainerInfo, DataTypeInfo>(objToCast, errorMessageIfNotOfType);
		}

		public static CollectionInfo ToCollectionInfo(this DataTypeInfo objToCast, string errorMessageIfNotOfType = null)
		{
			return CheckedDirectCast<CollectionInfo, DataTypeInfo>(objToCast, errorMessageIfNotOfType);
		}
	}
}
