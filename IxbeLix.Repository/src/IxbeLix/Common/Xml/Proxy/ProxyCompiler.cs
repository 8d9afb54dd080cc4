using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Common.Xml.Proxy
{
	/// <summary>
	/// Compiles generated service proxy code into an assembly file.
	/// </summary>
	public static class ProxyCompiler
	{
		/// <summary>
		/// Framework assemblies every generated proxy may refer to.
		/// </summary>
		private static readonly string[] DefaultReferences =
		{
			"System.dll",
			"System.Core.dll",
			"System.Data.dll",
			"System.Xml.dll",
			"System.Runtime.Serialization.dll",
			"System.ServiceModel.dll",
			"System.Web.Services.dll"
		};

		/// <summary>
		/// Writes the code out with the code generator options, compiles it into the output file
		/// and loads the result. Compile errors are reported as a RuleException holding the
		/// first error and the number of the others.
		/// </summary>
		public static Assembly CompileAssembly(ProxyCode proxyCode)
		{
			string outputPath = proxyCode.OutputAssemblyPath;
			string outputDirectory = Path.GetDirectoryName(outputPath);
			if (!string.IsNullOrEmpty(outputDirectory))
				Directory.CreateDirectory(outputDirectory);

			string source;
			using (var writer = new StringWriter())
			{
				proxyCode.Provider.GenerateCodeFromCompileUnit(proxyCode.CompileUnit, writer, proxyCode.Options);
				source = writer.ToString();
			}

			var parameters = new CompilerParameters
			{
				GenerateExecutable = false,
				GenerateInMemory = false,
				OutputAssembly = outputPath,
				TempFiles = new TempFileCollection(TempStore.GetTempPath(TempStore.TempFileCategory.Compilation), false)
			};
			parameters.ReferencedAssemblies.AddRange(DefaultReferences);
			foreach (string reference in proxyCode.CompileUnit.ReferencedAssemblies)
			{
				if (!parameters.ReferencedAssemblies.Contains(reference))
					parameters.ReferencedAssemblies.Add(reference);
			}

			proxyCode.AddParameters?.Invoke(parameters);

			CompilerResults results = proxyCode.Provider.CompileAssemblyFromSource(parameters, source);
			var errors = results.Errors.Cast<CompilerError>().Where(e => !e.IsWarning).ToList();
			if (errors.Count > 0)
			{
				string message = errors.Count > 1
					? string.Format("{0} and {1} others", errors[0].ErrorText, errors.Count - 1)
					: errors[0].ErrorText;
				throw new RuleException("Unable to compile the web service proxy: " + message);
			}

			return Assembly.LoadFrom(outputPath);
		}

		/// <summary>
		/// The file name (without extension) made into a valid CLR identifier: characters that
		/// are not letters, digits or '_' become '_', and a leading digit gets a '_' in front.
		/// </summary>
		public static string CreateClrSafeName(string name)
		{
			if (string.IsNullOrEmpty(name))
				return "_";

			string baseName = Path.GetFileNameWithoutExtension(name);
			var sb = new StringBuilder(baseName.Length + 1);
			foreach (char c in baseName)
			{
				sb.Append(char.IsLetterOrDigit(c) || c == '_' ? c : '_');
			}
			if (sb.Length == 0 || char.IsDigit(sb[0]))
				sb.Insert(0, '_');
			return sb.ToString();
		}
	}
}
