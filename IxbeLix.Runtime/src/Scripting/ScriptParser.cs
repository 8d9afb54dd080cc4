using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Scripting;


namespace IxbeLix.Runtime.Scripting
{
    internal static class ScriptParser
    {
	    public static IEnumerable<string> Keywords { get { return TScriptReader.Keywords; } }

        /// <summary>
        /// Parses the specified script and returns the root <see cref="StatementNode"/> node of the resulting AST.
        /// <exception cref="InvalidOperationException">Thrown if the <paramref name="script"/> argument is null, empty or whitespace.</exception>
        /// </summary>
        public static StatementNode Parse(string script)
        {
            // Whitespace-only text is rejected here rather than parsed to an empty program;
            // InvalidOperationException is used, not ArgumentException.
            if (string.IsNullOrWhiteSpace(script))
				throw new InvalidOperationException("Script cannot be empty or null.");
			using (var reader = new StringReader(script))
				return Parse(reader);
        }

        public static StatementNode Parse(TextReader reader)
        {
			if (reader == null)
				throw new InvalidOperationException("Script cannot be empty or null.");
			// Uses the defaults: no AST recovery and validation on, so any error node throws
			// ScriptParserException.
			return TScriptReader.FromTextReader(reader);
        }
    }
}
