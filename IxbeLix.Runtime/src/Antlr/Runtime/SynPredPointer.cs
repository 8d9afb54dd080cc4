namespace Antlr.Runtime
{
	/// <summary>
	/// A pointer to a predicated grammar action.
	/// </summary>
	/// <remarks>
	/// A syntactic predicate method pointer.
	/// The C# idiom (a delegate) is much more toublesome to handle
	/// automatically and therefore using .NET delegate methods to make this work cleanly
	/// I have defined the only delegate method we need here so the users
	/// of ANTLR do not have to define it.
	/// </remarks>
	internal delegate void SynPredPointer();
}
