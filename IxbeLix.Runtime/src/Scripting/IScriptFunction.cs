/*
 * Declares a callable script function and the argument values it leaves after running.
 */
using System.Collections.Generic;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime.Scripting
{
	internal interface IScriptFunction
	{
		dynamic Invoke(params dynamic[] args);
		IDictionary<string, object> PostExecutionArgumentValues { get; }
	}
}
