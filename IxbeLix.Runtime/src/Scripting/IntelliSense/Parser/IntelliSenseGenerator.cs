/*
 * Builds IntelliSense metadata for a script by visiting its syntax tree. Each block, do, for,
 * switch, try, catch and finally pushes a fresh IntelliSenseScope, records it with the node's
 * source span as a Display in _list, and pops it after the base visit. The returned list therefore
 * holds every scope in visit order, while _stack holds only the scopes that enclose the current
 * node. Assignments and for-iteration loops fill the top scope with RSObjectInfo entries typed by
 * InferType, by other identifiers, or by property paths that the object walker resolves. Globals
 * seed only the outermost scope. A function assigned to a property passes its owner to the next
 * block visited, where it becomes this.
 */
using System;
using System.Collections.Generic;
using Microsoft.Scripting;
using IxbeLix.Runtime.IntelliSense.Parser;
using RuntimeReflection = IxbeLix.Runtime.Scripting.Reflection;
using Mapper = IxbeLix.Runtime.Scripting.IntelliSense.Reflection.ClassInfoMapper;
using Walker = IxbeLix.Runtime.Scripting.IntelliSense.Utilities.ObjectGraphWalker;

namespace IxbeLix.Runtime.Scripting.IntelliSense.Parser
{
    internal class IntelliSenseGenerator : AbstractSyntaxTreeVisitor
    {
        #region Fields

        /// <summary>
        /// This is the name under which _lastObjectInfo is bound in the scope of the next block
        /// visited.
        /// </summary>
        private const string ThisLiteral = "this";
        /// <summary>
        /// These entries are copied into the outermost scope. Their values may be any object, and
        /// LookupIdentifier treats a value that is not an RSObjectInfo as absent.
        /// </summary>
        private readonly Dictionary<SymbolId, object> _globalVariables;
        private readonly Stack<IntelliSenseScope> _stack = new Stack<IntelliSenseScope>();
        /// <summary>
        /// GenerateMetadata never clears this list, so a second call on the same instance appends
        /// to it and returns the same list.
        /// </summary>
        private readonly List<Display> _list = new List<Display>();
		private readonly TypeResolver _typeResolver;
        private readonly Walker _objectWalker;
        /// <summary>
        /// This is a one-shot handoff. CreatePropertyMember sets it when a function is assigned to
        /// a property of an identifier, and the next VisitBlock consumes it and resets it to null.
        /// </summary>
        private RuntimeReflection.RSObjectInfo _lastObjectInfo;

        #endregion

        #region Constructor

        /// <summary>
        /// The walker gets the same resolver, so property-path lookups and typeof resolution use
        /// one source of types. GetEntityInfo and InferType both check for a null resolver and then
        /// skip entity and typeof resolution.
        /// </summary>
        internal IntelliSenseGenerator(Dictionary<SymbolId, object> globalVariables, TypeResolver typeResolver)
        {
            _globalVariables = globalVariables;
			_typeResolver = typeResolver;
			_objectWalker = new Walker(_typeResolver);
        }

        #endregion

        #region Method

        public List<Display> GenerateMetadata(StatementNode stmt)
        {
            // A root that is not a block gets a default scope, so top-level assignments have a
            // scope to write into. A block root gets its scope from VisitBlock instead. In that
            // case the stack is empty after Visit, and RemoveDefaultScope pops nothing.
            AddDefaultScope(stmt);
            Visit(stmt);
            RemoveDefaultScope();

            return _list;
        }

        #endregion

        #region Helpers

        private void AddDefaultScope(Node stmt)
        {
            // VisitBlock pushes its own scope and adds the globals. An extra scope here would
            // raise the stack count to 2 inside VisitBlock, and then AddGlobalVariables would skip
            // the block.
            if (stmt is BlockStatementNode)
            {
                return;
            }

            IntelliSenseScope defaultScope = PushNewScope();
            // Exactly one scope is on the stack at this point, so the globals land in it.
            AddGlobalVariables();
            AddDisplay(defaultScope, stmt.Span);
        }

        private void RemoveDefaultScope()
        {
            // Only pop the top scope off if there's actually a scope left to pop.
            if (_stack.Count > 0)
            {
                _stack.Pop();
            }
        }

        /// <summary>
        /// Returns the entry for id in this scope, first adding an empty one named from the id if
        /// the name is missing. The cast requires the stored value to be an RSObjectInfo.
        /// </summary>
        private static RuntimeReflection.RSObjectInfo GetOrMakeObjectInfo(IntelliSenseScope scope, SymbolId id)
        {
            RuntimeReflection.RSObjectInfo info;

            if (!scope.ContainsName(id))
            {
                info = new RuntimeReflection.RSObjectInfo() { Name = SymbolTable.IdToString(id) };
                scope.Dict.Add(id, info);
            }

            info = (RuntimeReflection.RSObjectInfo)scope.Dict[id];
            return info;
        }

        /// <summary>
        /// The first binding wins. If the name already exists in the scope it is left alone, so a
        /// later assignment to the same name keeps the earlier info.
        /// </summary>
        private static void AddObjectInfo(IntelliSenseScope scope, SymbolId id, RuntimeReflection.RSObjectInfo objectInfo)
        {
            if (!scope.ContainsName(id))
            {
                scope.Dict.Add(id, objectInfo);
            }
        }

        private void AddGlobalVariables()
        {
            // Only the outermost scope receives globals. For a nested scope the count is above 1
            // and nothing is added.
            if (_stack.Count == 1)
            {
                IntelliSenseScope scope = _stack.Peek();

                foreach (var id in _globalVariables.Keys)
                {
                    scope.Dict.Add(id, _globalVariables[id]);
                }
            }
        }

        #endregion

        #region ModelScriptVisitor

        protected internal override Node VisitBlock(BlockStatementNode node)
        {
            IntelliSenseScope scope = PushNewScope();
            
            AddGlobalVariables();
            
            AddDisplay(scope, node.Span);

            // Binds the object whose property was just assigned a function as this inside the
            // function's body. It is then cleared so later blocks do not inherit it.
            if (_lastObjectInfo != null)
            {
                scope.Dict.Add(SymbolTable.StringToId(ThisLiteral), _lastObjectInfo);
                _lastObjectInfo = null;
            }

            // The children are visited while this scope is on top. After EndScope pops it, the
            // scope stays reachable through its Display in _list.
            Node result = base.VisitBlock(node);
            EndScope();
            return result;
        }

        protected internal override Node VisitAssignment(AssignmentExpressionNode node)
        {
            // Relies on some scope being on the stack, which AddDefaultScope or an enclosing visit
            // supplies.
            IntelliSenseScope scope = _stack.Peek();
            ExpressionNode decl = node.Lhs;
            ExpressionNode init = node.Rhs;
            // This runs before the base visit. Any _lastObjectInfo it sets is therefore already in
            // place when that visit reaches the function body's block.
            CreateIdentifier(scope, decl, init, false);
            return base.VisitAssignment(node);
        }

        protected internal override Node VisitDo(DoStatementNode node)
        {
            // Do, for, switch, try, catch and finally each get a scope and a Display in the same
            // way as a block, but without globals or this.
            IntelliSenseScope scope = PushNewScope();
            AddDisplay(scope, node.Span);
            Node result = base.VisitDo(node);
            EndScope();
            return result;
        }

        protected internal override Node VisitFor(ForStatementNode node)
        {
            IntelliSenseScope scope = PushNewScope();
            AddDisplay(scope, node.Span);
            Node result = base.VisitFor(node);
            EndScope();
            return result;
        }

        protected internal override Node VisitSwitch(SwitchStatementNode node)
        {
            IntelliSenseScope scope = PushNewScope();
            AddDisplay(scope, node.Span);
            Node result = base.VisitSwitch(node);
            EndScope();
            return result;
        }

        protected internal override Node VisitTry(TryStatementNode node)
        {
            IntelliSenseScope scope = PushNewScope();
            AddDisplay(scope, node.Span);
            Node result = base.VisitTry(node);
            EndScope();
            return result;
        }

        protected internal override Node VisitCatch(CatchClauseNode node)
        {
            IntelliSenseScope scope = PushNewScope();
            AddDisplay(scope, node.Span);
            Node result = base.VisitCatch(node);
            EndScope();
            return result;
        }

        protected internal override Node VisitFinally(FinallyClauseNode node)
        {
            IntelliSenseScope scope = PushNewScope();
            AddDisplay(scope, node.Span);
            Node result = base.VisitFinally(node);
            EndScope();
            return result;
        }

        protected internal override Node VisitForIterationLoop(ForIterationLoopNode node)
        {
            // Loop variables are bound in the enclosing scope, not a new one. With loop set to
            // true, an identifier source gives each variable the source's CollectionMemberType
            // instead of the source's own info.
            IntelliSenseScope scope = _stack.Peek();
            VariableDeclarationStatementNode declare = node.Declaration as VariableDeclarationStatementNode;
            if (declare != null)
            {
                foreach (ExpressionNode decl in declare.Decls)
                {
                    // Every declared variable in the loop header is paired with the same source
                    // node.
                    Node init = node.Source;
                    CreateIdentifier(scope, decl, init, true);
                }
            }
            return base.VisitForIterationLoop(node);
        }

        #endregion

        #region CreateIdentifier

        /// <summary>
        /// Binds an identifier on the left according to what kind of node is on the right. A
        /// property-path left side is handled by CreatePropertyMember, and any other left side
        /// records nothing. The loop flag marks a for-iteration binding, where the variable takes
        /// the element type rather than the source's type.
        /// </summary>
        private void CreateIdentifier(IntelliSenseScope scope, Node lhs, Node rhs, bool loop)
        {
            if (lhs is IdentifierDeclarationExpressionNode || lhs is IdentifierLookupExpressionNode)
            {
                SymbolId lhsId = SymbolId.Empty;

                if (lhs is IdentifierDeclarationExpressionNode)
                {
                    lhsId = SymbolTable.StringToId((lhs as IdentifierDeclarationExpressionNode).Id);
                }
                else if (lhs is IdentifierLookupExpressionNode)
                {
                    lhsId = SymbolTable.StringToId((lhs as IdentifierLookupExpressionNode).Id);
                }

                if (rhs is IdentifierLookupExpressionNode)
                {
                    // (var duck = goose) -> (var duck: ~Goose )
                    SymbolId rhsId = SymbolTable.StringToId(((IdentifierLookupExpressionNode)rhs).Id);
                    // If no enclosing scope knows the right-hand identifier, nothing is bound for
                    // the left side.
                    RuntimeReflection.RSObjectInfo rhsInfo = LookupIdentifier(rhsId);
                    if (rhsInfo != null)
                    {
                        if (loop)
                        {
                            RuntimeReflection.RSObjectInfo lhsInfo = new RuntimeReflection.RSObjectInfo() { Name = SymbolTable.IdToString(lhsId) };
                            lhsInfo.ReflectedType = rhsInfo.CollectionMemberType;
                            AddObjectInfo(scope, lhsId, lhsInfo);
                        }
                        else
                        {
                            // The left name is bound to the same RSObjectInfo instance as the
                            // right one, so later changes to that info show under both names.
                            AddObjectInfo(scope, lhsId, rhsInfo);
                        }
                    }
                }
                else if (rhs is PropertyMemberExpressionNode)
                {
                    // (var lookup = host.selected.amt) -> (var lookup: /System.Decimal)
                    CreateIdWithPropertyMember(lhsId, rhs, scope, loop);
                }
                else
                {
                    // (var turkey = ...) -> (var turkey: ...)
                    RuntimeReflection.RSObjectInfo objectInfo = GetOrMakeObjectInfo(scope, lhsId);

                    // (var willis = 42) -> (var willis: System.Int)
                    Type type = InferType(rhs);
                    // A null type leaves the entry created above without a ReflectedType. This
                    // happens for a null literal, a typeof that does not resolve, or an identifier
                    // untyped in the top scope.
                    if (type != null)
                    {
                        // (var duck = new Corporation() { .. }) -> (var duck: ~Model.Corporation)
                        if (type == typeof(Repository.EntityDef))
                        {
                            // GetEntityInfo reads the type name from a typeof operand. The mapper
                            // then fills objectInfo from the entity definition, and ReflectedType
                            // is not set in this branch.
                            Repository.EntityDef entity = GetEntityInfo(rhs as ExpressionNode);
							Mapper mapper = new Mapper(objectInfo, entity, _typeResolver);
                            mapper.Map();
                        }
                        else
                        {
                            objectInfo.ReflectedType = type;

                            // (var p3 = { Id: 7, Name: 'Dow', IsDJI: true }) -> (var p3: { ~System.Int Id; ~System.String Name; ~System.Boolean IsDJI; })
                            if (type == typeof(ScriptObject) && rhs is ObjectLiteralExpressionNode)
                            {
                                // This direct cast relies on the check above admitting only object
                                // literals; InferType also returns ScriptObject for "this", which
                                // is skipped here.
                                var obj = (ObjectLiteralExpressionNode)rhs;
                                // Each property is typed by InferType of its value, so only one
                                // level is described. A nested object literal becomes a
                                // ScriptObject property that has no property list of its own.
                                var properties = new List<RuntimeReflection.RSPropertyInfo>();
                                foreach (string key in obj.InitVars.Keys)
                                {
                                    Node value = obj.InitVars[key];
                                    var prop = new RuntimeReflection.RSPropertyInfo() { Name = key, PropertyType = InferType(value) };
                                    prop.DeclaringType = type;
                                    properties.Add(prop);
                                }
                                objectInfo.SetProperties(properties.ToArray());
                            }

                            // Besides a collection literal, other right sides that InferType maps
                            // to IList reach this branch, such as an increment of a list variable.
                            // For those, coll is null and the element type falls back to object.
                            if (type == typeof(System.Collections.IList))
                            {
                                var coll = rhs as CollectionLiteralExpressionNode;
                                objectInfo.IsEnumerable = true;
                                ResolveElementType(objectInfo, coll);
                            }
                        }
                    }
                }
            }

            if (lhs is PropertyMemberExpressionNode)
            {
                // Only a function on the right records anything here, but the root identifier's
                // entry is created whatever the right side is.
                CreatePropertyMember(lhs, rhs, scope);
            }
        }

        /// <summary>
        /// Walks down the Lhs chain to the root identifier. For goose.gizmo = function (a, b) {..},
        /// the root is goose, and a method gizmo with arguments a and b is added to goose's entry
        /// in the current scope. That entry also becomes _lastObjectInfo. A root that is not an
        /// identifier records nothing.
        /// </summary>
        private void CreatePropertyMember(Node lhs, Node rhs, IntelliSenseScope scope)
        {
            if (lhs is PropertyMemberExpressionNode)
            {
                string propName = String.Empty;

                ExpressionNode propNode = lhs as PropertyMemberExpressionNode;
                while (propNode is PropertyMemberExpressionNode)
                {
                    propName = propName.Insert(0, "." + (propNode as PropertyMemberExpressionNode).Property);
                    propNode = (propNode as PropertyMemberExpressionNode).Lhs;
                }

                if (propNode is IdentifierLookupExpressionNode)
                {
                    var lhsId = SymbolTable.StringToId((propNode as IdentifierLookupExpressionNode).Id);

                    var objectInfo = GetOrMakeObjectInfo(scope, lhsId);

                    // (var gizmo = function (arg1, arg2) { .. }) -> ~Goose.Gizmo([arg1 : object, arg2 : object]) -> ...
                    if (rhs is FunctionDeclarationExpressionNode)
                    {
                        var decl    = (FunctionDeclarationExpressionNode)rhs;
                        var method  = new RuntimeReflection.RSMethodInfo() { Name = (lhs as PropertyMemberExpressionNode).Property };
                        var args    = new List<RuntimeReflection.RSArgumentInfo>();
                        decl.Args.ForEach(name => args.Add(new RuntimeReflection.RSArgumentInfo() { Name = name }));
                        method.SetArguments(args.ToArray());
                        objectInfo.AddMethod(method);
                        _lastObjectInfo = objectInfo;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the dotted path from the right side by prepending each property and then the
        /// root identifier. For host.selected.amt, the path goes ".amt", then ".selected.amt", then
        /// "host.selected.amt". The id's entry takes the ReflectedType that the walker finds for
        /// that path.
        /// </summary>
        private void CreateIdWithPropertyMember(SymbolId id, Node rhs, IntelliSenseScope scope, bool loop)
        {
            if (rhs is PropertyMemberExpressionNode)
            {
                string propName = String.Empty;

                ExpressionNode propNode = rhs as PropertyMemberExpressionNode;
                while (propNode is PropertyMemberExpressionNode)
                {
                    propName = propName.Insert(0, "." + (propNode as PropertyMemberExpressionNode).Property);
                    propNode = (propNode as PropertyMemberExpressionNode).Lhs;
                }

                if (propNode is IdentifierLookupExpressionNode)
                {
                    var lookupNode = propNode as IdentifierLookupExpressionNode;
                    propName = propName.Insert(0, lookupNode.Id);
                    if (loop)
                    {
                        // In a loop binding the lookup name gets a trailing "[]", for example
                        // host.items[].
                        propName += "[]";
                    }

                    // The entry for id is created before the lookup, so it exists without a type
                    // even when the walker finds nothing.
                    var     idInfo = GetOrMakeObjectInfo(scope, id);
                    // The walker searches the Displays collected so far in _list together with the
                    // current scope.
                    var propInfo   = GetObjectInfo(scope, propName);

                    if (propInfo != null)
                    {
                        idInfo.ReflectedType = propInfo.ReflectedType;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the element type only when every element infers to the same type. [1, 2] gets that
        /// shared type, while [1, 'a'] mismatches at the second element and becomes object. An
        /// empty or missing element list also gives object.
        /// </summary>
        private void ResolveElementType(RuntimeReflection.RSObjectInfo obj, CollectionLiteralExpressionNode coll)
        {
            if (coll != null && coll.Elements != null && coll.Elements.Count > 0)
            {
                Type elemType = InferType(coll.Elements[0]);
                foreach (var element in coll.Elements)
                {
                    // A null literal infers to null, so [null, null] ends with elemType null, and
                    // the ?? below turns it into object.
                    if (elemType != InferType(element))
                    {
                        elemType = null;
                        break;
                    }
                }

                obj.CollectionMemberType = elemType ?? typeof(object);
            }
            else
            {
                obj.CollectionMemberType = typeof(object);
            }
        }

        #endregion

        #region Helpers

        private RuntimeReflection.RSObjectInfo GetObjectInfo(IntelliSenseScope scope, string name)
        {
            return _objectWalker.GetObjectInfo(_list, scope, name);
        }

        private void AddDisplay(IntelliSenseScope scope, SourceSpan span)
        {
            // The Display keeps a reference to the scope, so entries added to the scope later
            // during the visit are visible through it.
            _list.Add(new Display()
            {
                ActivationRecord = scope,
                Span = span
            });
        }

        private IntelliSenseScope PushNewScope()
        {
            IntelliSenseScope scope = new IntelliSenseScope();
            _stack.Push(scope);
            return scope;
        }

        private void EndScope()
        {
            _stack.Pop();
        }

        // Used for Rule Language.
        private Repository.EntityDef GetEntityInfo(ExpressionNode node)
        {
            // The node must be a typeof expression, since GetTypeName casts it to
            // TypeOfExpressionNode. Without a resolver the result is null.
            string typeName = GetTypeName(node);

            if (_typeResolver != null)
            {
                return _typeResolver.GetEntityInfo(typeName);
            }

            return null;
        }

        /// <summary>
        /// Maps literal kinds to CLR types: integer literals to int, numeric literals to long,
        /// decimal literals to decimal, and both object literals and this to ScriptObject.
        /// Increment, decrement and unary minus take the type of their operand, so -x has the type
        /// of x.
        /// </summary>
        private Type InferType(Node node)
        {
            if (node == null)
            {
                return null;
            }
            else if (node is BooleanLiteralExpressionNode)
            {
                return typeof(bool);
            }
            else if (node is CollectionLiteralExpressionNode)
            {
                return typeof(System.Collections.IList);
            }
            else if (node is DateLiteralExpressionNode)
            {
                return typeof(DateTime);
            }
            else if (node is NullExpressionNode)
            {
                return null;
            }
            else if (node is NumericLiteralExpressionNode)
            {
                return typeof(long);
            }
            else if (node is DecimalLiteralExpressionNode)
            {
                return typeof(decimal);
            }
            else if (node is ObjectLiteralExpressionNode)
            {
                return typeof(ScriptObject);
            }
            else if (node is StringLiteralExpressionNode)
            {
                return typeof(string);
            }
            else if (node is IntegerLiteralExpressionNode)
            {
                return typeof(int);
            }
            else if (node is ThisExpressionNode)
            {
                return typeof(ScriptObject);
            }
            else if (node is DecrementExpressionNode)
            {
                return InferType((node as DecrementExpressionNode).Operand);
            }
            else if (node is IncrementExpressionNode)
            {
                return InferType((node as IncrementExpressionNode).Operand);
            }
            else if (node is PostFixDecrementExpressionNode)
            {
                return InferType((node as PostFixDecrementExpressionNode).Operand);
            }
            else if (node is PostFixIncrementExpressionNode)
            {
                return InferType((node as PostFixIncrementExpressionNode).Operand);
            }
            else if (node is UnaryMinusExpressionNode)
            {
                return InferType((node as UnaryMinusExpressionNode).Operand);
            }
            else if (node is TypeOfExpressionNode)
            {
                // For typeof Model.Corporation the name is "Model.Corporation". The resolver's
                // answer is returned even when it is null. Without a resolver, control falls
                // through to the checks below.
                string typeOfName = GetTypeName(node as ExpressionNode);

                // Entity Name: (var model = typeof Model.Corporation) -> (var model: ~Model.Corporation.Def)
                if (_typeResolver != null)
                {
                    return _typeResolver.Resolve(typeOfName);
                }
            }

            if (node is IdentifierLookupExpressionNode)
            {
                var id = SymbolTable.StringToId((node as IdentifierLookupExpressionNode).Id);
                // Only the top scope is consulted. A name missing there gets an empty entry added
                // to that scope, so the result is null unless the name was typed in the current
                // scope.
                var objectInfo = GetOrMakeObjectInfo(_stack.Peek(), id);
                if (objectInfo != null)
                {
                    return objectInfo.ReflectedType;
                }
            }

            // Any other expression node is typed as object. Only non-expression nodes, null, null
            // literals and untyped identifiers yield null.
            if (node is ExpressionNode)
            {
                return typeof(object);
            }

            return null;
        }

        /// <summary>
        /// Returns the info from the first scope, in ToEngineEnumerable order, that contains the
        /// id. A stored value that is not an RSObjectInfo gives null.
        /// </summary>
        private RuntimeReflection.RSObjectInfo LookupIdentifier(SymbolId id)
        {
            foreach (IntelliSenseScope scope in _stack.ToEngineEnumerable())
            {
                if (scope.ContainsName(id))
                {
                    return scope.Dict[id] as RuntimeReflection.RSObjectInfo;
                }
            }

            return null;
        }

        /// <summary>
        /// For typeof Model.Corporation, the operand is a property node: it adds "Corporation." and
        /// moves to the identifier Model, which adds "Model." and ends the loop. Trimming the
        /// trailing dot gives "Model.Corporation".
        /// </summary>
        private static string GetTypeName(ExpressionNode node)
        {
            string name = String.Empty;
            var target = ((TypeOfExpressionNode)node).Operand;
            while (target != null)
            {
                if (target is PropertyMemberExpressionNode)
                {
                    name = name.Insert(0, (target as PropertyMemberExpressionNode).Property + ".");
                    target = (target as PropertyMemberExpressionNode).Lhs;
                }

                if (target is IdentifierLookupExpressionNode)
                {
                    name = name.Insert(0, (target as IdentifierLookupExpressionNode).Id + ".");
                    target = null;
                }
                else if (!(target is PropertyMemberExpressionNode))
                {
                    // The loop stops at a root that is neither a property nor an identifier,
                    // keeping the segments gathered so far. With no usable operand at all, the
                    // result is empty.
                    break;
                }
            }

            if (name.EndsWith("."))
            {
                name = name.Remove(name.Length - 1, 1);
            }

            return name;
        }

        #endregion
    }
}
