/*
 * Rewrites parsed rule formulas in place when a repository definition is renamed or removed, or
 * when a function template or value list changes. TryChangeExpression is the single entry point.
 * It switches on the refactor type of the event args, gathers nodes of one kind from the
 * expression's root, renames or replaces them, and reports whether anything changed. Renames of
 * classifications, UDF libraries or UDFs, and data elements go to dedicated helpers. Other renames
 * resolve each field node's dotted path against the refactor point and rename it only when the
 * resolved definition's full name equals the old one. Three rule functions are looked up once when
 * the type is initialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using
  IxbeLix.Common;
  using IxbeLix.Common.Exceptions;
using
    System.IO;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Classifications;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Lexicon;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Templates;
using IxbeLix.Repository.UDFs;
using IxbeLix.Repository.Vocabulary;

namespace IxbeLix.Repository
{
  //This is used to manage the refactoring of expressions and such on renaming
  #region Refactoring

  internal class Refactory
  {
    /// <summary>
    /// Its Name is compared with function node names in OnClassificationRename to find the calls
    /// whose field arguments are renamed.
    /// </summary>
    private static readonly RuleFunction _isClassificationFunction;
    /// <summary>
    /// Its Name identifies the outer call in the value list case, the one whose first argument
    /// wraps the literal list and whose second argument is a field.
    /// </summary>
    private static readonly RuleFunction _isInValueListFunction;
    /// <summary>
    /// Its Name identifies the inner call whose literal arguments are rewritten when list values
    /// change.
    /// </summary>
    private static readonly RuleFunction _toValueListFunction;
    // The arguments of aggregate functions, by position, that are evaluated once in the outer context rather than for each member
    private static readonly Dictionary<string, int[]> _outerContextArguments = new Dictionary<string, int[]>(StringComparer.OrdinalIgnoreCase)
    {
      { "GetMemberByIndex", new[] { 1 } },
      { "GetMemberValueByIndex", new[] { 1, 3 } },
      { "GetFirstValue", new[] { 2 } },
      { "GetLastValue", new[] { 2 } },
      { "GetMemberValue", new[] { 3 } },
      { "CollectionLookup", new[] { 3 } }
    };

    /// <summary>
    /// Runs once before Refactory is first used; a throw here makes type initialization fail, so
    /// every later use of the class raises TypeInitializationException instead of running with a
    /// null function.
    /// </summary>
    static Refactory()
    {
      // TryGetFirstValue fills the readonly field through its out parameter, which a static
      // constructor may do; each lookup is checked so no field is used while null.
      if (!MasterFunctionList.TryGetFirstValue(IsClassificationFunctionBuilder.FunctionId, out _isClassificationFunction))
      {
        throw new RuleException("Failed to look up 'is classification' function");
      }

      if (!MasterFunctionList.TryGetFirstValue(IsInValueListFunctionBuilder.FunctionId, out _isInValueListFunction))
      {
        throw new RuleException("Failed to look up 'is in value list' function");
      }

      if (!MasterFunctionList.TryGetFirstValue(ToValueListFunctionBuilder.FunctionId, out _toValueListFunction))
      {
        throw new RuleException("Failed to look up 'to value list' function");
      }

    }

    /// <summary>
    /// Walks a definition tree and appends leaf entity collections to the caller's list. An entity
    /// recurses into its fields. A field with child fields recurses into them. A childless field is
    /// added only if it is a collection of entity data type. Any other kind of definition adds
    /// nothing.
    /// </summary>
    internal static void GetCollections(RuleRepositoryDefBase def, List<FieldDef> fields)
    {
      if (def is EntityDef)
      {
        foreach (FieldDef field in ((EntityDef)def).Fields)
        {
          GetCollections(field, fields);
        }
      }
      else if (def is FieldDef)
      {
        // A field that has child fields is never added itself, even when it is an entity
        // collection; only its descendants are examined.
        if (((FieldDef)def).Fields.Count > 0)
        {
          foreach (FieldDef field in ((FieldDef)def).Fields)
          {
            GetCollections(field, fields);
          }
        }
        else if (((FieldDef)def).FieldDefType == FieldDefType.Collection && ((FieldDef)def).DataType == DataType.Entity)
        {
          fields.Add((FieldDef)def);
        }
      }
    }

    /// <summary>
    /// Returns a fresh list on each call, so each use inside the loops of TryChangeExpression walks
    /// the entity again.
    /// </summary>
    internal static List<FieldDef> GetEntityCollections(RuleRepositoryDefBase def)
    {
      List<FieldDef> fields = new List<FieldDef>();
      GetCollections(def, fields);
      return fields;
    }    // GetEntityCollections

    /// <summary>
    /// Called by rule elements to update a rule's formula as it is refactored, returns false if nothing was changed.
    /// </summary>
    internal static bool TryChangeExpression(RuleRepositoryDefBase refactorPoint, Expression expression, RuleRefactorEventArgs e)
    {
      // Accumulated across every node visited in a case and returned at the end; the delegating
      // branches of DefRenaming return their helper's result directly instead.
      bool changed = false;
      switch (e.RefactorType)
      {
        case RuleRefactorType.DefRenaming:
          {
            // Classification, UDF and data element renames are dispatched first; only other
            // definition kinds reach the path-resolving logic below.
            DefNameRefactorEventArgs args = (DefNameRefactorEventArgs)e;
            if (args.Def is ClassificationDef)
            {
              return OnClassificationRename(refactorPoint, expression, args);
            }
            if (args.Def is UdfLibraryDef || args.Def is UdfDef)
            {
              return OnUdfsRename(refactorPoint, expression, args);
            }
            if (args.Def is DataElementDef)
            {
              return OnDataElementRename(refactorPoint, expression, args);
            }

            // first, check to see if this node has a rule app all-entities field (ex, Data.Foo)
            // check for changed data field names first -- only match if there is no context
            List<FieldNode> fields = new List<FieldNode>();
            // Gathers every field node in the tree; the matching below uses ordinal case-sensitive
            // equality with the old short name before any path resolution.
            ExpressionNode.CollectNodes(expression.RootNode, fields);


            RuleApplicationDef ruleAppDef = refactorPoint.ThisRuleApp;



            for (int i = 0; i < fields.Count; i++)
            {
              FieldNode node = fields[i];
              if (node.Name == args.OldName)
              {
                // If this is an all-entities field, then make sure the FullName indicates we are refactoring Rule App.Data as a whole
                if (args.OldFullName.StartsWith(ruleAppDef.Name + ".Data."))
                {
                  if (node.Context == null)
                  {
                    node.Name = args.NewName;
                    changed = true;
                  } // Context == null
                }
                else
                {
                  // look for a match based on fullname
                  FieldNode parentNode = node.Context as FieldNode;
                  // The name of the immediate parent field, or empty when the context is not a
                  // field; it is used later to strip the first segment from the built path.
                  string parentName = parentNode == null ? string.Empty : parentNode.Name;
                  string associationDot = ".";
                  // The path starts from the short name and gains one segment per field context.
                  string fullName = node.Name;

                  // Builds the dotted path by climbing the chain of field contexts and stops at
                  // the first non-field context, such as a function node. Example: Amount with
                  // context Order, whose context is Customer, becomes "Customer.Order.Amount".
                  while (parentNode != null)
                  {
                    fullName = parentNode.Name + associationDot + fullName;
                    parentNode = parentNode.Context as FieldNode;
                  }

                  // Resolves the path relative to the refactor point; a null result sends the node
                  // through the fallbacks below.
                  RuleRepositoryDefBase matchThis = refactorPoint.FindDef(fullName);
                  if (matchThis == null)
                  {
                    if (node.Context == null)
                    {
                      // A bare name that does not resolve from the refactor point may still name
                      // an entity, a category or an independent rule set of the rule app itself.
                      matchThis = ruleAppDef.Entities[args.OldName];
                      if (matchThis == null)
                      {
                        // The cast gives both operands of ?? a common type so a rule set can stand
                        // in when no category has that name.
                        matchThis = ruleAppDef.Categories[args.OldName] ?? (RuleRepositoryDefBase)ruleAppDef.GetRuleSet(args.OldName);
                      }
                    }
                    else if (fullName.StartsWith(parentName + associationDot)) // associations need to refer relative to <top>
                    {
                      // Drops the leading parent segment and the dot. Example: "Order.Amount" with
                      // parentName "Order" becomes "Amount". The lookup of the shorter path is
                      // then kept only if it yields the rule application definition itself.
                      fullName = fullName.Remove(0, parentName.Length + associationDot.Length);
                      matchThis = refactorPoint.FindDef(fullName);

                      // if this is a super-categorical field, it won't be found in the same entity as the rule, its owned by the parent rule app
                      if (matchThis != ruleAppDef) matchThis = null;
                    } // context passes associated basic test...
                  } // if match not found with basic test (fullname==name && contex=null -- which means in this entity
                  // If the function is a child of another function, we need to see if the matching collection is in this entity
                  if (matchThis == null)
                  {
                    // When the field's context is a function, such as the indexed collection in
                    // Lines(1).Amount, its path is resolved against the entity type of the
                    // collection whose lowercased name equals the function's SimpleMatchKey.
                    if (node.Context is FunctionNode)
                    {
                      // For an indexed collection call the built path holds only the segments
                      // after the function, for example "Amount" for Lines(1).Amount.
                      string matchKey = ((FunctionNode)node.Context).SimpleMatchKey;
                      string entityName = string.Empty;

                      if (refactorPoint.ThisEntity != null)
                      {
                        // Only the refactor point's own entity is searched, and the first
                        // collection whose lowercased name equals the key wins. With no entity at
                        // the refactor point, this fallback is skipped.
                        foreach (FieldDef field in GetEntityCollections(refactorPoint.ThisEntity))
                        {
                          if (field.Name.ToLower() == matchKey)
                          {
                            entityName = field.DataTypeEntityName;
                            break;
                          }
                        }
                        if (!string.IsNullOrEmpty(entityName))
                         {
                          // Resolves the remaining path inside the collection's member entity.
                          // Example: if Lines holds LineItem entities, "Amount" resolves to
                          // LineItem's Amount field.
                          matchThis = refactorPoint.ThisRuleApp.Entities[entityName].FindDef(fullName);
                        }  // ParentNodeMatch
                      }    // ParentNodeMatch
                    }      // if contetx is a function
                  }
                  // A field in an aggregate function's argument after a collection of this entity, evaluated for each member, names a member of that collection, as Amount in Sum(Lines, Amount)
                  for (ExpressionNode argNode = node; argNode.Parent != null && refactorPoint.ThisEntity != null; argNode = argNode.Parent)
                  {
                    // Each step up the tree checks whether the current node is an argument of a
                    // function; the loop stops at the root or when the refactor point has no
                    // entity.
                    ArgumentListNode arguments = argNode.Parent as ArgumentListNode;
                    FunctionNode function = arguments?.Parent as FunctionNode;
                    FieldDef collection = null;
                    int j = 0;
                    // Scans the arguments before the current one and keeps the last field argument
                    // that names a collection of this entity. The scan runs only for aggregate
                    // functions, and j ends at the current argument's position.
                    for (; function != null && MasterFunctionList.IsAggregateFunction(function.Name) && j < arguments.Count && !ReferenceEquals(arguments[j], argNode); j++)
                      collection = GetEntityCollections(refactorPoint.ThisEntity).FirstOrDefault(f => arguments[j] is FieldNode && ((FieldNode)arguments[j]).Name == f.Name) ?? collection;
                    int[] outerArguments;
                    // Skips positions listed as outer-context arguments. Example: in
                    // GetFirstValue(Lines, Amount, X), Amount at position 1 resolves inside the
                    // Lines member entity, while X at position 2 does not and the climb continues.
                    // A null collection also guards the later use of function.
                    if (collection != null && !(_outerContextArguments.TryGetValue(function.Name, out outerArguments) && outerArguments.Contains(j)))
                    {
                      // The ?? keeps the earlier match when the path does not exist in the member
                      // entity; the break makes the nearest qualifying aggregate decide.
                      matchThis = refactorPoint.ThisRuleApp.Entities[collection.DataTypeEntityName].FindDef(fullName) ?? matchThis;
                      break;
                    }
                  }

                  // size matched up -- at this point, we know the full name should exist, and string path is stripped to a name that exists
                  if (matchThis != null && matchThis.GetFullName() == args.OldFullName)
                  {
                    node.Name = args.NewName;
                    changed = true;
                  }

                  // this code is needed because <execute member rule set>'s text box shows the name of the RSD on the rule and its not a fully
                  // qualified name
                  if (matchThis != null && matchThis is ExecuteMemberRuleSetActionDef)
                  {
                    ExecuteMemberRuleSetActionDef em = (ExecuteMemberRuleSetActionDef)matchThis;
                    // Here the match is on the rule set's formula text instead of its full name,
                    // so the node is renamed even when the full-name test above failed.
                    if (em.RuleSet != null && em.RuleSet.FormulaText == args.OldName)
                    {
                      node.Name = args.NewName;
                      changed = true;
                    }
                  }
                } // else != All Enities
              }
            }
          }
          break;

        case RuleRefactorType.FunctionRenamed:
          {
            // Direct calls are renamed. Calls of the form UserFunction("Name", ...) keep their
            // name, and their first literal argument is replaced instead. Calls scoped to a UDF
            // library are skipped in both forms.
            FunctionNameRefactorEventArgs args = (FunctionNameRefactorEventArgs)e;
            List<FunctionNode> funcNodes = new List<FunctionNode>();
            ExpressionNode.CollectNodes(expression.RootNode, funcNodes);
            for (int i = 0; i < funcNodes.Count; i++)
            {
              FunctionNode funcNode = funcNodes[i];

              if (StringCompare.AreEqual(funcNode.Name, args.OldName, true) && !IsUdfFunction(refactorPoint.ThisRuleApp, funcNode))
              {
                funcNode.Name = args.NewName;
                changed = true;
              }
              else if (AnonymousUserFunctionNameEquals(funcNode, args.OldName, ref e.CultureState) && !IsUdfFunction(refactorPoint.ThisRuleApp, funcNode))
              {
                LiteralString newNameLiteral = new LiteralString(args.NewName);
                // Swaps only the literal holding the template name; the node keeps the name
                // UserFunction and its other arguments.
                funcNode.Arguments[0].ReplaceWith(newNameLiteral);
                changed = true;
              }
            }
          }
          break;

        case RuleRefactorType.FunctionSyntaxChanged:
          {
            // Only a marker value; dirtyLookup serves as a set of nodes already rewritten, so they
            // are not rewritten again after the node list is rebuilt.
            object refactorIdent = new object();
            Dictionary<ExpressionNode, object> dirtyLookup = new Dictionary<ExpressionNode, object>();
            FunctionSyntaxRefactorEventArgs args = (FunctionSyntaxRefactorEventArgs)e;
            List<FunctionNode> funcNodes = new List<FunctionNode>();
            ExpressionNode.CollectNodes(expression.RootNode, funcNodes);
            for (int i = 0; i < funcNodes.Count; i++)
            {
              FunctionNode funcNode = funcNodes[i];
              if (!dirtyLookup.ContainsKey(funcNode))
              {
                // Tries every template in the Next chain against this node. The loop advances args
                // itself, so the head is restored after each node.
                for (; args != null; args = args.Next as FunctionSyntaxRefactorEventArgs)
                {
                  if (StringCompare.AreEqual(funcNode.Name, args.TemplateDef.FunctionName, true) ||
                      AnonymousUserFunctionNameEquals(funcNode, args.TemplateDef.FunctionName, ref e.CultureState))
                  {
                    if (!IsUdfFunction(refactorPoint.ThisRuleApp, funcNode))
                    {
                      ArgumentListNode newArguments = new ArgumentListNode();
                      // Captured before the node is renamed, so each argument's text can still be
                      // looked up by placeholder name from the call as written.
                      UserFunctionExpression exp = new UserFunctionExpression(funcNode, args.TemplateDef.Placeholders);
                      // With function syntax the call uses the template's own name. Otherwise it
                      // becomes UserFunction with the template name as an unnamed leading literal.
                      if (args.SupportsFunctionSyntax)
                      {
                        funcNode.Name = args.TemplateDef.FunctionName;
                      }
                      else
                      {
                        funcNode.Name = "UserFunction";
                        newArguments.Add(string.Empty, new LiteralString(args.TemplateDef.FunctionName));
                      }
                      foreach (TemplatePlaceholderDef ph in args.TemplateDef.Placeholders)
                      {
                        string expForThisArg = exp.GetExpressionForArgName(ph.Name);
                        Expression argExpression;
                        if (expForThisArg.Length > 0)
                        {
                          argExpression = new Expression(expForThisArg, false);
                        }
                        else
                        {
                          argExpression = new Expression(string.Empty, false);
                        }
                        // An argument whose text parses to no root is left out of the new list
                        // rather than added empty.
                        if (argExpression.RootNode != null)
                        {
                          newArguments.Add(ph.Name, argExpression.RootNode);
                        }
                      }
                      // Because changed stays true once set, every later rewritten node also
                      // triggers a rebuild, and the processed set keeps this from looping forever.
                      changed |= funcNode.Arguments.ReplaceWith(newArguments);
                      dirtyLookup.Add(funcNode, refactorIdent);
                      if (changed)
                      {
                        //Start over since the arguments have been replaced.
                        funcNodes.Clear();
                        ExpressionNode.CollectNodes(expression.RootNode, funcNodes);
                        // Set to -1 so the loop increment restarts the scan at index 0 over the
                        // freshly collected nodes.
                        i = -1;
                      }
                    }
                  }
                }
              }
              // Restores the chain head that the inner loop consumed, so the next node is tested
              // against every template.
              args = (FunctionSyntaxRefactorEventArgs)e;
            }
          }
          break;  // RuleRefactorType.FunctionSyntaxChanged

        case RuleRefactorType.FunctionRemoved:
          {
            // Replaces each call of the removed function with its expression prototype, filled in
            // with the call's own arguments and then parsed again.
            FunctionRemovedRefactorEventArgs args = (FunctionRemovedRefactorEventArgs)e;
            List<FunctionNode> funcNodes = new List<FunctionNode>();
            ExpressionNode.CollectNodes(expression.RootNode, funcNodes);
            for (int i = 0; i < funcNodes.Count; i++)
            {
              FunctionNode funcNode = funcNodes[i];
              if (StringCompare.AreEqual(funcNode.Name, args.Def.FunctionName, true) ||
                  AnonymousUserFunctionNameEquals(funcNode, args.Def.FunctionName, ref e.CultureState))
              {
                if (!IsUdfFunction(refactorPoint.ThisRuleApp, funcNode))
                {
                  UserFunctionExpression oldUsr = new UserFunctionExpression(funcNode, args.Def.Placeholders);
                  PlaceholderExpression pe = new PlaceholderExpression(args.Def.ExpressionPrototype);
                  // Maps the call's arguments to the removed template's placeholders and
                  // substitutes them into the prototype text.
                  pe.FillFromArguments(oldUsr);
                  Expression ne = new Expression(pe.ToString(), false);
                  // The root has no parent to be replaced within, so the expression's root is
                  // reassigned instead. This happens only when the parse produced a root whose
                  // trimmed text differs from the current one.
                  if (funcNode == expression.RootNode)
                  {
                    if (ne.RootNode != null && expression.RootNode.ToTrimmedString() != ne.RootNode.ToTrimmedString())
                    {
                      expression.RootNode = ne.RootNode;
                      changed = true;
                    }
                  }
                  else if (funcNode.ReplaceWith(ne.RootNode))
                  {
                    changed = true;
                  }

                  // No processed set is kept here; an inlined call no longer appears, so
                  // rebuilding the node list finds only the calls still left.
                  if (changed)
                  {
                    //Start over since the arguments have been replaced.
                    ne = null;
                    funcNodes.Clear();
                    ExpressionNode.CollectNodes(expression.RootNode, funcNodes);
                    i = -1;
                  }
                }
              }
            }
          }
          break;  // RuleRefactorType.FunctionRemoved

        case RuleRefactorType.FunctionPlaceholderNameChanged:
          {
            object refactorIdent = new object();
            Dictionary<ExpressionNode, object> dirtyLookup = new Dictionary<ExpressionNode, object>();
            FunctionPlaceholderNameRefactorEventArgs args = (FunctionPlaceholderNameRefactorEventArgs)e;
            List<FunctionNode> funcNodes = new List<FunctionNode>();
            ExpressionNode.CollectNodes(expression.RootNode, funcNodes);
            for (int i = 0; i < funcNodes.Count; i++)
            {
              FunctionNode funcNode = funcNodes[i];
              if (!dirtyLookup.ContainsKey(funcNode))
              {
                if (StringCompare.AreEqual(funcNode.Name, args.TemplateDef.FunctionName, true) ||
                    AnonymousUserFunctionNameEquals(funcNode, args.TemplateDef.FunctionName, ref e.CultureState))
                {
                  if (!IsUdfFunction(refactorPoint.ThisRuleApp, funcNode))
                  {
                    // Finds the placeholder with the old name using case-sensitive current-culture
                    // comparison; without it, the call is only marked as processed.
                    TemplatePlaceholderDef oldPlaceholder = args.TemplateDef.Placeholders.FirstOrDefault(p => p.Name.Equals(args.OldName, StringComparison.CurrentCulture));
                    if (oldPlaceholder != null)
                    {
                      ExpressionNode argExpNode = funcNode.Arguments[oldPlaceholder.Name];
                      if (argExpNode != null)
                      {
                        // Renames the named argument while keeping its expression node.
                        changed = funcNode.Arguments.ReplaceNamedArgument(oldPlaceholder.Name, args.NewName, argExpNode);
                      }
                    }
                    dirtyLookup.Add(funcNode, refactorIdent);
                    if (changed)
                    {
                      //Start over since the arguments have been replaced.
                      funcNodes.Clear();
                      ExpressionNode.CollectNodes(expression.RootNode, funcNodes);
                      i = -1;
                    }
                  }
                }
              }
            }
          }
          break;  // RuleRefactorType.FunctionPlaceholderNameChanged

        case RuleRefactorType.FunctionPlaceholdersChanged:
          {
            object refactorIdent = new object();
            Dictionary<ExpressionNode, object> dirtyLookup = new Dictionary<ExpressionNode, object>();
            FunctionPlaceholdersRefactorEventArgs args = (FunctionPlaceholdersRefactorEventArgs)e;
            List<FunctionNode> funcNodes = new List<FunctionNode>();
            ExpressionNode.CollectNodes(expression.RootNode, funcNodes);
            for (int i = 0; i < funcNodes.Count; i++)
            {
              FunctionNode funcNode = funcNodes[i];
              if (!dirtyLookup.ContainsKey(funcNode))
              {
                if (StringCompare.AreEqual(funcNode.Name, args.Def.FunctionName, true) ||
                    AnonymousUserFunctionNameEquals(funcNode, args.Def.FunctionName, ref e.CultureState))
                {
                  // Reconciles the call's named arguments with the template's new placeholder
                  // list. Example: arguments (A, B) and placeholders (B, C) give (B, C), with C
                  // bound to an empty node.
                  if (!IsUdfFunction(refactorPoint.ThisRuleApp, funcNode))
                  {
                    bool isUserFunction = funcNode.Name.Equals("UserFunction", StringComparison.Ordinal);
                    List<string> argumentNames = funcNode.Arguments.MemberNames;
                    // Remove function arguments that no longer exist.
                    bool wasChanged = false;
                    // Iterates backwards so RemoveAt does not shift the positions of arguments not
                    // yet examined.
                    for (int j = argumentNames.Count - 1; j >= 0; j--)
                    {
                      string argName = argumentNames[j];
                      // Do not remove the UserFunction's name expression (no name).
                      if (!isUserFunction || !argName.Equals(string.Empty, StringComparison.Ordinal))
                      {
                        // Remove only if the placeholder was deleted/renamed.
                        bool remove = false;
                        for (int k = 0; k < args.Def.Placeholders.Count; k++)
                        {
                          if (args.Def.Placeholders[k].Name.Equals(argName, StringComparison.CurrentCulture))
                          {
                            remove = true;
                            break;
                          }
                        }
                        if (!remove)
                        {
                          funcNode.Arguments.RemoveAt(j);
                          wasChanged = true;
                        }
                      }
                    }
                    // Reread after the removals so the additions compare against the arguments
                    // that remain.
                    argumentNames = funcNode.Arguments.MemberNames;
                    // Add new function arguments that did not exist before.
                    for (int j = 0; j < args.Def.Placeholders.Count; j++)
                    {
                      string phName = args.Def.Placeholders[j].Name;
                      bool add = true;
                      for (int k = 0; k < argumentNames.Count; k++)
                      {
                        if (argumentNames[k].Equals(phName, StringComparison.CurrentCulture))
                        {
                          add = false;
                          break;
                        }
                      }
                      if (add)
                      {
                        // The first argument gets the bare placeholder name and later ones get a
                        // leading space; each new argument starts as an empty node to be filled
                        // in.
                        funcNode.Arguments.Add(funcNode.Arguments.Count == 0 ? phName : " " + phName, new EmptyNode());
                        wasChanged = true;
                      }
                    }
                    changed |= wasChanged;
                    dirtyLookup.Add(funcNode, refactorIdent);
                    if (changed)
                    {
                      //Start over since the arguments have been replaced.
                      funcNodes.Clear();
                      ExpressionNode.CollectNodes(expression.RootNode, funcNodes);
                      i = -1;
                    }
                  }
                }
              }
            }
          }
          break;

        case RuleRefactorType.PruneSyntax:
          // Clears the source text and parses again, reporting a change whatever the previous text
          // was.
          expression.SourceExpression = string.Empty;
          ExpressionParser.ParseExpression(expression);
          changed = true;
          break;

        case RuleRefactorType.Upgrader:
          {
            UpgraderRefactorEventArgs args = (UpgraderRefactorEventArgs)e;
            // The callback decides the rewrite and can set changed and replace the culture state
            // through its ref parameters.
            args.Callback(refactorPoint, expression, ref changed, ref e.CultureState);
          }
          break;

        case RuleRefactorType.ListValuesChanged:
          // This case has no braces, so its locals live in the switch block and need names that
          // differ from those declared inside the other cases' blocks.
          ListValuesChangedRefactorEventArgs lEventArgs = (ListValuesChangedRefactorEventArgs)e;
          List<FunctionNode> funcNodes2 = new List<FunctionNode>();
          ExpressionNode.CollectNodes(expression.RootNode, funcNodes2);
          for (int i = 0; i < funcNodes2.Count; i++)
          {
            FunctionNode func = funcNodes2[i];
            // Matches only the shape IsInValueList(ToValueList(literals...), field), using exact
            // culture-sensitive comparison of the function names.
            if (_isInValueListFunction.Name.CompareTo(func.Name) == 0 && func.Arguments.Count > 1 &&
                func.Arguments[0].NodeType == ExpressionNodeType.Function && func.Arguments[1].IsField)
            {
              FunctionNode toValueListFunc = (FunctionNode) func.Arguments[0];
              if (_toValueListFunction.Name.CompareTo(toValueListFunc.Name) == 0)
              {
                for (; lEventArgs != null; lEventArgs = lEventArgs.Next as ListValuesChangedRefactorEventArgs)
                {
                  // Pairs each literal argument with the index of the change whose old value
                  // equals it. Example: Changes [("Red","Crimson")] and ToValueList("Red","Blue")
                  // give the single pair ("Red", 0).
                  List<Association<LiteralNode, int>> matchInfo = new List<Association<LiteralNode, int>>();
                  for (int shiftIndex = 0; shiftIndex < lEventArgs.Changes.Count; shiftIndex++)
                  {
                    for (int argIndex = 0; argIndex < toValueListFunc.Arguments.Count; argIndex++)
                    {
                      if (toValueListFunc.Arguments[argIndex].IsLiteral)
                      {
                        LiteralNode node = (LiteralNode) toValueListFunc.Arguments[argIndex];
                        if (lEventArgs.Changes[shiftIndex].First == node.LiteralStringValue)
                        {
                          matchInfo.Add(new Association<LiteralNode, int>(node, shiftIndex));
                        }
                      }
                    }
                  }

                  if (matchInfo.Count > 0)
                  {
                    StringBuilder builder = new StringBuilder(100);
                    // Renders the field argument as text so it can be resolved from the refactor
                    // point.
                    func.Arguments[1].BuildCleanedNodeExpression(builder, e.CultureState);
                    string fieldName = builder.ToString();
                    FieldDef fieldDef = refactorPoint.FindDef(fieldName) as FieldDef;

                    // Rewrites only when the field's value list comes from the list named in this
                    // event, so equal literals tied to other lists stay as they are.
                    if (fieldDef != null && fieldDef.ValueListSpecified &&
                        fieldDef.ValueList.SourceValueListName == lEventArgs.ListName)
                    {
                      for (int matchIndex = 0; matchIndex < matchInfo.Count; matchIndex++)
                      {
                        // Replaces each matched literal with the new value of its change, so "Red"
                        // becomes "Crimson" in the example above.
                        matchInfo[matchIndex].Value.ReplaceWith(new LiteralString(lEventArgs.Changes[matchInfo[matchIndex].Associate].Second));
                      }
                      changed = true;
                    }
                  }
                }
                // Restores the head of the change chain that the loop consumed, so the next
                // matching call sees every list change.
                lEventArgs = (ListValuesChangedRefactorEventArgs) e;
              }
            }
          }
          break;
      }
      return changed;
    }

    /// <summary>
    /// A call counts as a UDF call when its context is a field named like one of the rule app's UDF
    /// libraries, as in MathLib.Round(x). A null rule app or a missing field context gives false.
    /// </summary>
    private static bool IsUdfFunction(RuleApplicationDef ruleAppDef, FunctionNode node)
    {
      // UDFs are coming off of the rule app namespace
      if (ruleAppDef != null && node.Context != null && node.Context is FieldNode)
      {
        FieldNode funcContextNode = (FieldNode)node.Context;

        int libCount = ruleAppDef.UdfLibraries.Count;
        for (int i = 0; i < libCount; i++)
        {
          if (StringCompare.AreEqual(funcContextNode.Name, ruleAppDef.UdfLibraries[i].Name, true))
          {
            return true;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Renames only field nodes that are direct arguments of IsClassification calls, using
    /// case-sensitive equality; fields elsewhere in the formula are left alone.
    /// </summary>
    private static bool OnClassificationRename(RuleRepositoryDefBase refactorPoint, Expression expression, DefNameRefactorEventArgs e)
    {
      // If we are refactoring a classification OR a regular data element that is a
      // classification, we need to loop thru the tree looking for 'IsClassification' functions in order to change
      // their argument list

      bool changed = false;

      List<FunctionNode> funcNodes = new List<FunctionNode>();
      ExpressionNode.CollectNodes(expression.RootNode, funcNodes);
      for (int i = 0; i < funcNodes.Count; i++)
      {
        FunctionNode func = funcNodes[i];
        if (_isClassificationFunction.Name.CompareTo(func.Name) == 0)
        {
          int ct = func.Arguments.Count;
          for (int j = 0; j < ct; j++)
          {
            FieldNode argNode = func.Arguments[j] as FieldNode;
            if (argNode != null)
            {
              if (argNode.Name == e.OldName)
              {
                argNode.Name = e.NewName;
                changed = true;
              }
            }
          }
        }
      }
      return changed;
    }

    /// <summary>
    /// Visits every function call together with its arguments, recursively, and renames any field
    /// or function node whose name matches the old name.
    /// </summary>
    private static bool OnDataElementRename(RuleRepositoryDefBase refactorPoint, Expression expression, DefNameRefactorEventArgs e)
    {
      // since we only refactor the name of datafields, data elements are really just shortcuts to datafields.
      // So, we're going to look at the nodes in the expression and figure out if they context/depth from the root
      // that we can compose a field name for this node. Then, when comparing, we check the full path vs. the def full path

      bool changed = false;

      List<FunctionNode> treeNodes = new List<FunctionNode>();
      ExpressionNode.CollectNodes(expression.RootNode, treeNodes);
      for (int i = 0; i < treeNodes.Count; i++)
      {
        // A nested call is reached both through its parent's walk and as its own list entry; after
        // the first rename its name no longer matches, so no harm comes from the repeat unless the
        // old and new names are equal.
        foreach (ExpressionNode node in GetNodesFromRoot(treeNodes[i]))
        {
          switch (node.NodeType)
          {
            case ExpressionNodeType.Field:
              if (StringCompare.AreEqual(((FieldNode)node).Name, e.OldName, true))
              {
                ((FieldNode)node).Name = e.NewName;
                changed = true;
              }
              break;
            case ExpressionNodeType.Function:
              if (StringCompare.AreEqual(((FunctionNode)node).Name, e.OldName, true))
              {
                ((FunctionNode)node).Name = e.NewName;
                changed = true;
              }
              break;
            default:
              break;
          }
        }
      }
      return changed;
    }

    // Out of order function syntax render.
    private static IEnumerable<ExpressionNode> GetNodesFromRoot(ExpressionNode root)
    {
      var nodes = new List<ExpressionNode>();
      GetNodesFromRoot(root, nodes);
      return nodes;
    }

    /// <summary>
    /// Descends only through function arguments; other nodes are added but not expanded, so their
    /// children and contexts are not visited.
    /// </summary>
    private static void GetNodesFromRoot(ExpressionNode parent, List<ExpressionNode> nodes)
    {
      if (parent.NodeType == ExpressionNodeType.Function)
      {
        nodes.Add(parent);
        for (int i = 0; i < ((FunctionNode)parent).Arguments.Count; i++)
        {
          GetNodesFromRoot(((FunctionNode)parent).Arguments[i], nodes);
        }
      }
      else
      {
        nodes.Add(parent);
      }
    }

    /// <summary>
    /// Handles both library and UDF renames. Example: renaming library MathLib turns
    /// MathLib.Round(x) into NewLib.Round(x). When the context matches, continue skips the name
    /// check for that call.
    /// </summary>
    private static bool OnUdfsRename(RuleRepositoryDefBase refactorPoint, Expression expression, DefNameRefactorEventArgs e)
    {
      bool changed = false;

      List<FunctionNode> funcNodes = new List<FunctionNode>();
      ExpressionNode.CollectNodes(expression.RootNode, funcNodes);
      for (int i = 0; i < funcNodes.Count; i++)
      {
        FunctionNode func = funcNodes[i];

        // argument may have a context, check to see if this function has a field node that is a udfs def.  
        //If so, change the field node
        if (func.Context != null && func.Context is FieldNode)
        {
          FieldNode funcContextNode = (FieldNode)func.Context;

          if (StringCompare.AreEqual(funcContextNode.Name, e.OldName, true))
          {
            funcContextNode.Name = e.NewName;
            changed = true;
            continue;
          }
        }
        // Reached when the context is absent or did not match, so a renamed UDF is caught by its
        // own name.
        if (StringCompare.AreEqual(func.Name, e.OldName, true))
        {
          func.Name = e.NewName;
          changed = true;
        }
      }
      return changed;
    }

    /// <summary>
    /// True only for a UserFunction call whose first argument is a string literal equal to the name
    /// under ordinal ignore-case comparison, as in UserFunction("Tax", ...) for "tax".
    /// </summary>
    internal static bool AnonymousUserFunctionNameEquals(FunctionNode node, string functionName, ref CultureState cultureState)
    {
      return (node.Name == "UserFunction")
        && node.Arguments.Count > 0
        && node.Arguments[0].NodeType == ExpressionNodeType.LiteralString
        && ((LiteralString)node.Arguments[0]).LiteralStringValue.Equals(functionName, StringComparison.OrdinalIgnoreCase);
    }
  } //Refactory

  #endregion
}
