using System;
using System.Xml.Serialization;

namespace IxbeLix.Repository
{
  //This is used to manage the refactoring of expressions and such on renaming

  /// <summary>
  ///   Base class for args triggered by a refactoring operation
  /// </summary>
  [XmlTypeAttribute(Namespace = "http://schemas.example/XmlSchema/Schema")]
  internal abstract class RuleRefactorEventArgs : EventArgs
  {
    /// <summary>
    /// Refactory.TryChangeExpression switches on this value and casts the args to the matching
    /// subclass. The type returned here must therefore match the class.
    /// </summary>
    public abstract RuleRefactorType RefactorType { get; }
    /// <summary>
    /// This is a public field rather than a property, so that it can be passed by ref to name
    /// comparisons and upgrader callbacks.
    /// </summary>
    internal IxbeLix.Repository.Expressions.CultureState CultureState;

    protected RuleRefactorEventArgs()
    {
      // The culture is captured when the args are constructed, not when they are applied.
      CultureState = new Expressions.CultureState(System.Globalization.CultureInfo.CurrentCulture);
    } //RuleRefactorEventArgs
  } //RuleRefactorEventArgs
  /// <summary>
  ///   Param container for multi-name-change refactorings such as category and entity refactoring
  /// </summary>
  [XmlTypeAttribute(Namespace = "http://schemas.example/XmlSchema/Schema")]
  internal class RuleSetParameterNameRefactorEventArgs : DefNameRefactorEventArgs
  {
    /// <summary>
    /// define which rule set is changing
    /// </summary>
    public readonly RuleElements.RuleSetDef RuleSetDef;

    /// <summary>
    /// specific rule set parameter def that is changing
    /// </summary>
    /// <param name="ruleSetDef"></param>
    /// <param name="def"></param>
    /// <param name="newName"></param>
    public RuleSetParameterNameRefactorEventArgs(RuleElements.RuleSetDef ruleSetDef, RuleElements.RuleSetParameterDef def, string newName)
      : base(def, newName)
    {
      // The rule set is kept alongside the parameter def that the base class holds.
      RuleSetDef = ruleSetDef;
    } //RuleSetParameterNameRefactorEventArgs

    public override RuleRefactorType RefactorType
    {
      get
      {
        // This value is not one of the cases in Refactory.TryChangeExpression, so the expressions
        // are returned unchanged there.
        return RuleRefactorType.RuleSetParameterNameChanged;
      }
    }
  } //RuleSetParameterNameRefactorEventArgs

  /// <summary>
  ///   Param container for multi-name-change refactorings such as category and entity refactoring
  /// </summary>
  [XmlTypeAttribute(Namespace = "http://schemas.example/XmlSchema/Schema")]
  internal class RuleSetParametersRefactorEventArgs : RuleRefactorEventArgs
  {
    public readonly RuleElements.RuleSetDef RuleSetDef;

    public RuleSetParametersRefactorEventArgs(RuleElements.RuleSetDef def)
    {
      RuleSetDef = def;
    } //RuleSetParametersRefactorEventArgs

    public override RuleRefactorType RefactorType
    {
      get
      {
        // TryChangeExpression has no case for this type, so it reports no change.
        return RuleRefactorType.RuleSetParametersChanged;
      }
    }
  } //RuleSetParametersRefactorEventArgs

  /// <summary>
  ///   Param container for UDF argument name changes
  /// </summary>
  [XmlTypeAttribute(Namespace = "http://schemas.example/XmlSchema/Schema")]
  internal class UdfArgumentsRefactorEventArgs : RuleRefactorEventArgs
  {
    public readonly IxbeLix.Repository.UDFs.UdfDef Def;

    public UdfArgumentsRefactorEventArgs(IxbeLix.Repository.UDFs.UdfDef def)
    {
      Def = def;
    } //UdfArgumentsRefactorEventArgs

    public override RuleRefactorType RefactorType
    {
      get
      {
        // TryChangeExpression does not handle this type either.
        return RuleRefactorType.UdfArgumentsChanged;
      }
    }
  } //UdfArgumentsRefactorEventArgs

  /// <summary>
  ///   Param container for upgrader refactorings
  /// </summary>
  [XmlTypeAttribute(Namespace = "http://schemas.example/XmlSchema/Schema")]
  internal class UpgraderRefactorEventArgs : RuleRefactorEventArgs
  {
    public readonly UpgraderRefactorCallback Callback;

    public UpgraderRefactorEventArgs(UpgraderRefactorCallback callback)
    {
      // The callback receives the expression and the changed flag by ref, and performs the whole
      // rewrite itself.
      Callback = callback;
    } //UpgraderRefactorEventArgs

    public override RuleRefactorType RefactorType
    {
      get
      {
        return RuleRefactorType.Upgrader;
      }
    }
  } //UpgraderRefactorEventArgs
}
