/*
 * Enumerates a three-way result: candidate one, candidate two, or equivalent.
 */
namespace IxbeLix.Runtime
{
	internal enum Candidate
	{
		One,
		Two,
		Equivalent
	}
}
