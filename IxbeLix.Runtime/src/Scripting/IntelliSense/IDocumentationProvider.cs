/*
 * Declares lookups of member documentation, each keyed by assembly name, member prefix and member
 * name.
 */
using System.Collections.Generic;
using System.Reflection;

namespace IxbeLix.Runtime.Scripting.IntelliSense
{
	[Obfuscation(ApplyToMembers = true)]
	interface IDocumentationProvider
	{
		string GetMemberSummary(string assemblyName, DocumentationProvider.MemberPrefix memberPrefix, string memberName);
		string GetMemberReturn(string assemblyName, DocumentationProvider.MemberPrefix memberPrefix, string memberName);
		/// <summary>
		/// Returns a string-to-string map of entries instead of a single text.
		/// </summary>
		Dictionary<string, string> GetMemberParameters(string assemblyName, DocumentationProvider.MemberPrefix memberPrefix, string memberName);
	}
}
