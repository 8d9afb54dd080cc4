/*
 * Resolves a dotted IntelliSense expression such as a.b[0].c to the RSObjectInfo of its last
 * member. The first segment is looked up as a symbol in a stack of displays, searched from a
 * context outward. Each later segment is matched to a property, and that property's ObjectInfo is
 * reused or created and cached back on it. Every call overwrites the _displayList field.
 */
namespace IxbeLix.Runtime.Scripting.IntelliSense.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    using IxbeLix.Runtime.IntelliSense.Parser;
    using IxbeLix.Runtime.Scripting.IntelliSense.Reflection;
    using IxbeLix.Runtime.Scripting.Reflection;
    using Microsoft.Scripting;

    internal class ObjectGraphWalker
    {
        private readonly TypeResolver _typeResolver;
        private List<Display> _displayList;

        public ObjectGraphWalker(TypeResolver typeResolver)
        {
            _typeResolver = typeResolver;
        }

        /// <summary>
        /// The loop does not stop at a match, so the last display whose ActivationRecord is the
        /// scope wins. With no match the context is null, and the other overload then searches
        /// every display.
        /// </summary>
        public RSObjectInfo GetObjectInfo(List<Display> displayList, IntelliSenseScope scope, string name)
        {
            _displayList = displayList;

            Display d = null;
            foreach (Display union in _displayList)
            {
                if (ReferenceEquals(union.ActivationRecord, scope))
                    d = union;
            }
            return GetObjectInfo(_displayList, d, name);
        }

        public RSObjectInfo GetObjectInfo(List<Display> displayList, Display context, string name)
        {
            _displayList = displayList;

            List<string> tokens = name.Split('.').ToList();

            // Displays are pushed up to and including the context, so lookup starts at the context
            // and moves toward the start of the list. For displays A, B, C and context B, B is
            // searched first, then A.
            Stack<Display> stack = new Stack<Display>();

            foreach (Display union in _displayList)
            {
                stack.Push(union);
                if (ReferenceEquals(context, union))
                    break;
            }

            // Find topmost occurrence in the stack
            object o = null;
            while (stack.Count > 0)
            {
                Display pop = stack.Pop();

                SymbolId symbolId = SymbolTable.StringToId(tokens[0]);
                pop.ActivationRecord.TryLookupName(symbolId, out o);

                if (o != null) // found
                {
                    tokens.RemoveAt(0);
                    break;
                }
            }

            // If the first segment is not found, or is not an RSObjectInfo, this stays null. The
            // loop below then only discards tokens, and null is returned.
            RSObjectInfo currentObjInfo = o as RSObjectInfo;

            // Drill down starting with that context
            while (tokens.Count > 0)
            {
                if (currentObjInfo != null)
                {
            string token = tokens[0];
            bool isEnumerableObject = token.Contains("[");

            if (isEnumerableObject)
            {
                // Orders[0] becomes Orders, and the step is marked as an element access.
                token = token.Substring(0, token.IndexOf("["));
            }

                    RSPropertyInfo propertyInfo = currentObjInfo.GetProperties().FirstOrDefault(p => p.Name == token);

                    if (propertyInfo != null)
                    {
				        // A cached ObjectInfo is reused only if it has a ReflectedType and its
				        // IsEnumerable matches this access. Otherwise a new one replaces it on the
				        // property; it is static only while the owner is static and the property's
				        // IsType is true.
				        if (propertyInfo.ObjectInfo != null && propertyInfo.ObjectInfo.ReflectedType != null)
				        {
					        if (isEnumerableObject == propertyInfo.ObjectInfo.IsEnumerable)
					        {
						        currentObjInfo = propertyInfo.ObjectInfo;
					        }
					        else
					        {
						        currentObjInfo = new RSObjectInfo() { IsStatic = currentObjInfo.IsStatic && propertyInfo.IsType, IsEnumerable = isEnumerableObject };
						        propertyInfo.ObjectInfo = currentObjInfo;
					        }
				        }
				        else
				        {
						    currentObjInfo = new RSObjectInfo() { IsStatic = currentObjInfo.IsStatic && propertyInfo.IsType, IsEnumerable = isEnumerableObject };
						    propertyInfo.ObjectInfo = currentObjInfo;
				        }

                        // An element type comes from CollectionMemberType when known, else from
                        // the public Item indexer that takes an int. With neither, ReflectedType
                        // keeps its prior value.
                        if (propertyInfo.CollectionMemberType != null && isEnumerableObject)
                        {
                            ClassInfoMapper classInfoVisitor = new ClassInfoMapper(currentObjInfo, propertyInfo.CollectionMemberType, _typeResolver);
                            classInfoVisitor.Map();
                        }
                        else if (isEnumerableObject)
                        {
                            Type[] types = new Type[1];
                            types.SetValue(typeof(int), 0);

                            PropertyInfo pi = propertyInfo.PropertyType.GetProperty("Item", types);

                            if (pi != null)
                            {
                                currentObjInfo.ReflectedType = pi.PropertyType;
                            }
                        }
                        else
                        {
                            currentObjInfo.ReflectedType = propertyInfo.PropertyType;
                        }
                    }

                    // Instance is always set at this point, so the XOR clears it and a static
                    // object is searched for public static methods only.
                    BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.Public;

                    if (currentObjInfo.IsStatic)
                    {
                        bindingFlags ^= BindingFlags.Instance;
                        bindingFlags |= BindingFlags.Static;
                    }

                    // A token naming a method ends the walk: the method's owner is returned and
                    // any later tokens are ignored.
                    if (currentObjInfo.GetMethods(bindingFlags).FirstOrDefault(m => m.Name == token) != null)
                    {
                        // Last thing in the stack was the function name, so a UDF
                        // Concerned with the function body, don't care about function name
                        break;
                    }
                }
                tokens.RemoveAt(0);
            }

            // Done
            return currentObjInfo;
        }
    }
}
