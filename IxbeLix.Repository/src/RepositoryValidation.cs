/*
 * Validates and repairs element names for repository definitions. Checks run in a fixed order, and
 * the first failing rule supplies the error message that callers turn into a compile error. A name
 * may hold only letters, digits and underscores, may not start with a digit, must not be a
 * reserved word or, for collections and functions, a built-in function name, and may be at most
 * 255 characters. GetSuggestedName builds a usable replacement by stripping invalid characters and
 * appending the lowest free number among sibling names.
 */
using IxbeLix.Common;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeLix.Repository
{
  static class RepositoryValidation
  {
    internal static void CheckFor_BlankOrInvalidName(RuleRepositoryDefBase defErrorOwner, string name, bool isForCollectionOrFunction, List<CompileError> defErrors)
    {
      CheckFor_InvalidName(defErrorOwner, true, name, isForCollectionOrFunction, defErrors);
    }

    /// <summary>
    /// Adds at most one error, for the first rule the name breaks.
    /// </summary>
    internal static void CheckFor_InvalidName(RuleRepositoryDefBase defErrorOwner, bool includCheckForBlank, string name, bool isForCollectionOrFunction, List<CompileError> defErrors)
    {
      IxbeLix.Repository.Infos.BuildErrorMessage buildErrorMessage;
      if (!IsValidElementName(name, isForCollectionOrFunction, includCheckForBlank, out buildErrorMessage))
      {
        defErrors.Add(RepositoryValidationErrors.CreateCompileError(defErrorOwner, buildErrorMessage));
      }
    }

    /// <summary>
    /// Checks are ordered, so "2 ab" reports the space rule, not the leading digit.
    /// </summary>
    internal static bool IsValidElementName(string name, bool isForCollectionOrFunction, bool includeCheckForBlanks, out BuildErrorMessage errorMessage)
    {
      if (includeCheckForBlanks && string.IsNullOrWhiteSpace(name))
      {
        errorMessage = AuthoringErrorMessages.Factory.NameIsRequired();
        return false;
      }
      // Spaces are not allowed in element names; this is checked before the general format check.
      if (name.Contains(" "))
      {
        errorMessage = AuthoringErrorMessages.Factory.NameIsInvalid(name);
        return false;
      }

      // The length guard matters when the blank check is off and the name is empty.
      if (name.Length > 0 && Char.IsDigit(name[0]))
      {
        errorMessage = AuthoringErrorMessages.Factory.NameIsInvalid(name);
        return false;
      }

      // Catches every other disallowed character; "a-b" strips to "ab", which differs, so it
      // fails.
      if(RemoveInvalidNameChars(name) != name)
      {
        errorMessage = AuthoringErrorMessages.Factory.NameIsInvalid(name);
        return false;
      }

      if (isForCollectionOrFunction)
      {
        if (IsReservedFunctionName(name))
        {
          errorMessage = AuthoringErrorMessages.Factory.NameIsReservedFunctionName(name);
          return false;
        }

      }

      if (RepositoryValidation.IsReservedWord(name))
      {
        errorMessage = AuthoringErrorMessages.Factory.NameIsReservedWord(name);
        return false;
      }

      if(name.Length > 255)
      {
        errorMessage = AuthoringErrorMessages.Factory.NameIsTooLong(name.Length.ToString());
        return false;
      }

      errorMessage = null;
      return true;
    }

    /// <summary>
    /// A name counts as reserved when the factory yields a concrete builder; null or a
    /// deferred-resolution builder means no built-in function claims it.
    /// </summary>
    private static bool IsReservedFunctionName(string functionName)
    {
      FunctionNode functionNode = new FunctionNode(functionName);
      IFunctionBuilder functionBldr = FunctionBuilderFactory.CreateBuilder(functionNode);
      if (functionBldr == null)
      {
        return false;
      }

      if (functionBldr is DeferredResolutionFunctionBuilder)
      {
        return false;
      }

      return true;
    }


    /// <summary>
    /// Lowercasing makes the match case-insensitive, so "True" and "IF" are reserved.
    /// </summary>
    private static bool IsReservedWord(string name)
    {
      name = name.ToLower();
      switch (name)
      {
        case "true":
        case "null":
        case "self":
        case "false":
        case "and":
        case "xor":
        case "not":
        case "or":
        case "is":
        case "if":
        case "context":
        case "parent":
          return true;
      }
      return false;
    }

    /// <summary>
    /// The name is renumbered only when it occurs more than once among the siblings. With siblings
    /// Rate2, Rate2 and Rate1, the name Rate2 becomes Rate, and then Rate3 is the first free
    /// number. If stripping invalid characters leaves nothing, the default name plus a number is
    /// used.
    /// </summary>
    internal static string GetSuggestedName(string name, string elementDefaultName, IEnumerable<string> siblings)
    {
      if (siblings != null)
      {
        if (!string.IsNullOrWhiteSpace(name) && siblings.Count(item => item == name) > 1)
        {
          name = RemoveTrailingNumbers(name);
          name = GetNextNameStartingWith(name, siblings);
        }
      }

      name = RemoveInvalidNameChars(name);
      if (name == "")
      {
        name = GetNextNameStartingWith(elementDefaultName, siblings);
      }

      return name;
    }

    private static string RemoveTrailingNumbers(string name)
    {
      while (name.Length > 0 && Char.IsNumber(name[name.Length - 1]))
      {
        name = name.Substring(0, name.Length - 1);
      }

      return name;
    }

    /// <summary>
    /// Leading characters are skipped until a letter or underscore, so "9 my-name" becomes
    /// "myname".
    /// </summary>
    internal static string RemoveInvalidNameChars(string name)
    {
      bool foundFirstChar = false;
      string newName = "";
      foreach (char c in name)
      {
        if (!foundFirstChar)
        {
          if (Char.IsLetter(c) || c == '_')
          {
            newName += c;
            foundFirstChar = true;
          }
        }
        else
        {
          if (Char.IsLetterOrDigit(c) || c == '_')
          {
            newName += c;
          }
        }
      }

      return newName;
    }

    /// <summary>
    /// Numbering starts at 1; with null siblings the result is always prefix + "1".
    /// </summary>
    private static string GetNextNameStartingWith(string prefix, IEnumerable<string> siblingNames)
    {
      int next = 1;
      string newNamePotential = prefix + next;
      while (siblingNames != null && siblingNames.Contains(newNamePotential))
      {
        next++;
        newNamePotential = prefix + next;
      }

      return newNamePotential;
    }

    /// <summary>
    /// Returns each repeated value once, in order of first appearance.
    /// </summary>
    internal static List<T> GetDuplicates<T>(IEnumerable<T> namesToCheck)
    {
      return namesToCheck
        .GroupBy(i => i)
        .Where(g => g.Count() > 1)
        .Select(g => g.Key)
        .ToList();
    }
  }
}
