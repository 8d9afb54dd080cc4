/*
 * Declares a script object with string-keyed members, method calls by name, copying, a prototype
 * and a class name, and listings of its members, properties and methods.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace IxbeLix.Runtime.Scripting
{
	internal interface IScriptObject
	{
		object this[string key] { get; set; }
		object Invoke(string method, params dynamic[] args);

		IScriptObject Copy();

		IScriptObject Prototype { get; }

		string Class { get; }
		string ToString();

		IEnumerable<string> Members { get; }
		IEnumerable<string> Properties { get; }
		IEnumerable<string> Methods { get; }
	}
}
