/*
 * Helpers shared by function builders that take collection arguments. MakeCollectionEvalInfo
 * chooses which FunctionEvalInfo factory builds the collection evaluation. It looks at whether the
 * builder declares sort and filter argument positions, with -1 meaning none, and whether the call
 * supplied an argument at those positions. VerifyCanCastToBool checks that an evaluated expression
 * can stand as a Boolean condition.
 */
using System;
using IxbeLix.Repository.Expressions;


namespace IxbeLix.Repository.Infos.Builders
{
	internal static class FunctionBuilderArgUtility
	{
		/// <summary>
		/// Compares names ordinally while ignoring case.
		/// </summary>
		public static readonly StringComparer OrdinalCaseInsensitiveComparer = StringComparer.OrdinalIgnoreCase;

		public static EvalSchemaContext GetMemberSchemaContext(EvalSchemaContext schemaContext, CheckedEvalToCollection collectionArgEval)
		{
			return FunctionEvalInfo.GetMemberSchemaContext(schemaContext, collectionArgEval);
		}

		/// <summary>
		/// Optional arguments that the call leaves out fall back to a less specific evaluation.
		/// With collection 0, sort 1 and filter 2, a call with one argument gives a plain
		/// collection, two give a sorted collection, and three give a sorted, filtered collection.
		/// args[collectionArgIndex] is read on every path, so that index must be within the
		/// supplied arguments.
		/// </summary>
		public static CheckedEvalToCollection MakeCollectionEvalInfo(BuildEngine engine, BuildTaskFrame taskFrame,
			EvalSchemaContext schemaContext, int collectionArgIndex, int sortArgIndex, int filterArgIndex,
			ArgumentListNode args)
		{
			if (sortArgIndex == -1 && filterArgIndex == -1)
			{
				return FunctionEvalInfo.MakeGetCollectionEvalInfo(engine, taskFrame, schemaContext, args[collectionArgIndex]);
			}

			if (sortArgIndex == -1)
			{
				// has filter
				if (args.Count <= filterArgIndex)
				{
					return FunctionEvalInfo.MakeGetCollectionEvalInfo(engine, taskFrame, schemaContext, args[collectionArgIndex]);
				}

				return FunctionEvalInfo.MakeGetFilteredCollectionEvalInfo(engine, taskFrame, schemaContext, args[collectionArgIndex], args[filterArgIndex]);
			}

			if (filterArgIndex == -1)
			{
				// has sort
				if (args.Count <= sortArgIndex)
				{
					return FunctionEvalInfo.MakeGetCollectionEvalInfo(engine, taskFrame, schemaContext, args[collectionArgIndex]);
				}

				return FunctionEvalInfo.MakeGetSortedCollectionEvalInfo(engine, taskFrame, schemaContext, args[collectionArgIndex], args[sortArgIndex]);
			}

			// both sort and filter
			if (args.Count <= filterArgIndex)
			{
				if (args.Count <= sortArgIndex)
				{
					return FunctionEvalInfo.MakeGetCollectionEvalInfo(engine, taskFrame, schemaContext, args[collectionArgIndex]);
				}

				return FunctionEvalInfo.MakeGetSortedCollectionEvalInfo(engine, taskFrame, schemaContext, args[collectionArgIndex], args[sortArgIndex]);
			}

			return FunctionEvalInfo.MakeGetSortedFilteredCollectionEvalInfo(engine, taskFrame, schemaContext, args[collectionArgIndex], args[sortArgIndex], args[filterArgIndex]);
		}


        /// <summary>
        /// Returns the input unchanged when it passes, so a caller can wrap a build call in it.
        /// </summary>
        internal static EvalInfo VerifyCanCastToBool(BuildEngine engine, EvalInfo evalInfo)
        {
            // An expression with no known result type is let through rather than rejected.
            if (evalInfo.ResultDataType == null)
            {
                return evalInfo;
            }

            // Any result type that supports an equality comparison with the engine's Boolean type
            // is accepted, not only Boolean itself.
            if (evalInfo.ResultDataType.SupportsEqualityComparisonWith(engine.DataTypes.Boolean))
            {
                return evalInfo;
            }

            throw new BuildException(
                AuthoringErrorMessages.Factory.UnableToResolveExpressionToABooleanValue(evalInfo.ExpressionSyntax)); 
        }
    }
}
