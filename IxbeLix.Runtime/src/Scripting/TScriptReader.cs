/*
 * Turns script text into a StatementNode tree in two passes: RSLexer and RSParser build a syntax
 * tree, then RSTree walks that tree to produce the result. Failures become ScriptParserException
 * with the line, column and token index where they are known. The short overloads use recoverAST
 * false and validateAST true.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Antlr.Runtime;
using Antlr.Runtime.Tree;


namespace IxbeLix.Runtime.Scripting
{
	internal static class TScriptReader
	{
		public static IEnumerable<string> Keywords => RSParser.Keywords;

		public static StatementNode FromTextReader(TextReader reader)
		{
			return FromTextReader(reader, false, true);
		}

		public static StatementNode FromTextReader(TextReader reader, bool recoverAST, bool validateAST)
		{
			// The whole reader is read into one string before lexing starts.
			var lexer = new RSLexer(new ANTLRStringStream(reader.ReadToEnd()));

			CommonTokenStream tokenStream = null;
			try
			{
				tokenStream = new CommonTokenStream(lexer);
			}
			catch (RecognitionException e)
			{
				throw new ScriptParserException(
					RuntimeErrorMessageFactory.ScriptParserExceptionPassthru(e.Message),
					e.Line, e.CharPositionInLine, e.Index);
			}

			var parser = new RSParser(tokenStream) { RecoverAST = recoverAST };
			RSParser.program_return pResult = null;
			try
			{
				// Parse the script and get an AST
				pResult = parser.program();
			}
			catch (RecognitionException e)
			{
				throw new ScriptParserException(RuntimeErrorMessageFactory.ScriptParserExceptionPassthru(e.Message), e.Line, e.CharPositionInLine, e.Index);
			}
			catch (Exception e)
			{
				// Other failures take a location from the parser's ParseStack when it holds any
				// entry; otherwise the original exception is rethrown unchanged.
				if(parser.ParseStack.Count() > 0)
					throw new ScriptParserException(RuntimeErrorMessageFactory.ScriptParserExceptionPassthru(e.Message), parser.ParseStack.First());
				throw;
			}

			// Convert the AST to a TScript AST
			var treeNodeStream = new CommonTreeNodeStream(pResult.Tree);
			// The tree parser receives the original token stream along with the recovery and
			// validation flags.
			var treeParser = new RSTree(treeNodeStream) {OriginalTokens = tokenStream, RecoverAST = recoverAST, ValidateAST = validateAST};
			var tResult = treeParser.program();
			CheckAndThrowRecoveryErrors(tResult.Start);

			// Return the TScript AST
			return tResult.result;
		}

		private static void CheckAndThrowRecoveryErrors(BaseTree progTree)
		{
			// Only the root's direct children are scanned, and the first CommonErrorNode found
			// throws. With a trapped exception, the message names that token's text and position;
			// otherwise it uses the node's text and the node's own position.
			if (progTree.Children != null)
			{
				foreach (var tree in progTree.Children)
				{
					if (tree is CommonErrorNode)
					{
						var cen = tree as CommonErrorNode;
						var synError = cen.trappedException;
						if (synError != null)
							throw new ScriptParserException(
								RuntimeErrorMessageFactory.ScriptParserSyntaxErrorFoundNear(synError.Token.Text),
								synError.Line, synError.CharPositionInLine, synError.Index);
						
						throw new ScriptParserException(
							RuntimeErrorMessageFactory.ScriptParserExceptionPassthru(tree.ToString()),
							cen.Line, cen.CharPositionInLine, cen.Token.TokenIndex);
					}
				}
			}
		}

		public static StatementNode FromString(string script)
		{
			return FromString(script, false, true);
		}

		public static StatementNode FromString(string script, bool recoverAST, bool validateAST)
		{
			using (var reader = new StringReader(script))
			{
				return FromTextReader(reader, recoverAST, validateAST);
			}
		}
	}
}
