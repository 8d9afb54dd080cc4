using System;
using System.CodeDom;
using System.CodeDom.Compiler;

namespace IxbeLix.Common.Xml.Proxy
{
	/// <summary>
	/// The generated code of a service proxy and where and how to compile it.
	/// </summary>
	public sealed class ProxyCode
	{
		public ProxyCode(CodeCompileUnit compileUnit, CodeDomProvider provider, CodeGeneratorOptions options, string outputAssemblyPath, Action<CompilerParameters> addParameters)
		{
			CompileUnit = compileUnit;
			Provider = provider;
			Options = options;
			OutputAssemblyPath = outputAssemblyPath;
			AddParameters = addParameters;
		}

		public CodeCompileUnit CompileUnit { get; }

		public CodeDomProvider Provider { get; }

		public CodeGeneratorOptions Options { get; }

		/// <summary>
		/// The file the proxy assembly is written to.
		/// </summary>
		public string OutputAssemblyPath { get; }

		/// <summary>
		/// Adds to the compiler parameters (e.g. embedded resources) before compiling; may be null.
		/// </summary>
		public Action<CompilerParameters> AddParameters { get; }
	}
}
