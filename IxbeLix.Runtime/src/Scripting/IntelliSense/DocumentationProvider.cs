/*
 * Reads XML documentation files for assemblies and extracts a member's summary, returns and param
 * texts, flattening inline tags into single-line plain text. Each public query builds an XPath
 * from the member's prefix and name. On first use it loads the assembly's XML file from a fixed
 * list of probe folders and caches the parsed XmlDocument per assembly name. A lookup that finds
 * no file or no member yields an empty string or an empty dictionary, not null.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using static System.Environment;
using System.Xml.XPath;
using System.Globalization;
using Microsoft.Scripting.Runtime;

namespace IxbeLix.Runtime.Scripting.IntelliSense
{
    /// <summary>
    /// IntelliSense proxied Documentation provider executing on a background thread.
    /// </summary>
    [System.Reflection.Obfuscation(ApplyToMembers = true)]
    class DocumentationProvider : IDocumentationProvider
    {
        // Fields...
        public static readonly char[] WhitespaceChars = new char[] { '\n', '\r', ' ' };
        public const char Whitespace = ' ';
        public const char PrefixDelimiter = ':';
        public const string XmlDocExtension = ".xml";
        /// <summary>
        /// Holds only successful loads. A missing file is not remembered, so every later query for
        /// that assembly probes the file system again.
        /// </summary>
        private readonly Dictionary<string, XmlDocument> _assemblyCache = new Dictionary<string, XmlDocument>();
        // Methods...
        /// <summary>
        /// Returns the summary documentation for a member.
        /// </summary>
        public string GetMemberSummary(string assemblyName, MemberPrefix memberPrefix, string memberName)
        {
            XPathNavigator memberNav = GetMemberNav(assemblyName, memberPrefix, memberName);
            if (memberNav != null)
            {
                XPathNavigator summaryNav = memberNav.SelectSingleNode("summary");
                if (summaryNav != null)
                {
                    return GetNodeText(summaryNav);
                }
                return String.Empty;
            }
            return String.Empty;
        }
        /// <summary>
        /// Returns the return documentation for a member.
        /// </summary>
        public string GetMemberReturn(string assemblyName, MemberPrefix memberPrefix, string memberName)
        {
            XPathNavigator memberNav = GetMemberNav(assemblyName, memberPrefix, memberName);
            if (memberNav != null)
            {
                XPathNavigator returnNav = memberNav.SelectSingleNode("returns");
                if (returnNav != null)
                {
                    return GetNodeText(returnNav);
                }
                return String.Empty;
            }
            return String.Empty;
        }
        /// <summary>
        /// Returns the parameter documentation for a member.
        /// </summary>
        public Dictionary<string, string> GetMemberParameters(string assemblyName, MemberPrefix memberPrefix, string memberName)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            XPathNavigator memberNav = GetMemberNav(assemblyName, memberPrefix, memberName);
            if (memberNav != null)
            {
                // Each param's name attribute becomes the key. Dictionary.Add throws if two param
                // elements share a name, and a missing name attribute yields the empty-string key.
                foreach (XPathNavigator paramNav in memberNav.Select("param"))
                {
                    result.Add(paramNav.GetAttribute("name", ""), GetNodeText(paramNav));
                }
            }
            return result;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool LoadAssemblyDocumentation(string assemblyName)
        {
            // Probes four locations in order and stops at the first file found. The cache key is
            // the exact assemblyName string, so different spellings of one assembly are loaded
            // separately.
            if (!_assemblyCache.ContainsKey(assemblyName))
            {
                // Check for XML file in the Current Directory...
                // Example: For mscorlib.dll, check for System.XML file in the current directory...
                var path = Path.Combine(Path.GetDirectoryName(typeof(DocumentationProvider).GetTypeInfo().Assembly.Location), assemblyName + XmlDocExtension);
                // The first probe uses the folder of the assembly that contains
                // DocumentationProvider, not the process working directory; for example,
                // assemblyName "System" looks for System.xml there.
                if (File.Exists(path))
                {
                    using (var fs = File.OpenRead(path))
                    {
                        XmlDocument mscorDoc = new XmlDocument();
                        // XmlDocument.Load throws on malformed XML. The exception leaves the
                        // query, and nothing is cached for that name.
                        mscorDoc.Load(fs);
                        _assemblyCache.Add(assemblyName, mscorDoc);
                    }
                    return true;
                }
                // Check for XML file in the Current OS Directory...
                // Example: For mscorlib.dll, check for System.XML file in the current OS directory...
                path = Path.Combine(Path.Combine(Path.GetDirectoryName(typeof(object).GetTypeInfo().Assembly.Location),
                    CultureInfo.CurrentCulture.TwoLetterISOLanguageName), assemblyName + XmlDocExtension);
                // The second probe is a subfolder next to the core library, named by the current
                // culture's two-letter code, such as "en".
                if (File.Exists(path))
                {
                    using (var fs = File.OpenRead(path))
                    {
                        XmlDocument mscorDoc = new XmlDocument();
                        mscorDoc.Load(fs);
                        _assemblyCache.Add(assemblyName, mscorDoc);
                    }
                    return true;
                }

                // Check for XML file in an alternate directory...
                // Example: [C:\Program Files\Reference Assemblies\Microsoft\Framework\.NETFramework\Vx.0]
                path = Path.Combine(GetFolderPath(SpecialFolder.ProgramFiles) + "\\Reference Assemblies\\Microsoft\\Framework\\.NETFramework\\v" + "4.0", assemblyName + XmlDocExtension);
                // The last two probes build reference-assembly folders under the two Program Files
                // folders and are tried only after both local folders.
                if (File.Exists(path))
                {
                    using (var fs = File.OpenRead(path))
                    {
                        XmlDocument mscorDoc = new XmlDocument();
                        mscorDoc.Load(fs);
                        _assemblyCache.Add(assemblyName, mscorDoc);
                    }
                    return true;
                }

                // Check for XML file in an alternate x86 directory...
                // Example: [C:\Program Files (x86)\Reference Assemblies\Microsoft\Framework\.NETFramework\Vx.0]
                path = Path.Combine(GetFolderPath(SpecialFolder.ProgramFilesX86) + "\\Reference Assemblies\\Microsoft\\Framework\\.NETFramework\\v" + "4.0", assemblyName + XmlDocExtension);
                if (File.Exists(path))
                {
                    using (var fs = File.OpenRead(path))
                    {
                        XmlDocument mscorDoc = new XmlDocument();
                        mscorDoc.Load(fs);
                        _assemblyCache.Add(assemblyName, mscorDoc);
                    }
                    return true;
                }
                // False makes GetMemberNav return null, which the public queries turn into empty
                // results.
                return false;
            }
            return true;
        }
        private XPathNavigator GetMemberNav(string assemblyName, MemberPrefix memberPrefix, string memberName)
        {
            if (LoadAssemblyDocumentation(assemblyName))
            {
                XmlDocument assemblyDoc = _assemblyCache[assemblyName];
                string xPath = GetXPath(memberPrefix, memberName);
                // SelectSingleNode returns the first matching member element, or null.
                return assemblyDoc.CreateNavigator().SelectSingleNode(xPath);
            }
            return null;
        }
        private static string GetXPath(MemberPrefix memberPrefix, string memberName)
        {
            StringBuilder sb = new StringBuilder("//member");
            sb.AppendFormat("[@name='{0}:", (char)memberPrefix);
            sb.Append(memberName);
            sb.Append("']");
            return sb.ToString();
        }
        /// <summary>
        /// Splits on Environment.NewLine, drops empty pieces, trims spaces, CR and LF from each
        /// piece and joins them with one space, always leaving a trailing space. With a "\n"
        /// newline, "  a\n  b  " becomes "a b ". Tabs are not trimmed.
        /// </summary>
        private static string TrimWhitespaces(string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                return value;
            }
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (string line in value.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries))
            {
                sb.Append(line.Trim(WhitespaceChars));
                sb.Append(Whitespace);
            }
            return sb.ToString();
        }
        /// <summary>
        /// Keeps the text after the last dot, so "T:Ns.Widget" becomes "Widget". A value with no
        /// dot, or with its only dot at index 0, is returned unchanged.
        /// </summary>
        private static string RemoveNamespace(string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                return value;
            }
            int dotIndex = value.LastIndexOf(Type.Delimiter);
            if (dotIndex > 0)
            {
                value = value.Substring(dotIndex + 1, value.Length - (dotIndex + 1));
            }
            return value;
        }
        /// <summary>
        /// Concatenates the node's direct children with a space before each child after the first.
        /// A see element becomes the last segment of its cref, paramref becomes its name, and code
        /// is dropped; all other nodes add their trimmed text.
        /// </summary>
        private static string GetNodeText(XPathNavigator nav)
        {
            StringBuilder sb = new StringBuilder(nav.Value.Length);
            bool firstNode = true;
            // MoveToChild moves the given navigator itself, so afterwards the caller's navigator
            // sits on the last child instead of the original node.
            if (nav.MoveToChild(XPathNodeType.All))
            {
                do
                {
                    // Not a clone: childNav and nav are the same object.
                    XPathNavigator childNav = nav;
                    if (firstNode)
                    {
                        firstNode = false;
                    }
                    else
                    {
                        // The separator is added before the node type is checked, so a skipped
                        // code element or an empty cref still leaves a space.
                        sb.Append(Whitespace);
                    }
                    switch (childNav.NodeType)
                    {
                        case XPathNodeType.Element:
                            // Add handlers for the tags you want here...
                            if (childNav.Name == "see")
                            {
                                // <see cref="MemberName"/>
                                string value = childNav.GetAttribute("cref", "");
                                if (String.IsNullOrEmpty(value))
                                {
                                    // continue in a do-while jumps to the MoveToNext condition, so
                                    // the loop goes on with the next sibling.
                                    continue;
                                }
                                sb.Append(RemoveNamespace(value));
                                continue;
                            }
                            if (childNav.Name == "code")
                            {
                                // <code></code> for now just supressing these...
                                continue;
                            }
                            if (childNav.Name == "paramref")
                            {
                                // <paramref name="parameterName" />
                                string value = childNav.GetAttribute("name", "");
                                if (String.IsNullOrEmpty(value))
                                {
                                    continue;
                                }
                                sb.Append(RemoveNamespace(value));
                                continue;
                            }
                            // Any other element adds its whole text content, including the text of
                            // nested tags.
                            sb.Append(TrimWhitespaces(childNav.Value));
                            continue;
                        case XPathNodeType.Text:
                            sb.Append(TrimWhitespaces(childNav.Value));
                            break;
                        default:
                            sb.Append(TrimWhitespaces(childNav.Value));
                            break;
                    }
                } while (nav.MoveToNext());
            }
            return sb.ToString();
        }
        // Types...
        /// <summary>
        /// ECMA-335, DocType values.
        /// </summary>
        [Obfuscation]
        public enum MemberPrefix
        {
            /// <summary>
            /// The values are prefix characters. GetXPath casts them back to char, so changing a
            /// value changes the prefix searched for in the name attribute.
            /// </summary>
            TypePrefix = 'T',
            MethodPrefix = 'M',
            ParameterPrefix = 'P',
            FieldPrefix = 'F',
            NamespacePrefix = 'N',
            ExceptionPrefix = 'E',
            ErrorPrefix = '!'
        }
    }
}
