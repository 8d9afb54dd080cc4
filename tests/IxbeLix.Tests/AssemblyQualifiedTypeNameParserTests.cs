using IxbeLix.Repository.Utilities;
using Xunit;

namespace IxbeLix.Tests
{
	public class AssemblyQualifiedTypeNameParserTests
	{
		[Fact]
		public void AssemblyNameFollowsTheTypeNameOutsideGenericBrackets()
		{
			// The comma inside [[A.B, X]] belongs to the generic argument, so only the text after
			// the closing brackets names the assembly.
			Assert.Equal("Lib", AssemblyQualifiedTypeNameParser.GetEmbeddedAssemblyName("Ns.List`1[[A.B, X]], Lib, Version=1.0"));
			Assert.Null(AssemblyQualifiedTypeNameParser.GetEmbeddedAssemblyName("Ns.List`1[[A.B, X]]"));
		}
	}
}
