/*
 * Reads C# source files, pulls attribute-like [Aspect_...] markers from the text above each class
 * declaration, groups them per class name in an AspectPackage, and then writes generated code for
 * each class through WriteLine. Collection runs first: RenderDirAspects or RenderFileAspects walks
 * files, CollectFileAspects splits each file into blocks that end at a class line, and
 * AspectParser turns each block into Aspect objects stored on a ClassAspectData. Writing then
 * looks up a template type named Aspect_<aspect name> for each aspect and calls its hooks in fixed
 * phases. ClassAspectData also derives entity-mapping code, table DDL and member declarations from
 * Property aspects and the Inherits links between collected classes. The package is the only
 * shared state, so all collecting must finish before writing for those links to resolve.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.IO;


namespace IxbeLix.Repository.Infos
{
	/// <summary>
	/// Templates receive this object as their TextTransformation parent, and every line this class
	/// emits goes through its WriteLine.
	/// </summary>
	class RenderAspectsStub : TextTransformation
	{
		public void WriteLine(string p)
		{ 
		}

		/// <summary>
		/// The whole tree is collected into one package before anything is written, so an Inherits
		/// link between classes in different files resolves when DerivedFrom and InheritedBy are
		/// evaluated during output.
		/// </summary>
		public void RenderDirAspects( DirectoryInfo dirInfo )
		{
			AspectPackage aspectPackage = new AspectPackage();
			this.CollectDirAspects( aspectPackage, dirInfo );
			this.WriteAspectPackage( aspectPackage );		
		}

		/// <summary>
		/// Same collect-then-write sequence for one file; inheritance resolves only among classes
		/// found in that file.
		/// </summary>
		public void RenderFileAspects(string fileName)
		{
			AspectPackage aspectPackage = new AspectPackage();
			this.CollectFileAspects(aspectPackage, fileName);
			this.WriteAspectPackage(aspectPackage);
		}

		// --------------------------- Collect Class Data -----------------------------------


		public void CollectDirAspects(AspectPackage aspectPackage, DirectoryInfo dirInfo)
		{
			// A directory's files are processed before its subdirectories, and this order fixes
			// the order of package.Classes and so of the output.
			foreach (FileInfo fileInfo in dirInfo.GetFiles("*.cs"))
			{
				this.CollectFileAspects(aspectPackage, fileInfo.FullName);
			}

			foreach (System.IO.DirectoryInfo subDirInfo in dirInfo.GetDirectories())
			{
				this.CollectDirAspects(aspectPackage, subDirInfo);
			}
		}

		public void CollectFileAspects(AspectPackage aspectPackage, string fileName)
		{
			// curNamespace and sourceLines are per file, so a block never carries across files; a
			// class before any namespace line gets an empty namespace.
			var lines = File.ReadAllLines(fileName);
			string curNamespace = "";

			// within namespace, within class

			string sourceLines = "";

			foreach (string line in lines)
			{
				// Whole-line comments are dropped, so a marker on a commented-out line never
				// enters the block; a marker after code on the same line is caught later by
				// IsLineCommentedOut.
				if (line.Trim().StartsWith("//"))
				{
					continue;
				}

				if (line.Trim().StartsWith("namespace"))
				{
					// The keyword is kept: "namespace A.B {" becomes "namespace A.B ", which
					// WriteAspects reopens by appending " {". Resetting sourceLines stops using
					// lines from being read as aspects of the first class.
					curNamespace = line.Trim().Replace("{", "");
					sourceLines = "";
				}

				// A class line is recognised only by " class " with spaces on both sides and no
				// double quote; "class Foo" at column 0 or a line with a string literal is added
				// to the block instead.
				if (line.Contains(" class ") && !line.Contains("\""))
				{
					// Previous lines should be callued a "aspect source block"
					// with aspect attributes inside.

					string rawClassDec = GetRawClassDeclaration(line);

					// The lines since the previous class or namespace line form this class's
					// block, so markers must sit between the prior class line and this one.
					ParseAspectsFromSourceCode( aspectPackage, curNamespace, rawClassDec, sourceLines );
					sourceLines = "";
				}
				else
				{
					// Lines are joined with CRLF; IsLineCommentedOut relies on these breaks to
					// find where a line starts.
					sourceLines += line + "\r\n";
				}
			}
		}


		private string GetRawClassDeclaration(string line)
		{
			// Remove after ':'
			// Remove '{' and after (block open)
			// Remove after '//' (comment)

			string ret = line.Trim();

			// Cutting at the first ':' also drops any '{' or comment after the base list: "public
			// class Foo : Bar { // x" gives "public class Foo".
			if (ret.Contains(":"))
			{
				ret = ret.Substring(0, ret.IndexOf(":")).Trim();
			}

			ret = ret.Replace("{", "").Trim();

			int commentStart = ret.IndexOf("//");

			// Removes a trailing comment and any space before it.
			if (commentStart != -1)
			{
				ret = ret.Substring(0, commentStart).Trim();
			}

			return ret;
		}

		private static void ParseAspectsFromSourceCode(AspectPackage aspectPackage, string namespaceDec, string classDec, string sourceLines)
		{
			// A class with no markers is never added to the package.
			var aspects = AspectParser.ParseAspectsFromSourceBlock(sourceLines);

			if (aspects.Count > 0)
			{
				// Lookup is by class name only, so declarations of one name in several files merge
				// into one entry that keeps the namespace and declaration seen first.
				ClassAspectData data = aspectPackage.GetClassAspectData( namespaceDec, classDec );

				foreach (Aspect aspect in aspects)
				{
					data.AddAspect(aspect);
				}
			}
		}


		// --------------------- Write Code -----------------------------


		private Type FindType(string typeName)
		{
			// Searches the assembly of this object's runtime type and matches the simple name
			// only, so the first type with that name in any namespace wins; null when none exists.
			foreach (var type in GetType().GetTypeInfo().Assembly.GetTypes())
			{
				if (type.Name == typeName)
				{
					return type;
				}
			}

			return null;
		}

		private IAutoGenTemplate GetTemplate(string aspectName)
		{
			// An aspect named "Property" maps to the class Aspect_Property.
			var aspectClassName = $"Aspect_{aspectName}";
			var aspectClassType = FindType( aspectClassName );

			if (aspectClassType != null)
			{
				// Activator.CreateInstance needs a public parameterless constructor; a new
				// instance is created on every call, so a template gets a fresh object in each
				// write phase and cannot keep state between phases.
				var template = Activator.CreateInstance( aspectClassType ) as IAutoGenTemplate;

				if( template == null )
				{
					WriteLine( "// Template Not IAutoGenTemplate: " + aspectClassName + "\r\n" );
				}

				return template;
			}

			// Usage aspects may lack a template and are skipped silently; any other missing
			// template is reported as a comment in the output and ignored.
			if (aspectClassName != "Aspect_Usage")
			{
				WriteLine( "// Template Type Not Found: " + aspectClassName + "\r\n" );
			}

			return null;
		}

		private void WriteAspectPackage(AspectPackage package)
		{
			foreach (ClassAspectData classAspectData in package.Classes)
			{
				if (classAspectData.SourceClassName == "ContainerInfo")
				{
					var efConfig = classAspectData.EFConfigCode;
				}

				WriteAspects( package, classAspectData );
			}
		}

		public void WriteAspects(AspectPackage package, ClassAspectData classAspectData)
		{
			// Phases run in this fixed order, and each phase visits the class's aspects in list
			// order, where AddAspect has put EntityConfiguration first.
			WriteLine(classAspectData.NamespaceDeclaration + " {\r\n");
	
			WriteBeforeClassBody( package, classAspectData );

			WriteClassDeclaration(package, classAspectData);

			WriteLine("{\r\n");

			// The Initialize method is emitted before any template's class-body code.
			WriteOnInitializeMethod(package, classAspectData);

			WriteClassBody( package, classAspectData );

			WriteLine("}// End Class \r\n");
			WriteLine(" }// End Name\r\n");
		}

		private void WriteBeforeClassBody(AspectPackage package, ClassAspectData classAspectData)
		{
			foreach (Aspect aspect in classAspectData.Aspects)
			{
				IAutoGenTemplate template = GetTemplate(aspect.Name);

				if (template != null)
				{
					template.WriteBeforeClassDeclaration(this, package, classAspectData, aspect);
				}
			}
		}

		private void WriteClassBody(AspectPackage package, ClassAspectData classAspectData)
		{
			foreach (Aspect aspect in classAspectData.Aspects)
			{
				IAutoGenTemplate template = this.GetTemplate( aspect.Name );

				if (template != null)
				{
					template.WriteInsideClassBody(this, package, classAspectData, aspect);
				}
			}
		}

		private void WriteClassDeclaration(AspectPackage package, ClassAspectData classAspectData)
		{
			string result = classAspectData.SourceClassDeclaration;
			List<string> additionsToClassDeclaration = new List<string>();

			foreach (Aspect aspect in classAspectData.Aspects)
			{
				IAutoGenTemplate template = GetTemplate(aspect.Name);

				if (template != null)
				{
					string d = template.GetClassDeclarationAdditions(package, classAspectData, aspect);

					// Identical additions from several aspects are emitted once; null means the
					// aspect adds nothing to the declaration.
					if (d != null && !additionsToClassDeclaration.Contains(d))
					{
						additionsToClassDeclaration.Add(d);
					}
				}
			}

			if (additionsToClassDeclaration.Count > 0)
			{
				// The raw declaration lost its own base list, so only template additions appear:
				// "public partial class Foo" with "IFoo" and "IInfo" becomes "public partial class
				// Foo:IFoo,IInfo"; with none it is written unchanged.
				result += ":" + string.Join(",", additionsToClassDeclaration);
			}

			WriteLine(result + "\r\n");
		}

		private void WriteOnInitializeMethod(AspectPackage package, ClassAspectData classAspectData)
		{
			// Get the details from the aspects to add to the constructor

			List<string> additionsToConstructor = new List<string>();

			foreach (Aspect aspect in classAspectData.Aspects)
			{
				IAutoGenTemplate template = this.GetTemplate( aspect.Name );

				if (template != null)
				{
					string e = template.GetOnInitializeAdditions(package, classAspectData, aspect);

					// Unlike declaration additions these are not de-duplicated; each non-null
					// string becomes one line, in aspect order.
					if (e != null)
					{
						additionsToConstructor.Add(e);
					}
				}
			}

			// What are we really gonna render?

			if (classAspectData.IsBaseClass)
			{
				// A class with no resolvable parent declares the virtual method; derived classes
				// override it and call base first, so ancestor additions run before their own.
				this.WriteLine("protected virtual void Initialize()");
				this.WriteLine("{");
			}
			else
			{
				// OnInitialize doesn't take parameters but we don't want it to be protected by "New" (for when Providers are encryptable)

				this.WriteLine("protected override void Initialize()");
				this.WriteLine("{");
				this.WriteLine("base.Initialize();");
			}

			foreach (string line in additionsToConstructor)
			{
				this.WriteLine(line);
			}

			this.WriteLine("}");
		}



		// ---------------------------- Helpers --------------------------------------



		public class AspectPackage
		{
			/// <summary>
			/// Filled only through GetClassAspectData, one entry per distinct class name.
			/// </summary>
			public List<ClassAspectData> Classes = new List<ClassAspectData>();

			public ClassAspectData GetClassAspectData( string nameSpaceDec, string rawClassDec )
			{
				string className = ParseClassNameFromClassDec( rawClassDec );

				foreach (ClassAspectData c in Classes)
				{
					if (c.SourceClassName == className)
					{
						return c;
					}
				}

				ClassAspectData data = new ClassAspectData( this, nameSpaceDec, rawClassDec, className );

				Classes.Add(data);

				return data;
			}

			/// <summary>
			/// Returns null rather than throwing when no collected class has that name.
			/// </summary>
			public ClassAspectData this[string className]
			{
				get
				{
					foreach (ClassAspectData c in Classes)
					{
						if (c.SourceClassName == className)
						{
							return c;
						}
					}

					return null;
				}
			}

			/// <summary>
			/// Takes the last space-separated word before any ':': "public partial class Foo : Bar"
			/// gives "Foo"; text without spaces is returned whole.
			/// </summary>
			public static string ParseClassNameFromClassDec(string rawClassDec)
			{
				// Starts at "public" 
				//   remove modifiers
				//   remove after first :
				//	 find name after class

				int locationOfInheritance = rawClassDec.IndexOf(":");

				if (locationOfInheritance != -1)
				{
					rawClassDec = rawClassDec.Substring(0, locationOfInheritance).Trim();
				}

				int locationOfClass = rawClassDec.LastIndexOf(" ");

				if (locationOfClass != -1)
				{
					return rawClassDec.Substring(locationOfClass + 1, rawClassDec.Length - locationOfClass - 1);
				}

				return rawClassDec;
			}

			public bool IsInfoClass(string className)
			{
				// "IInfo" counts as an info class without being collected; any other name must be
				// in the package.
				if (className == "IInfo")
				{
					return true;
				}

				return this[className] != null;
			}

			public string GetInterfaceNameForInfoClass(string className)
			{
				if (className == "IInfo")
				{
					return "IInfo";
				}

				ClassAspectData data = this[className];

				if (data != null)
				{
					return data.RuntimeInterfaceName;
				}

				return null;
			}

			/// <summary>
			/// Lower-cases the first character and appends "Text": "Status" gives "statusText", "X"
			/// gives "xText"; null or empty gives null.
			/// </summary>
			public static string GetEnumTextMemberName(string publicMemberName)
			{
				if (string.IsNullOrEmpty(publicMemberName))
				{
					return null;
				}

				// can't be entity key

				StringBuilder text = new StringBuilder();

				text.Append(publicMemberName.Substring(0, 1).ToLower());

				if (publicMemberName.Length > 1)
				{
					text.Append(publicMemberName.Substring(1));
				}

				text.Append("Text");

				return text.ToString();
			}

			/// <summary>
			/// Only the first character changes: "Title" gives "_title", "URL" gives "_uRL".
			/// </summary>
			public static string GetPrivateMemberName(string publicMemberName)
			{
				if (string.IsNullOrEmpty(publicMemberName))
				{
					return null;
				}

				StringBuilder text = new StringBuilder();

				text.Append("_");
				text.Append(publicMemberName.Substring(0, 1).ToLower());

				if (publicMemberName.Length > 1)
				{
					text.Append(publicMemberName.Substring(1));
				}

				return text.ToString();

			}

			public static string GetProtectedDBMemberName(string publicMemberName)
			{
				// "Title" gives "db_title"; concatenating null yields an empty string, so null or
				// empty input returns just "db".
				return "db" + GetPrivateMemberName(publicMemberName);
			}

		}




		/// <summary>
		/// Holds every aspect found for one class; the Inherits value of its EntityConfiguration
		/// aspect links it to other entries of the same package, and most derived members below
		/// walk those links.
		/// </summary>
		public class ClassAspectData
		{
			public AspectPackage Package;
			public string NamespaceDeclaration;
			public string SourceClassDeclaration;
			public string SourceClassName;
			/// <summary>
			/// EntityConfiguration aspects sit at the front, and synthetic Property aspects follow
			/// the aspect that caused them.
			/// </summary>
			public List<Aspect> Aspects = new List<Aspect>();

			public ClassAspectData(AspectPackage package, string namespaceDec, string rawClassDec, string className )
			{
				this.Package = package;
				this.NamespaceDeclaration = namespaceDec;
				this.SourceClassDeclaration = rawClassDec;
				this.SourceClassName = className;
			}

			/// <summary>
			/// Includes the Property aspects AddAspect adds by itself.
			/// </summary>
			public int Count
			{
				get { return this.Aspects.Count; }
			}

			public bool DirectlyInheritsFrom(string className)
			{
				// Only the first EntityConfiguration aspect's Inherits value counts, compared
				// exactly and case-sensitively; a class without that aspect inherits from nothing.
				const string InheritsProp = "Inherits";

				Aspect entityAspect = this.EntityConfiguration;

				if (entityAspect != null && entityAspect[InheritsProp] == className)
				{
					return true;
				}

				return false;
			}

			/// <summary>
			/// Yields all descendants depth-first, each child's descendants before the child: for A
			/// &lt;- B &lt;- C, A.InheritedBy gives C then B. Each level recurses, so the Inherits
			/// links are assumed to form no cycle.
			/// </summary>
			public IEnumerable<ClassAspectData> InheritedBy
			{
				get 
				{
					foreach (ClassAspectData other in this.Package.Classes)
					{
						if (other.DirectlyInheritsFrom( this.SourceClassName ))
						{
							foreach (var grandChild in other.InheritedBy)
							{
								yield return grandChild;
							}

							yield return other;
						}
					}
				}
			}

			/// <summary>
			/// Returns the first collected class whose name equals this class's Inherits value; a
			/// parent that was never collected gives null, and the class is then treated as a base
			/// class.
			/// </summary>
			public ClassAspectData DerivedFrom
			{
				get 
				{
					foreach (ClassAspectData other in this.Package.Classes)
					{
						if (this.DirectlyInheritsFrom(other.SourceClassName))
						{
							return other;
						}
					}

					return null;
				}
			}

			public bool HasRequiredInfoProviderAspect
			{
				get
				{
					foreach (Aspect aspect in this.Aspects)
					{
						if (aspect.Name == "IRequiresInfoProvider")
						{
							return true;
						}
					}

					return false;
				}
			}

			public bool AlreadyHasRequiredInfoProviderInBaseClass
			{
				get
				{
					// Walks ancestors only, starting at the parent, so the class's own aspect does
					// not count.
					for (var curParent = this.DerivedFrom; curParent != null; curParent = curParent.DerivedFrom)
					{
						if (curParent.HasRequiredInfoProviderAspect)
						{
							return true;
						}
					}

					return false;
				}
			}

			/// <summary>
			/// Aspect and property names used for exact, case-sensitive matching.
			/// </summary>
			public class Literals
			{
				public static string Property = "Property";
				public static string Usage = "Usage";
				public static string EntityConfiguration = "EntityConfiguration";
				public static string TableName = "TableName";
				public static string Inherits = "Inherits";
				public static string IsEntityKey = "IsEntityKey";
				public static string RuntimeInterface = "RuntimeInterface";
				public static string Name = "Name";
				public static string InfoForeignKey = "InfoForeignKey";
				public static string InfoStorageId = "InfoStorageId";
				public static string IsCollection = "IsCollection";
			}

			public Aspect RuntimeInterface
			{
				get 
				{
					foreach (var aspect in this.Aspects)
					{
						if (aspect.Name == Literals.RuntimeInterface)
						{
							return aspect;
						}
					}

					return null;
				}
			}

			public string RuntimeInterfaceName
			{
				get 
				{
					if (this.RuntimeInterface != null)
					{
						return RuntimeInterface[Literals.Name];
					}

					return null;
				}
			}

			/// <summary>
			/// Filtered lazily on each enumeration, so aspects added later are included.
			/// </summary>
			public IEnumerable<Aspect> Properties
			{
				get 
				{
					foreach (var aspect in this.Aspects)
					{
						if (aspect.Name == Literals.Property)
						{
							yield return aspect;
						}
					}
				}
			}

			public IEnumerable<Aspect> Usages
			{
				get
				{
					foreach (var aspect in this.Aspects)
					{
						if (aspect.Name == Literals.Usage)
						{
							yield return aspect;
						}
					}
				}
			}

			/// <summary>
			/// The key always comes from the root of the chain: a derived class delegates upward
			/// and its own IsEntityKey flags are ignored. The flag must be the exact string "true".
			/// </summary>
			public Aspect EntityKeyProperty
			{
				get 
				{
					if (this.DerivedFrom != null)
					{
						return this.DerivedFrom.EntityKeyProperty;
					}

					foreach (var property in this.Properties)
					{
						if (property[Literals.IsEntityKey] == "true")
						{
							return property;
						}
					}

					return null;
				}
			}

			public Aspect EntityConfiguration
			{
				get 
				{
					foreach (var aspect in this.Aspects)
					{
						if (aspect.Name == Literals.EntityConfiguration)
						{
							return aspect;
						}
					}

					return null;
				}
			}

			/// <summary>
			/// The class's own TableName wins, else the nearest ancestor's; null when no class in
			/// the chain sets one.
			/// </summary>
			public string TableName
			{
				get 
				{
					if (this.EntityConfiguration != null && this.EntityConfiguration[Literals.TableName] != null)
					{
						return this.EntityConfiguration[Literals.TableName];
					}

					if (this.DerivedFrom != null)
					{
						return this.DerivedFrom.TableName;
					}

					return null;
				}
			}

			/// <summary>
			/// Entries are equal when "MemberName as DataType" matches; the first is kept, and a
			/// same-named property of another type is kept separately.
			/// </summary>
			private void AddDistinctProp(List<PropData> list, PropData data)
			{
				foreach (PropData d in list)
				{
					if (d.ToString() == data.ToString())
					{
						// This can happen when we CUT an IInfo into a storage interface along with the base elements.
						// the code that was generated for the base element is the same.

						return;
					}
				}

				list.Add(data);
			}

			private ClassAspectData RootBaseClass
			{
				get 
				{
					if (this.DerivedFrom != null)
					{
						return this.DerivedFrom.RootBaseClass;
					}

					return this;
				}
			}

 
			/// <summary>
			/// With includeDerivedClassesProps the list covers this class and every descendant,
			/// each PropData flagged by whether its own class is a base class: on root R with child
			/// D, R's "Title" maps to Title while D's "Note" maps to db_note.
			/// </summary>
			private List<PropData> GetPropData(bool includeDerivedClassesProps)
			{
				var result = new List<PropData>();

				foreach (Aspect propAspect in this.Properties)
				{
					var data = new PropData(propAspect, this.IsBaseClass);

					AddDistinctProp(result, data);
				}

				if (includeDerivedClassesProps)
				{
					foreach (var curClass in this.InheritedBy)
					{
						var curPropDataList = curClass.GetPropData(true);

						foreach (PropData d in curPropDataList)
						{
							AddDistinctProp(result, d);
						}
					}
				}

				return result;
			}

			/// <summary>
			/// HasKey is written only for a root class with a key, then one Case per descendant
			/// followed by this class, then ToTable: for root A with child B the cases are B then
			/// A.
			/// </summary>
			public string EFConfigCode
			{
				get
				{
					StringBuilder text = new StringBuilder();

					if (this.EntityKeyProperty != null)
					{
						if (DerivedFrom == null)
						{
							text.AppendFormat("this.HasKey( info => info.{0} );", EntityKeyProperty["Name"]);
							text.AppendLine();
						}
					}
					else
					{
						text.AppendLine("// --- Entity Key Not Found ---");
					}

					text.AppendLine("this.MapHierarchy()");

					foreach (ClassAspectData type in this.InheritedBy)
					{
						WriteEFCaseConfig( text, type );
					}

					WriteEFCaseConfig( text, this );

					// A null TableName formats as an empty string, giving ToTable( "" ).
					text.AppendFormat(".ToTable( \"{0}\" );", this.TableName);

					return text.ToString();
				}
			}

			private void WriteEFCaseConfig(StringBuilder sb, ClassAspectData type)
			{
				// Each case sets Discriminator to the class name, the value held by the
				// Discriminator column that TableDDLText creates.
				sb.AppendLine( ".Case<" + type.SourceClassName + ">( info => new");
				sb.AppendLine( "{");

				if (type.DerivedFrom == null)
				{
					// Only a root type lists field mappings, and they cover all descendants'
					// properties through GetPropData(true).
					type.AppendEFConfigFieldMappings(sb);
				}

				sb.AppendLine( "Discriminator = \"" + type.SourceClassName + "\"" );
				sb.AppendLine("} )");
			}

			private void AppendEFConfigFieldMappings(StringBuilder sb)
			{
				// Each mapping is "Member = info.DBMember," with a trailing comma; properties with
				// no DB member name, such as InfoForeignKey ones, are left out.
				foreach (PropData propData in this.GetPropData(true))
				{
					if (propData.IsEnum)
					{
						sb.AppendFormat("{0} = info.{1},", propData.MemberName, propData.DBMemberName);
						sb.AppendLine();
					}
					else if (propData.DBMemberName != null)
					{
						sb.AppendFormat("{0} = info.{1},", propData.MemberName, propData.DBMemberName);
						sb.AppendLine();
					}
				}
			}

			/// <summary>
			/// True also when Inherits names a class that was never collected, since DerivedFrom is
			/// then null.
			/// </summary>
			public bool IsBaseClass
			{
				get
				{
					return this.DerivedFrom == null;
				}
			}

			/// <summary>
			/// Deduplication compares the full column text, so one name with two types gives two
			/// columns. "Price" as decimal gives "[Price] numeric "; a key gives "[Id] guid PRIMARY
			/// KEY NOT NULL" whatever its type.
			/// </summary>
			private void AppendDistinctColumnDDL(List<string> cols, string name, string dataType, bool isPrimaryKey)
			{
				string col = "";

				if (isPrimaryKey)
				{
					col = string.Format("[{0}] guid PRIMARY KEY NOT NULL", name );
				}
				else
				{
					// Not Null is specified if there's a PRIMARY KEY on primary key columns, here we can be nullable

					col = string.Format("[{0}] {1} ", name, GetSQLTypeFromClrType(dataType));
				}

				if (!cols.Contains(col))
				{
					cols.Add(col);
				}
			}

			/// <summary>
			/// Only a root class produces DDL, one table for the whole hierarchy; derived classes
			/// return an empty string.
			/// </summary>
			public string TableDDLText
			{
				get
				{
					if(this.DerivedFrom != null)
					{
						return "";
					}

					StringBuilder sb = new StringBuilder();

					sb.AppendFormat("DROP TABLE IF EXISTS [{0}];", this.TableName);
					sb.AppendLine();

					sb.AppendFormat("CREATE TABLE [{0}] ", this.TableName);
					sb.AppendLine("(");

					List<string> columns = new List<string>();

					AppendTableDDLColumns( columns );

					// Discriminator is added after every property column, as nvarchar, to hold the
					// value set in each EF case.
					AppendDistinctColumnDDL(columns, "Discriminator", "string", false);

					sb.AppendLine(string.Join(",\r\n", columns));

					sb.AppendLine(");");

					return sb.ToString();
				}
			}

			/// <summary>
			/// Checks run in a fixed order (enum, InfoForeignKey with no column, InfoStorageId,
			/// entity key, plain DataType), and a property matching several takes the first.
			/// Descendants' columns follow in InheritedBy order.
			/// </summary>
			private void AppendTableDDLColumns(List<string> columns)
			{
				// Assumes we're getting run from a base class

				foreach (Aspect property in this.Properties)
				{
					string name = property[Literals.Name];

					if (property["IsEnum"] == "true")
					{
						AppendDistinctColumnDDL(columns, name, "string", false);
					}
					else if (property[Literals.InfoForeignKey] != null)
					{
						// Do Nothing		
					}
					else if (property[Literals.InfoStorageId] != null)
					{
						if (property[Literals.IsCollection] == "true")
						{
							// The column is named after the InfoStorageId value, not the property
							// Name; collections are stored as text, single references as guid.
							AppendDistinctColumnDDL( columns, property[Literals.InfoStorageId], "string", false );
						}
						else
						{
							AppendDistinctColumnDDL( columns, property[Literals.InfoStorageId], "Guid", false );
						}
					}
					else if (property[Literals.IsEntityKey] == "true")
					{
						AppendDistinctColumnDDL( columns, name, "Guid", true );
					}
					else
					{
						// A missing or unmapped DataType makes GetSQLTypeFromClrType throw, which
						// stops DDL generation.
						AppendDistinctColumnDDL( columns, name, property["DataType"], false );
					}
				}

				foreach (ClassAspectData type in this.InheritedBy)
				{
					type.AppendTableDDLColumns(columns);
				}
			}

			private string GetSQLTypeFromClrType(string clrDataType)
			{
				// Matching is case-sensitive except String/string, so "Int32", "Bool" or null
				// reach the default and throw.
				switch (clrDataType)
				{
					case "String":
					case "string":
						return "nvarchar";
					case "Guid":
						return "guid";
					case "int":
						return "int";
					case "decimal":
						return "numeric";
					case "bool":
						return "boolean";
					case "DateTime":
						return "datetime";
					case "memo":
						return "blob";
					default:
						throw new Exception("Unhandled CLR to DB Type " + clrDataType);
				}
			}

			/// <summary>
			/// Only a root class emits declarations, and only for descendants' properties, since
			/// root properties are flagged IsOnBaseClass; enums are excluded. A derived string
			/// "Note" gives "protected string db_note{get; set;}".
			/// </summary>
			public string GetProtectedDBMemberDeclarations()
			{
				if (this.DerivedFrom != null)
				{
					return "";
				}

				List<PropData> propsData = this.GetPropData(true);

				StringBuilder sb = new StringBuilder();

				foreach (PropData propData in propsData)
				{
					if (propData.DBMemberName != null && !propData.IsOnBaseClass && !propData.IsEnum)
					{
						string line = string.Format("protected {0} {1}", propData.DBDataType, propData.DBMemberName ) + "{get; set;}";

						sb.AppendLine(line);
					}
				}

				return sb.ToString();
			}


			/// <summary>
			/// Naming for one Property aspect: MemberName is the mapped member, DBMemberName what
			/// entity mapping refers to, DBDataType its stored type.
			/// </summary>
			private class PropData
			{
				public bool IsEnum;
				public string DataType;
				public bool IsOnBaseClass;
				public string MemberName;
				public string DBMemberName;
				public string ObjectAccessorName;
				public string DBDataType;
				
				public bool IsKeysCollection;
				public bool IsEntityKey;
				public bool IsRelationalCollection;

				public PropData( Aspect propAspect, bool isBaseClass )
				{
					IsOnBaseClass = isBaseClass;
					IsEnum = propAspect["IsEnum"] == "true";
					DataType = propAspect["DataType"];
					IsEntityKey = propAspect["IsEntityKey"] == "true";

					// InfoForeignKey properties carry no member or DB name, which keeps them out
					// of field mappings and DB member declarations.
					if (propAspect[Literals.InfoForeignKey] != null)
					{
						if (propAspect[Literals.IsCollection] == "true")
						{
							this.IsRelationalCollection = true;
						}

						this.ObjectAccessorName = propAspect["Name"];
						this.MemberName = null;
						this.DBMemberName = null;
						this.DBDataType = null;
						return;
					}
					else if (IsEnum)
					{
						MemberName = propAspect["Name"];
						// Enums always get the db-prefixed name, even on a base class, and are
						// stored as String; the early return skips the rule below.
						this.DBMemberName = AspectPackage.GetProtectedDBMemberName( this.MemberName );
						this.DBDataType = "String";
						return;
					}
					else if (propAspect[Literals.InfoStorageId] != null)
					{
						MemberName = propAspect[Literals.InfoStorageId];
						ObjectAccessorName = propAspect["Name"];

						if (propAspect[Literals.IsCollection] == "true")
						{
							this.IsKeysCollection = true;

							// NH pulls these out from a semi-colon list of guid text

							DBDataType = "String";
						}
						else
						{
							this.DBDataType = "Guid";
						}
					}
					else
					{
						this.MemberName = propAspect[Literals.Name];
						this.DBDataType = DataType;
					}

					// Base-class members map directly; derived-class members map through a
					// db-prefixed name, e.g. "Note" to "db_note".
					if (this.IsOnBaseClass)
					{
						this.DBMemberName = this.MemberName;
					}
					else
					{
						this.DBMemberName = AspectPackage.GetProtectedDBMemberName(this.MemberName);
					}
				}

				public bool IsCollection
				{
					get
					{
						return this.IsKeysCollection || this.IsRelationalCollection;
					}
				}

				public override string ToString()
				{
					// Serves as the identity in AddDistinctProp; a foreign-key property gives " as
					// <DataType>" because MemberName is null.
					return string.Format("{0} as {1}", this.MemberName, this.DataType);
				}
			}

			/// <summary>
			/// EntityConfiguration is inserted at index 0, so with two, the later one comes first
			/// and is what EntityConfiguration returns. Some aspects add synthetic Property aspects
			/// by parsing fixed text and calling this method again; those add nothing further.
			/// </summary>
			internal void AddAspect(Aspect aspect)
			{
				if (aspect.Name == "EntityConfiguration")
				{
					this.Aspects.Insert(0, aspect);
				}
				else
				{
					this.Aspects.Add(aspect);
				}

				if (aspect.Name == "SourceDefInfo")
				{
					string sourceDefInfoSymbolAspect = "Property(Name = \"SourceDefInfo\", DataType = \"SourceDefInfo\", InfoStorageId = \"SourceDefGuid\", OnInterface = true)";
					this.AddAspect(AspectParser.ParseSingleAspect(sourceDefInfoSymbolAspect));
				}

				if (aspect.Name == "IInfo")
				{
					string infoIdDefInterfaceAspect = "Property(Name = \"InfoId\", DataType = \"int\", OnInterface = true)";
					this.AddAspect(AspectParser.ParseSingleAspect(infoIdDefInterfaceAspect));
				}

				string val;

				// A collection property "Tags" also gets a bool property "Tags_HasMembers"; Name
				// is read with the dictionary indexer, so a collection property without Name
				// throws KeyNotFoundException.
				if (aspect.Name == "Property" && aspect.Props.TryGetValue("IsCollection", out val) && val == "true")
				{
					string propertyName = aspect.Props["Name"];
					string hasMembersInterfaceAspect = @"Property(Name = """ + propertyName + @"_HasMembers"", DataType = ""bool"", OnInterface = true)";

					this.AddAspect(AspectParser.ParseSingleAspect(hasMembersInterfaceAspect));
				}
			}

			public override string ToString()
			{
				return this.SourceClassName;
			}
		}

		/// <summary>
		/// One parsed marker: Name is the text after "Aspect_" up to '(', and Props holds its
		/// name/value pairs with case-sensitive keys.
		/// </summary>
		public class Aspect
		{
			public string Name;
			public Dictionary<string, string> Props = new Dictionary<string, string>();
			public string AspectRawText;

			/// <summary>
			/// A missing property reads as null, so callers compare values directly instead of
			/// checking presence.
			/// </summary>
			public string this[string propName]
			{
				get
				{
					string val;

					if (Props.TryGetValue(propName, out val))
					{
						return val;
					}

					return null;
				}
			}

			public string this[string propName, string defaultValue]
			{
				get
				{
					string val;

					if (Props.TryGetValue(propName, out val))
					{
						return val;
					}

					return defaultValue;
				}
			}
		}

		public static class AspectParser
		{
			/// <summary>
			/// Property( Name = "X", Flag = true ) gives Name "Property", then the text between '('
			/// and the last character yields Name = X and Flag = true.
			/// </summary>
			public static Aspect ParseSingleAspect(string rawText)
			{
				rawText = rawText.Trim();

				Aspect a = new Aspect();
				a.AspectRawText = rawText;

				// Example: [Aspect_Property( Name = "Dsiaplay Name", DataType = "string" )]
				//			[Aspect_IRequiresInfoProvider]

				if (!rawText.Contains("("))
				{
					// Simple Aspect
					a.Name = rawText;
				}
				else
				{
					// Complex Aspect

					int locationOfFirstParen = rawText.IndexOf("(");
					// The name is not trimmed, so "Property (" gives "Property " and no matching
					// template type is found.
					a.Name = rawText.Substring(0, locationOfFirstParen);

					// Drops the final character, assuming the trimmed text ends with ')'.
					string propData = rawText.Substring(locationOfFirstParen + 1, rawText.Length - locationOfFirstParen - 2);

					ParseMode parseMode = ParseMode.CollectingName;

					string curName = "";
					string curValue = "";

					foreach (char c in propData)
					{
						switch (parseMode)
						{
							case ParseMode.CollectingName:
								{
									if (c == '=')
									{
										parseMode = ParseMode.LookingForValueStart;
									}
									else if (char.IsWhiteSpace(c))
									{
										// Ignore
									}
									else
									{
										// Whitespace in names is skipped and any other character
										// joins the name, including a comma, so "A, B = 1" stores
										// "A,B" = 1.
										curName += c.ToString();
									}
								} break;

							case ParseMode.LookingForValueStart:

								if (char.IsWhiteSpace(c))
								{
									// Ignore
								}
								else if (c == '"')
								{
									parseMode = ParseMode.ReadingQuotedValue;
								}
								else
								{
									// Unquoted values drop inner whitespace: "a b" reads as "ab".
									curValue = c.ToString();
									parseMode = ParseMode.ReadingUnQuotedValue;
								}

								break;

							case ParseMode.ReadingQuotedValue:

								if (c == '"')
								{
									parseMode = ParseMode.FinishedReadingQuotedValue;
								}
								else if (c == '\\')
								{
									// A backslash escapes the next character: \t gives a tab,
									// anything else is taken literally, so \" adds a quote without
									// ending the value.
									parseMode = ParseMode.ReadingCharAfterControlChar;
								}
								else
								{
									curValue += c.ToString();
								}
								break;

							case ParseMode.ReadingCharAfterControlChar:

								if (c == 't')
								{
									curValue += "\t";
								}
								else
								{
									curValue += c.ToString();
								}

								parseMode = ParseMode.ReadingQuotedValue;
								break;

							case ParseMode.ReadingUnQuotedValue:
								if (char.IsWhiteSpace(c))
								{
									// Ignore?
								}
								else if (c == ',')
								{
									a.Props[curName] = curValue;
									curName = "";
									curValue = "";
									parseMode = ParseMode.CollectingName;
								}
								else
								{
									curValue += c.ToString();
								}
								break;

							case ParseMode.FinishedReadingQuotedValue:

								// After a closing quote everything up to the next comma is
								// ignored.
								if (c == ',')
								{
									a.Props[curName] = curValue;
									curName = "";
									curValue = "";
									parseMode = ParseMode.CollectingName;
								}
								break;
						}
					}

					// The last pair has no trailing comma and is stored here; a repeated name
					// overwrites the earlier value.
					if (curName.Trim().Length > 0)
					{
						// Last property and value

						a.Props[curName] = curValue;
						curName = "";
						curValue = "";
					}
				}


				return a;
			}

			private enum ParseMode { CollectingName, LookingForValueStart, ReadingQuotedValue, ReadingCharAfterControlChar, FinishedReadingQuotedValue, ReadingUnQuotedValue }

			public static string CleanAspectSourceBlock(string sourceBlock)
			{
				// Only a single space after '[' is normalized; more spaces leave the marker
				// unfound.
				sourceBlock = sourceBlock.Replace("[ Aspect", "[Aspect");

				return sourceBlock;
			}

			public static List<Aspect> ParseAspectsFromSourceBlock(string sourceBlock)
			{
				sourceBlock = CleanAspectSourceBlock(sourceBlock);

				List<Aspect> aspects = new List<Aspect>();

				// Contents run to the first ']' after the start, so a value holding ']' is cut
				// short; with no ']' at all, end is -1 and Substring throws.
				string startToken = "[Aspect_";
				string endToken = "]";

				int start = sourceBlock.IndexOf(startToken, 0);

				while (start > 0)
				{
					int end = sourceBlock.IndexOf(endToken, start);

					int q = start + startToken.Length;

					string rawAspectContents = sourceBlock.Substring(q, end - q);

					// A commented-out marker is skipped, but the search still resumes after its
					// ']'.
					if (!IsLineCommentedOut(sourceBlock, start))
					{
						aspects.Add(AspectParser.ParseSingleAspect(rawAspectContents));
					}

					start = sourceBlock.IndexOf(startToken, end);
				}

				return aspects;
			}

			/// <summary>
			/// Scans backward from the marker to the previous line break; any '//' on that stretch,
			/// even inside a string, marks it commented out. Reaching the block start without a
			/// break counts as not commented.
			/// </summary>
			public static bool IsLineCommentedOut(string sourceBlock, int position)
			{
				// Moving back through the string
				// If we run into "//" before \n \r or ""
				// then we're commented out

				while (position >= 0)
				{
					if (sourceBlock.Length > position + 1 && sourceBlock.Substring(position, 2) == "//")
					{
						return true;
					}

					var cur = sourceBlock[position];

					if (cur == '\n' || cur == '\r' || cur == '\u000c' )
					{
						return false;
					}

					position--;
				}

				return false;
			}

		}


		/// <summary>
		/// Implemented by classes named Aspect_&lt;aspect name&gt;; WriteAspects calls the four
		/// methods in declaration order, each on a fresh instance, and null from either Get method
		/// adds nothing.
		/// </summary>
		public interface IAutoGenTemplate
		{
			void WriteBeforeClassDeclaration(TextTransformation parent, AspectPackage aspectPackage, ClassAspectData classAspects, Aspect thisAspect);
			string GetClassDeclarationAdditions(AspectPackage aspectPackage, ClassAspectData classAspects, Aspect thisAspect);
			string GetOnInitializeAdditions(AspectPackage aspectPackage, ClassAspectData classAspects, Aspect thisAspect);
			void WriteInsideClassBody(TextTransformation parent, AspectPackage aspectPackage, ClassAspectData classAspects, Aspect thisAspect);
		}
	}
}
