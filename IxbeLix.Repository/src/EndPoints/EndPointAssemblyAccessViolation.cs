/*
 * Records one endpoint-assembly access problem as a kind plus an optional detail, and later turns
 * it into a CompileError for the assembly definition it came from.
 */
using System;

namespace IxbeLix.Repository.EndPoints
{
	internal readonly struct EndPointAssemblyAccessViolation
	{
		private EndPointAssemblyAccessViolation(Kind kind, string detail)
		{
			ViolationKind = kind;
			Detail = detail;
		}

		public Kind ViolationKind { get; }
		public string Detail { get; }

		/// <summary>
		/// Detail is null for this kind, the class name for ClassAssemblyNameRequired, and the
		/// referenced assembly name for AssemblyNotAllowed. ToCompileError passes it on unchanged.
		/// </summary>
		public static EndPointAssemblyAccessViolation EndpointAssemblyNameRequired() => new EndPointAssemblyAccessViolation(Kind.EndpointAssemblyNameRequired, null);
		public static EndPointAssemblyAccessViolation ClassAssemblyNameRequired(string className) => new EndPointAssemblyAccessViolation(Kind.ClassAssemblyNameRequired, className);
		public static EndPointAssemblyAccessViolation AssemblyNotAllowed(string assemblyName) => new EndPointAssemblyAccessViolation(Kind.AssemblyNotAllowed, assemblyName);

		public CompileError ToCompileError(AssemblyDef sourceDef)
		{
			switch (ViolationKind)
			{
				case Kind.EndpointAssemblyNameRequired:
					return RepositoryValidationErrors.EndPointAssemblyNameRequired(sourceDef);
				case Kind.ClassAssemblyNameRequired:
					return RepositoryValidationErrors.EndPointClassAssemblyNameRequired(sourceDef, Detail);
				case Kind.AssemblyNotAllowed:
					return RepositoryValidationErrors.EndPointAssemblyAccessRestricted(sourceDef, Detail);
				// A default instance has kind EndpointAssemblyNameRequired, the enum's zero value.
				// This branch is therefore reached only for a Kind cast from an integer outside
				// the three members.
				default:
					throw new System.InvalidOperationException($"Unknown endpoint-assembly access violation kind: {ViolationKind}");
			}
		}

		public enum Kind
		{
			EndpointAssemblyNameRequired,
			ClassAssemblyNameRequired,
			AssemblyNotAllowed
		}
	}
}
