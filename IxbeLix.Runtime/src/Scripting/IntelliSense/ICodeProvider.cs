/*
 * Declares lookups for compilation units and applications by GUID, plus a settable current
 * application.
 */
using System;
using System.Reflection;
using IxbeLix.Runtime.Scripting.Reflection;

namespace IxbeLix.Runtime.Scripting.IntelliSense
{
	[Obfuscation(ApplyToMembers = true)]
	internal interface ICodeProvider
	{
		CompilationUnit GetCompilationUnit(Guid guid);
		/// <summary>
		/// Resolves a name as seen at a given source location inside the given compilation unit.
		/// </summary>
		RSObjectInfo GetObjectInfo(CompilationUnit context, string name, Microsoft.Scripting.SourceLocation location);
		RSApplicationInfo GetApplication(Guid guid);
		RSApplicationInfo CurrentApplication { get; set; }
	}
}
