/*
 * Parses a data URI into a string, which is declared never null.
 */
using System;
using IxbeLix.Annotations;

namespace IxbeLix.Repository.Licensing
{
	internal interface IDataUriParser
	{
		[NotNull]
		string Parse([NotNull] Uri dataUri);
	}
}
