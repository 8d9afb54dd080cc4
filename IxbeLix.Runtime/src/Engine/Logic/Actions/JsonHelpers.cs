/*
 * Extension helpers over Newtonsoft.Json's JsonTextReader. SkipToken consumes the value that
 * follows the reader's current position, including any nested arrays and objects. Prettify
 * rewrites a JSON string with indented formatting.
 */
using System.IO;
using Newtonsoft.Json;

namespace IxbeLix.Runtime.Engine.Logic.Actions
{
    internal static class JsonHelpers
    {
        public static void SkipToken(this JsonTextReader reader )
        {
            // Depth counts open arrays and objects. A scalar value leaves it at 0, so the loop
            // stops after one read. Example: for the value [1,[2]] depth goes 1, 2, 1, 0 and the
            // loop stops on the outer end token.
            var depth = 0;
            do
            {
                // At end of input Read returns false and the loop stops, even if depth is above 0.
                if (!reader.Read())
                {
                    break;
                }
                var tokenType = reader.TokenType;
                if (IsStartToken(tokenType))
                {
                    depth++;
                }
                else if (IsEndToken(tokenType))
                {                    
                    depth--;
                }
            } while( depth > 0 );
        }

        private static bool IsStartToken( JsonToken tokenType )
        {
            return tokenType == JsonToken.StartArray || tokenType == JsonToken.StartObject;
        }

        private static bool IsEndToken(JsonToken tokenType)
        {
            return tokenType == JsonToken.EndArray || tokenType == JsonToken.EndObject;
        }

        internal static string Prettify(string json )
        {
            using (var stringReader = new StringReader(json))
            using( var stringWriter = new StringWriter() )
            using (var reader = new JsonTextReader(stringReader))
            using (var writer = new JsonTextWriter(stringWriter) {Formatting = Formatting.Indented})
            {
                // WriteToken copies the tokens read from the input into the indented writer, whose
                // text is returned.
                writer.WriteToken( reader );

                return stringWriter.ToString();
            }
        }
    }
}
