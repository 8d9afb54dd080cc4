namespace Antlr.Runtime {
 /// <summary>
 /// Common constant values, placed outside CharStream since it is
 /// generic--not only need for CharStreams.
 /// </summary>
 internal enum CharStreamConstants
 {

	 /// <summary>
	 /// This is the value we return from ANTLRStringStream.LA and Read when we hit the end of the line; i.e.,
	 /// character lookahead beyond the end of the buffer.
	 /// </summary>
	 EOF = -1
 }
}
