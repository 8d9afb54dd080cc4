/*
 * Extracts the assembly name from an assembly-qualified type name. It takes the first token after
 * the type name, where tokens are split by commas and whitespace, and brackets keep generic
 * argument lists together.
 */
using System;

namespace IxbeLix.Repository.Utilities
{
    static class AssemblyQualifiedTypeNameParser
    {
        public static string GetEmbeddedAssemblyName(string typeFullName)
        {
            if(string.IsNullOrWhiteSpace(typeFullName)) { return null; }
            var bracketDepth = 0;
            var start = -1;
            var end = -1;
            // Example: 'List`1[[Int32, CoreLib]], AppLib, Culture=neutral'. The comma inside the
            // brackets is passed over at depth 2, the comma after ']]' ends the type name, and
            // 'AppLib' is returned.
            for(var i = 0; i < typeFullName.Length; i++)
            {
                var ch = typeFullName[i];
                if(start == -1)
                {
                    if(  !IsDelimiter(ch) )
                    {
                        start = i;
                    }
                    continue;
                }

                if( ch == '[' )
                {
                    bracketDepth++;
                    continue;
                }

                if( ch == ']' )
                {
                    bracketDepth--;
                    continue;
                }

                if( bracketDepth == 0 && IsDelimiter(ch) )
                {
                    end = i;
                    break;
                }
            }
            // The result is null when the type name runs to the end of the string, as with
            // 'System.String', or when only delimiters follow it.
            if(end == -1)
            {
                return null;
            }
            var assemblyStart = end;
            while( assemblyStart < typeFullName.Length && IsDelimiter(typeFullName[assemblyStart]) )
            {
                assemblyStart++;
            }
            if(assemblyStart >= typeFullName.Length)
            {
                return null;
            }
            var assemblyEnd = assemblyStart;
            while( assemblyEnd < typeFullName.Length && !IsDelimiter(typeFullName[assemblyEnd]) )
            {
                assemblyEnd++;
            }
            return typeFullName.Substring(assemblyStart, assemblyEnd - assemblyStart);
        }

        private static bool IsDelimiter(char c)
        {
            return c == ',' || char.IsWhiteSpace(c);
        }


    }
}
