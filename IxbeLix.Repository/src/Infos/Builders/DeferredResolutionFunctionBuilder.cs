/*
 * Resolves a function-call node that matched no fixed builder by trying a fixed chain of
 * interpretations and returning the first one that builds an EvalInfo. The chain runs in this
 * order: user-defined functions, SQL queries, XPath queries, external library methods, instance
 * methods, dynamic templates, collection index access, collection dictionary access, the parent
 * function and REST resources. Each Try method returns false when its interpretation does not
 * apply, so the next one is tried. Several of them throw BuildException when the name matches but
 * the call is invalid, which stops the chain. If nothing matches, Build throws an unresolved-name
 * error.
 */
using System;
using System.Linq;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
    internal sealed class DeferredResolutionFunctionBuilder : IFunctionBuilder
    {
        public static readonly Guid FunctionId = new Guid("59FDD531-A991-4ef0-B0B9-CDC241F7BC24"); // "Deferred !Resolution"

        #region IFunctionBuilder Members

        /// <summary>
        /// Returns AllPlatforms, so the builder is offered for every target platform.
        /// </summary>
        public TargetPlatform TargetPlatforms
        {
            get { return TargetPlatform.AllPlatforms; }
        }

        public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
        {
            // The cast requires a FunctionNode; any other node type throws InvalidCastException
            // before any resolution is tried.
            FunctionNode funcNode = (FunctionNode)sourceNode;

            EvalInfo retEvalInfo;

            // UDFs are tried first, so a UDF wins over a data info, method or collection that has
            // the same name. A UDF resolution error throws here and skips the rest of the chain.
            if (TryBuildAsUdfFunctionCall(engine, taskFrame, schemaContext, funcNode, out retEvalInfo))
            {
                return retEvalInfo;
            }

            // SQL and XPath queries are found by name in the rule application's data infos, and
            // only for calls that have no context.
            if (TryResolveAsSqlQueryFunctionCall(engine, taskFrame, schemaContext, funcNode, out retEvalInfo))
            {
                return retEvalInfo;
            }

            if (TryResolveAsXPathQueryFunctionCall(engine, taskFrame, schemaContext, funcNode, out retEvalInfo))
            {
                return retEvalInfo;
            }
            
            // Static-style external calls apply only when the context is a plain field naming an
            // external class alias, as in Alias.Method(a, b).
            if (TryResolveAsExternalLibraryMethodCall(engine, taskFrame, schemaContext, funcNode, out retEvalInfo))
            {
                return retEvalInfo;
            }

            // Instance methods are resolved either on the evaluated context or, with no context,
            // through the schema context.
            if (TryBuildAsInstanceMethodCall(engine, taskFrame, schemaContext, funcNode, out retEvalInfo))
            {
                return retEvalInfo;
            }

            if (TryResolveAsTemplateFunction(engine, taskFrame, schemaContext, funcNode, out retEvalInfo))
            {
                return retEvalInfo;
            }

            // Index access needs exactly one argument and dictionary access needs an even,
            // non-zero count, so a one-argument call can only ever take the index path.
            if (TryBuildEvalForMemberByIndexAccessorSyntax(engine, taskFrame, schemaContext, funcNode, out retEvalInfo))
            {
                return retEvalInfo;
            }

            if (TryBuildEvalForMemberByDictionaryAccessorSyntax(engine, taskFrame, schemaContext, funcNode, out retEvalInfo))
            {
                return retEvalInfo;
            }

            if (TryBuildAsParentFunctionCall(engine, taskFrame, schemaContext, funcNode, out retEvalInfo)) 
            {
                return retEvalInfo;
            }

            if (this.TryResolveAsRestResourceCall(engine, taskFrame, schemaContext, funcNode, out retEvalInfo))
            {
                return retEvalInfo;
            }

            // Reached only when every interpretation above returned false without throwing.
            throw new BuildException(AuthoringErrorMessages.Factory.UnableToResolveFunctionName(funcNode.Name), sourceNode);
        }

        /// <summary>
        /// Applies only to calls without a context. The 'as' cast yields null for a data info of
        /// any other kind, and the method then returns false.
        /// </summary>
        private bool TryResolveAsRestResourceCall(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, FunctionNode funcNode, out EvalInfo retEvalInfo)
        {
            retEvalInfo = null;
            if (funcNode.Context != null) return false;

            RestOperationInfo restOpInfo = engine.RuleAppInfo.DataInfos[funcNode.Name] as RestOperationInfo;
            if (restOpInfo == null) return false;

            retEvalInfo = engine.BuildEvalToExecuteRestResource(taskFrame, schemaContext, funcNode, restOpInfo);
            return true;
        }

        private static bool TryBuildAsParentFunctionCall(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext sourceSchemaContext, FunctionNode funcNode, out EvalInfo retEvalInfo)
        {
            // Matches "parent" in any letter case, so "Parent" and "PARENT" are treated the same.
            // Neither the context nor the argument count is checked before the call is handed to
            // ParentFunctionBuilder.
            if (!funcNode.Name.Equals("parent", StringComparison.OrdinalIgnoreCase))
            {
                retEvalInfo = null;
                return false;
            }

            retEvalInfo = ParentFunctionBuilder.BuildEvalToParentFunction(engine, taskFrame, sourceSchemaContext, funcNode);
            return true;
        }

        /// <summary>
        /// Builds access to one member of a collection by index, as in Orders(2) or
        /// customer.Orders(2). With a context, the context is built first and the name is resolved
        /// against it, and the collection eval is then bound to that context value. Without a
        /// context, the name is resolved in the current schema context. In both branches the name
        /// must resolve to a collection type; otherwise the method returns false.
        /// </summary>
        public static bool TryBuildEvalForMemberByIndexAccessorSyntax(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext sourceSchemaContext, FunctionNode funcNode, out EvalInfo evalToMemberByIndex)
        {
            if (funcNode.Arguments.Count == 1)
            {
                if (funcNode.Context != null)
                {
                    EvalInfo ctxEvalInfo = engine.BuildEvalInfo(taskFrame, sourceSchemaContext, funcNode.Context);

                    EvalInfo collTypeInfo;
                    // This branch passes true as the fourth argument to TryResolveName, while the
                    // context-free branch here and both dictionary branches pass false.
                    if (sourceSchemaContext.ChangeActiveContext(ctxEvalInfo).TryResolveName(engine, taskFrame, funcNode.Name, true, out collTypeInfo) 
                        && collTypeInfo.ResultDataType.IsCollection)
                    {
                        ContextValueEvalInfo collEvalInfo = engine.BuildEvalToContextValueEvalInfo(ctxEvalInfo, collTypeInfo);
                        // The index expression is built in the outer schema context, not in the
                        // collection's context.
                        EvalInfo indexEval = engine.BuildEvalInfo(taskFrame, sourceSchemaContext, funcNode.Arguments[0]);
                        evalToMemberByIndex = engine.BuildEvalToCollectionMemberByIndex(new CheckedEvalToCollection(collEvalInfo), indexEval);
                        return true;
                    }
                }
                else
                {
                    EvalInfo resolveInfo;
                    if (sourceSchemaContext.TryResolveName(engine, taskFrame, funcNode.Name, false, out resolveInfo)
                        && resolveInfo.ResultDataType.IsCollection)
                    {
                        EvalInfo collTypeInfo = resolveInfo;
                        EvalInfo indexEval = engine.BuildEvalInfo(taskFrame, sourceSchemaContext, funcNode.Arguments[0]);
                        evalToMemberByIndex = engine.BuildEvalToCollectionMemberByIndex(new CheckedEvalToCollection(collTypeInfo), indexEval);
                        return true;
                    }
                }
            }

            evalToMemberByIndex = null;
            return false;
        }

        /// <summary>
        /// Zero counts as even, which is why the dictionary caller also requires a count above
        /// zero.
        /// </summary>
        private static bool IsEvenNumber(int value)
        {
            return (value % 2 == 0);
        }

        /// <summary>
        /// Handles calls that pass alternating key and value arguments to a collection name, as in
        /// Items(Code, "A", Size, 2). Four arguments make two pairs, while three arguments or none
        /// return false. The collection is resolved the same way as for index access, and the pairs
        /// are built by BuildEvalToMemberByDictionaryAccess.
        /// </summary>
        public static bool TryBuildEvalForMemberByDictionaryAccessorSyntax(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext outerSchemaContext, FunctionNode funcNode, out EvalInfo evalToMemberByDictionaryAccess)
        {
            if (funcNode.Arguments.Count > 0 && IsEvenNumber(funcNode.Arguments.Count))
            {
                if (funcNode.Context != null)
                {
                    EvalInfo ctxEvalInfo = engine.BuildEvalInfo(taskFrame, outerSchemaContext, funcNode.Context);

                    EvalInfo resolveInfo;
                    if (outerSchemaContext.ChangeActiveContext(ctxEvalInfo).TryResolveName(engine, taskFrame, funcNode.Name, false, out resolveInfo)
                        && resolveInfo.ResultDataType.IsCollection)
                    {
                        ContextValueEvalInfo collEvalInfo = engine.BuildEvalToContextValueEvalInfo(ctxEvalInfo, resolveInfo);
                        evalToMemberByDictionaryAccess = BuildEvalToMemberByDictionaryAccess(engine, taskFrame, outerSchemaContext, new CheckedEvalToCollection(collEvalInfo), funcNode);
                        return true;
                    }
                }
                else
                {
                    EvalInfo resolveInfo;
                    if (outerSchemaContext.TryResolveName(engine, taskFrame, funcNode.Name, false, out resolveInfo)
                        && resolveInfo.ResultDataType.IsCollection)
                    {
                        EvalInfo collTypeInfo = resolveInfo;
                        evalToMemberByDictionaryAccess = BuildEvalToMemberByDictionaryAccess(engine, taskFrame, outerSchemaContext, new CheckedEvalToCollection(collTypeInfo), funcNode);
                        return true;
                    }
                }
            }

            evalToMemberByDictionaryAccess = null;
            return false;
        }

        private static EvalInfo BuildEvalToMemberByDictionaryAccess(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext outerSchemaContext, CheckedEvalToCollection checkedCollectionArgEval, FunctionNode funcNode)
        {
            // Key expressions are built against an inner member context opened on the collection,
            // while value expressions use the outer context. In Items(Code, "A"), Code is resolved
            // in the member context and "A" in the caller's.
            EvalSchemaContext innerSchemaContext = outerSchemaContext.BeginInnerCollectionMemberContext(checkedCollectionArgEval);
            var keyEvalInfoList = new System.Collections.Generic.List<EvalInfo>();
            var valueEvalInfoList = new System.Collections.Generic.List<EvalInfo>();

            // Stays true only if every key's ResultContext is a value info; a single key that is
            // not flips it to false for the whole call.
            bool allKeyEvalInfosHaveValueContext = true;
            // The loop steps by two. Reading Arguments[i + 1] stays in range because the caller
            // only comes here with an even count.
            for (int i = 0; i < funcNode.Arguments.Count; i += 2)
            {
                EvalInfo keyEvalInfo = engine.BuildEvalInfo(taskFrame, innerSchemaContext, funcNode.Arguments[i]);
                keyEvalInfoList.Add(keyEvalInfo);

                EvalInfo valueEvalInfo = engine.BuildEvalInfo(taskFrame, outerSchemaContext, funcNode.Arguments[i + 1]);
                valueEvalInfoList.Add(valueEvalInfo);

                if (!keyEvalInfo.ResultContext.IsValueInfo)
                {
                    allKeyEvalInfosHaveValueContext = false;
                }
            }

            return engine.BuildEvalToCollectionMemberByDictionary(checkedCollectionArgEval, keyEvalInfoList, valueEvalInfoList, allKeyEvalInfosHaveValueContext);
        }

        // Note: This method should only handle dynamic templates.  ExpressionTemplateFunctionBuilder handles the static templates already.
        private static bool TryResolveAsTemplateFunction(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext sourceSchemaContext, FunctionNode funcNode, out EvalInfo retEvalInfo)
        {
            // Only context-free calls can name a dynamic template.
            if (funcNode.Context == null)
            {
                ExpressionTemplateInfo expressionTemplateInfo;
                if (engine.TryResolveExpressionTemplate(sourceSchemaContext, funcNode.Name, out expressionTemplateInfo))
                {
                    // The argument count must equal the placeholder count exactly. For example,
                    // three arguments against a template with two placeholders throw.
                    if (funcNode.Arguments.Count != expressionTemplateInfo.Placeholders.Count)
                    {
                        throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("Mismatched template parameter count for function '" + funcNode.Name + "'"));
                    }

                    // Apply our substitutions on the prototype string            
                    string prototype = expressionTemplateInfo.ExpressionPrototype;

                    // Named arguments are matched to placeholders by name, and positional
                    // arguments by placeholder index. In both cases every "$Name$" occurrence in
                    // the prototype is replaced with the argument's expression text.
                    if (funcNode.Arguments.HasNamedArgs)
                    {
                        // Duplicate member names are not allowed
                        if ((from argName in funcNode.Arguments.MemberNames
                             select argName)
                             .Distinct()
                             .Count() != funcNode.Arguments.Count)
                        {
                            // Fewer distinct names than arguments means a name repeats. For
                            // example, f(a: 1, a: 2) has one distinct name for two arguments.
                            throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("Duplicate parameter names in function '" + funcNode.ToTrimmedString() + "'"));
                        }

                        for (int i = 0; i < funcNode.Arguments.Count; i++)
                        {
                            var arg = funcNode.Arguments[i];
                            var argName = funcNode.Arguments.MemberNames[i];

                            ExpressionTemplatePlaceholderInfo matchingPlaceholder = expressionTemplateInfo.Placeholders.FirstOrDefault(x => x.Name == argName);
                            string matchingDollarSignVariable = "$" + argName + "$";

                            if (matchingPlaceholder == null)
                            {
                                // A named argument with no placeholder of that name is rejected,
                                // even though the overall count already matched.
                                throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("No matching placeholder found for '" + matchingDollarSignVariable + "'"));
                            }

                            // String.Replace substitutes every occurrence as text. With the
                            // prototype "$x$ + 1" and x: Price * 2, the result is "Price * 2 + 1",
                            // using whatever text BuildNodeExpression returns.
                            prototype = prototype.Replace(matchingDollarSignVariable, arg.BuildNodeExpression());
                        }
                    }
                    else
                    {
                        for (int i = 0; i < funcNode.Arguments.Count; i++)
                        {
                            // This per-iteration copy is the value the placeholder lambda
                            // captures.
                            int argumentIndex = i;
                            var arg = funcNode.Arguments[i];

                            // Find the corresponding Placeholder - we can't assume the order is arg index or expression template index
                            ExpressionTemplatePlaceholderInfo matchingPlaceholder = expressionTemplateInfo.Placeholders.FirstOrDefault(x => x.Index == argumentIndex);

                            if (matchingPlaceholder == null)
                            {
                                throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage(string.Format("No matching placeholder found for argument index '{0}'", i)));
                            }

                            // The placeholder found at this argument's index supplies the name, so
                            // argument 0 fills "$First$" when the placeholder with Index 0 is
                            // named First.
                            string matchingDollarSignVariable = "$" + matchingPlaceholder.Name + "$";

                            prototype = prototype.Replace(matchingDollarSignVariable, arg.BuildNodeExpression());
                        }
                    }

                    // The task frame is asked whether this template and node are already being
                    // transformed, and such a case is rejected before the prototype is built
                    // again.
                    if (taskFrame.IsRecursiveTemplateTransform(expressionTemplateInfo, funcNode))
                    {
                        throw new BuildException(AuthoringErrorMessages.Factory.InvalidRecursiveVocabularyExpressionTemplate(expressionTemplateInfo.FullName));
                    }
                    // The new frame carries this template and node, so a nested expansion of the
                    // same template inside the prototype is caught by the check above.
                    var templateTransformTaskFrame = taskFrame.BeginTemplateTransformFrame(expressionTemplateInfo, funcNode);
                    // The substituted prototype text is built as a fresh expression in the
                    // caller's schema context. The result is then wrapped by
                    // UserFunctionFunctionBuilder as a template-function eval.
                    EvalInfo transformedExpressionEvalInfo = engine.BuildEvalInfo(templateTransformTaskFrame, sourceSchemaContext, prototype);

                    // BUILD INSTRUCTION ARGS
                    retEvalInfo = UserFunctionFunctionBuilder.BuildEvalToTemplateFunction(engine, expressionTemplateInfo, sourceSchemaContext, transformedExpressionEvalInfo, funcNode.Name, funcNode.ToTrimmedString());
                    return true;
                }
            }

            retEvalInfo = null;
            return false;
        }




        /// <summary>
        /// Finds a SQL query data info by the call's name and builds the eval that executes it. The
        /// method returns false for calls with a context and for names that are not SQL queries.
        /// </summary>
        public static bool TryResolveAsSqlQueryFunctionCall(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext sourceSchemaContext, FunctionNode funcNode, out EvalInfo evalInfo)
        {
            evalInfo = null;

            if (funcNode.Context != null) // Function calls with "contexts" are resolving to 
            {                             // methods and can't be queries
                return false;
            }

            var sqlQueryInfo = engine.RuleAppInfo.DataInfos[funcNode.Name] as SqlQueryInfo;
            if (sqlQueryInfo == null)
            {
                return false;
            }
            evalInfo = engine.BuildEvalToSqlQuery(taskFrame, sourceSchemaContext, funcNode, sqlQueryInfo);
            return true;
        }


        /// <summary>
        /// Same pattern as the SQL lookup, but it matches XPath query data infos.
        /// </summary>
        public static bool TryResolveAsXPathQueryFunctionCall(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext sourceSchemaContext, FunctionNode funcNode, out EvalInfo evalInfo)
        {
            evalInfo = null;

            if (funcNode.Context != null) // Function calls with "contexts" are resolving to 
            {                             // methods and can't be queries
                return false;
            }

            var xPathQueryInfo = engine.RuleAppInfo.DataInfos[funcNode.Name] as XPathQueryInfo;
            if (xPathQueryInfo == null)
            {
                return false;
            }
            evalInfo = engine.BuildEvalToXPathQuery(taskFrame, sourceSchemaContext, funcNode, xPathQueryInfo);
            return true;
        }


        /// <summary>
        /// The context must be a FieldNode whose name is an external class alias; any other context
        /// shape leaves the class null and the method returns false. Methods are looked up by name
        /// and argument count. Exactly one match builds a call with a null instance reference, no
        /// match returns false, and more than one throws.
        /// </summary>
        public static bool TryResolveAsExternalLibraryMethodCall(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext sourceSchemaContext, FunctionNode funcNode, out EvalInfo evalInfo)
        {
            if (funcNode.Context != null)
            {
                FieldNode contextFieldNode = funcNode.Context as FieldNode;
                ExternalClassInfo externalClassInfo = contextFieldNode == null ? null : engine.RuleAppInfo.GetExternalClassByAlias(contextFieldNode.Name);

                var methods = externalClassInfo?.GetMethods(funcNode.Name, funcNode.Arguments.Count, true);

                if (methods != null && methods.Count > 0)
                {
                    if (methods.Count == 1)
                    {
                        evalInfo = engine.BuildEvalToExternalMethodCall(taskFrame, sourceSchemaContext, null, methods[0], funcNode.Arguments);
                        return true;
                    }
                    throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("Multiple matching methods found for '" + funcNode.Name + "' overloaded methods are only permitted for execute method action"));
                }
            }

            evalInfo = null;
            return false;
        }


        /// <summary>
        /// With a context, the context is built first and the engine looks for an external instance
        /// method on its value. Without one, the schema context searches its own scope. The same
        /// rule of one, none or many matches applies as for external library calls.
        /// </summary>
        public static bool TryBuildAsInstanceMethodCall(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext sourceSchemaContext, FunctionNode funcNode, out EvalInfo evalInfo)
        {
            // Instance method Invoke
            System.Collections.Generic.List<ExternalMethodInfo> extMethodInfoList;
            EvalInfo instanceRef;
            if (funcNode.Context != null)
            {
                var ctxEvalInfo = engine.BuildEvalInfo(taskFrame, sourceSchemaContext, funcNode.Context);

                if (!engine.TryResolveToExternalInstanceMethod(taskFrame, ctxEvalInfo, funcNode.Name, funcNode.Arguments.Count, out instanceRef, out extMethodInfoList))
                {
                    evalInfo = null;
                    return false;
                }
            }
            else
            {
                string methodName = funcNode.Name;
                int argCount = funcNode.Arguments.Count;
                if (!sourceSchemaContext.TryResolveToExternalInstanceMethod(engine, taskFrame, methodName, argCount, false, out instanceRef, out extMethodInfoList))
                {
                    evalInfo = null;
                    return false;
                }
            }

            // A successful resolve can still yield no methods; in that case the method returns
            // false and the chain continues.
            if (extMethodInfoList != null && extMethodInfoList.Count > 0)
            {
                if (extMethodInfoList.Count == 1)
                {
                    evalInfo = engine.BuildEvalToExternalMethodCall(taskFrame, sourceSchemaContext, instanceRef, extMethodInfoList[0], funcNode.Arguments);
                    return true;
                }
                throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("Multiple matching methods found for '" + funcNode.Name + "' overloaded methods are only permitted in execute method action"));
            }

            evalInfo = null;
            return false;
        }





        /// <summary>
        /// The namespace is the context's trimmed text, or empty when there is no context.
        /// Math.Round(x) looks up namespace "Math", name "Round" and one argument.
        /// </summary>
        public static bool TryBuildAsUdfFunctionCall(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext sourceSchemaContext, FunctionNode funcNode, out EvalInfo evalInfo)
        {
            var namespaceName = funcNode.Context == null ? string.Empty : funcNode.Context.ToTrimmedString();
            var functionName = funcNode.Name;

            UdfInfo udfInfo;
            BuildErrorMessage buildErrorMessage;
            if (engine.TryResolveToUdfInfo(namespaceName, functionName, funcNode.Arguments.Count, out udfInfo, out buildErrorMessage))
            {
                evalInfo = engine.BuildEvalToInvokeUdfFunction(taskFrame, udfInfo, sourceSchemaContext, funcNode);
                return true;
            }
            else if (buildErrorMessage != null)
            {
                throw new BuildException(buildErrorMessage);
            }
            evalInfo = null;
            return false;
        }
        #endregion
    }
}
