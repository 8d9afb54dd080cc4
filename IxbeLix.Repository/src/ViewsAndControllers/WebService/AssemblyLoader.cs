/*
 * Loads an assembly from a file path; callable across application domains by reference.
 */
using System;
using System.Reflection;

namespace IxbeLix.Repository.ViewsAndControllers.WebService
{
	internal sealed class AssemblyLoader : MarshalByRefObject
	{
		public Assembly LoadAssembly(string assemblyPath, string pdbPath = null)
		{
			// Loads into whichever application domain hosts this object.
			return Assembly.LoadFrom(assemblyPath);
		}
	}

}
