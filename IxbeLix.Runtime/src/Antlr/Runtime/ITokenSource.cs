namespace Antlr.Runtime
{
	/// <summary>
	/// A source of tokens must provide a sequence of tokens via <see cref="NextToken()"/>
	/// and also must reveal it's source of characters.
	/// </summary>
	internal interface ITokenSource
	{
		/// <remarks>
		/// Return a <see cref="IToken"/> object from your input stream (usually a CharStream).
		/// Do not fail/return upon lexing error; Keep chewing on the characters until
		/// you get a good one; errors are not passed through to the parser.
		/// </remarks>
	    IToken NextToken();

		/// <remarks>
		/// Where are you getting tokens from? normally the implication will simply be
		/// ANTLRStringStream or ANTLRFileStream.
		/// </remarks>
		string SourceName { get;}
	}
}
