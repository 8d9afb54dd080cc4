/*
 * Defines the repository exception types on top of RuleException. One type carries an error code
 * and builds diagnostic text from the whole inner-exception chain. Another reports a collection of
 * validation errors with a count-based message. The coded exception keeps its code across the base
 * class's state round trip: GetState writes the code as its enum name, and LoadState parses it
 * back.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using IxbeLix.Common.DataStructures.Dictionary;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository.SchemaOperations;

namespace IxbeLix.Repository
{
  /// <summary>
  /// Exception class for RR problems.
  /// </summary>
  /// <remarks>Inherits from RuleException.</remarks>
  [Serializable]
  public class RuleRepositoryException : RuleException
  {
    /// <summary>
    /// Delegates with a null inner exception.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public RuleRepositoryException(string message)
      : this(message, null)
    {
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public RuleRepositoryException(string message, Exception inner)
      : base(message, inner)
    {
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    protected RuleRepositoryException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }
  }

  [Serializable]
  public class RuleRepositoryEnumCodeException : RuleRepositoryException
  {
    /// <summary>
    /// Set only by the coded constructors; the protected message-only constructor leaves it at the
    /// enum's default value.
    /// </summary>
    RuleRepositoryErrorCode _code;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public RuleRepositoryEnumCodeException(RuleRepositoryErrorCode RuleRepositoryErrorCode, string message)
      : this(RuleRepositoryErrorCode, message, null)
    {
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public RuleRepositoryEnumCodeException(RuleRepositoryErrorCode RuleRepositoryErrorCode, string message, Exception inner)
      : base(message, inner)
    {
      _code = RuleRepositoryErrorCode;
    }

    protected RuleRepositoryEnumCodeException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }

    public RuleRepositoryErrorCode Code
    {
      get { return _code; }
    }

    public string BaseMessage
    {
      get { return base.Message; }
    }

    /// <summary>
    /// Only for InternalError is the inner message appended, so base message "Save failed" with
    /// inner "disk full" yields "Save failed: disk full"; every other code returns the base message
    /// unchanged.
    /// </summary>
    public override string Message
    {
      get
      {
        if (Code == RuleRepositoryErrorCode.InternalError
            && InnerException != null)
          return base.Message + ": " + InnerException.Message;
        else
          return base.Message;
      }
    }

    /// <summary>
    /// For example, code X over an inner coded exception with code Y over an IOException gives "
    /// Code=X --&gt; msgY Code=Y --&gt; io (IOException)".
    /// </summary>
    public string CodeAndInnerDetails
    {
      get { return " Code=" + Code + InnerIfAny(this, string.Empty); }
    }

    /// <summary>
    /// Walks the inner chain recursively, appending one " --&gt; " segment per level until
    /// InnerException is null. For coded inners it uses BaseMessage rather than Message, so an
    /// InternalError does not repeat its inner message, which the next level adds anyway.
    /// </summary>
    static string InnerIfAny(Exception ex, string prior)
    {
      if (ex.InnerException != null)
      {
        string inner;
        if (ex.InnerException is RuleRepositoryEnumCodeException)
        {
          RuleRepositoryEnumCodeException re = (RuleRepositoryEnumCodeException)ex.InnerException;
          inner = re.BaseMessage + " Code=" + re.Code;
        }
        else
          inner = ex.InnerException.Message + " (" + ex.InnerException.GetType().Name + ")";

        prior += " --> " + inner;
        prior = InnerIfAny(ex.InnerException, prior);
      }

      return prior;
    }

    protected RuleRepositoryEnumCodeException(string message, Exception innerException)
      : base(message, innerException)
    {
    }

    /// <summary>
    /// The code is restored only when the state holds a "Code" key. Enum.Parse is case-sensitive
    /// here and throws on a name not in RuleRepositoryErrorCode.
    /// </summary>
    protected override void LoadState(SerializableDictionary<string, string> state)
    {
      base.LoadState(state);
      if (state.ContainsKey("Code"))
        _code = (RuleRepositoryErrorCode)Enum.Parse(typeof(RuleRepositoryErrorCode), state["Code"], false);
    }

    /// <summary>
    /// Stores the code as its enum name, the form LoadState parses back.
    /// </summary>
    protected override SerializableDictionary<string, string> GetState()
    {
      SerializableDictionary<string, string> state = base.GetState();

      state["Code"] = Code.ToString();

      return state;
    }
  }


  /// <summary>
  /// Exception thrown when rule application validation fails.
  /// </summary>
  public class ValidationFailureException : RuleRepositoryException
  {
    readonly RuleApplicationValidationErrorCollection _errors;

    /// <summary>
    /// The message is fixed from the error count at construction, so later changes to the
    /// collection do not update it.
    /// </summary>
    internal ValidationFailureException(RuleApplicationValidationErrorCollection errors)
      : base(CreateMessage(errors))
    {
      _errors = errors;
    }

    /// <summary>
    /// Gets the list of Validation errors. If no validation errors are present, the collection will be empty but not null.
    /// </summary>
    public RuleApplicationValidationErrorCollection Errors
    {
      get { return _errors; }
    }

    /// <summary>
    /// Three errors give "3 errors were found while validating the rule application."
    /// </summary>
    static string CreateMessage(RuleApplicationValidationErrorCollection errors)
    {
      return
        String.Format(
          "{0} error{1} were found while validating the rule application.",
          errors.Count, (errors.Count == 1 ? "" : "s"));
    }

    protected ValidationFailureException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }
  }
}
