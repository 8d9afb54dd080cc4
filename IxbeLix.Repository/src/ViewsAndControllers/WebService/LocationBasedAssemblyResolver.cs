using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using IxbeLix.Common.Exceptions;

namespace IxbeLix.Repository.ViewsAndControllers.WebService
{
	[Serializable]
	internal sealed class LocationBasedAssemblyResolver
	{
		private readonly HashSet<string> _discoveryPaths;
		private readonly AssemblyLoader _loader;
		public LocationBasedAssemblyResolver()
		{

			_discoveryPaths = new HashSet<string>();
			_loader = new AssemblyLoader();
		}

		public void AddDiscoveryPath(string path)
		{

			if (!String.IsNullOrEmpty(path))
			{
				// Turns the path into its full path, so a relative path and its absolute form
				// count as one entry.
				var dirPath = new DirectoryInfo(path);
				if (!_discoveryPaths.Contains(dirPath.FullName))
				{
					_discoveryPaths.Add(dirPath.FullName);
				}
			}
		}

		public Assembly Resolve(object sender, ResolveEventArgs args)
		{
			var requestedAssembly = new AssemblyName(args.Name);
			foreach (var discoveryPath in _discoveryPaths)
			{
				var assemblyFullPath = Path.Combine(discoveryPath, String.Format("{0}.dll", requestedAssembly.Name));
				if (File.Exists(assemblyFullPath))
				{
					return _loader.LoadAssembly(assemblyFullPath, null);
				}
			}
			// Returning null tells the runtime that this handler could not supply the assembly.
			return null;
		}
	}
}
