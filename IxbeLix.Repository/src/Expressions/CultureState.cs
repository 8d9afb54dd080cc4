using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.Expressions
{
  /// <summary>
  /// For the internal use of the <see cref="ExpressionParser"/> class.
  /// </summary>
  /// <remarks>This type is not designed for general use.</remarks>
  [Serializable]
  [EditorBrowsable(EditorBrowsableState.Never)]
  [Obfuscation(Exclude = true)]
  public struct CultureState : ISerializable
  {
    /// <summary>
    /// For the internal use of the <see cref="ExpressionParser"/> class.
    /// </summary>
    /// <remarks>This property is not designed for general use.</remarks>
    [Obfuscation(Exclude = true)]
    public readonly SeparatorState SeparatorState;

    /// <summary>
    /// For the internal use of the <see cref="ExpressionParser"/> class.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public readonly IFormatProvider FormatProvider;

    /// <summary>
    /// For the internal use of the <see cref="ExpressionParser"/> class.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public readonly int LCID;

    /// <summary>
    /// For the internal use of the <see cref="ExpressionParser"/> class.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public readonly bool IsInvariant;

    /// <summary>
    /// Uses the provided <see cref="CultureInfo"/> object for both culture information 
    /// and separator information.
    /// </summary>
    /// <param name="cultureInfo"></param>
    public CultureState(CultureInfo cultureInfo)
    {
      SeparatorState = new SeparatorState(cultureInfo);
      FormatProvider = cultureInfo;
      LCID = cultureInfo.LCID;
      // All fields derive from one culture; only LCID is serialized and the rest is rebuilt from
      // it.
      IsInvariant = cultureInfo.IsInvariantCulture();
    }

    #region ISerializable Members

    private static class SerializationKeys
    {
      public static readonly SerializationInfoKey<int> LCID = new SerializationInfoKey<int>("LCID");
    }

    /// <summary>
    /// This constructor is primarily used for deserialization.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "Does not apply to structs.")]
    public CultureState(SerializationInfo info, StreamingContext context)
    {
      // useUserOverride false rebuilds the stock culture, so user settings on the deserializing
      // machine do not change separators.
      CultureInfo cultureInfo = new CultureInfo(SerializationKeys.LCID.GetValue(info), false);
      SeparatorState = new SeparatorState(cultureInfo);
      FormatProvider = cultureInfo;
      LCID = cultureInfo.LCID;
      IsInvariant = cultureInfo.IsInvariantCulture();
    }

    /// <summary>
    /// Serializes the object into the provided <see cref="SerializationInfo"/>, including the 
    /// <see cref="LCID"/> property.
    /// </summary>
    /// <param name="info">The <see cref="SerializationInfo"/> object to serialized.</param>
    /// <param name="context">The streaming context to be used.</param>
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      SerializationKeys.LCID.AddValue(info, LCID);
    }

    #endregion

    /// <summary>
    /// Returns a formatted string containing the <see cref="LCID"/>
    /// and the <see cref="SeparatorState"/>.
    /// </summary>
    public override string ToString()
    {
      return string.Format("LCID = {0}, ({1})", LCID, SeparatorState);
    }

    /// <summary>
    /// Convenience method to retrieve a <see cref="CultureState"/> that
    /// reflects the <see cref="CultureInfo.InvariantCulture"/>.
    /// </summary>
    public static CultureState Invariant = new CultureState(CultureInfo.InvariantCulture);
  }
}
