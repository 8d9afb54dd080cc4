/*
 * Defines an internal exception hierarchy for license problems. The base type takes any message,
 * and three subclasses each supply a fixed message: one for a license file that could not be
 * parsed, one for an unsupported product element version and one for an invalid product element
 * signature. Callers can catch the base type to handle every case, or a subclass to handle one.
 * Each type also has a protected serialization constructor that only passes the stored data to its
 * base.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace IxbeLix.Repository
{
  /// <summary>
  /// Represents an license exception that is specific to an IxbeLix license file, as opposed to a License File Format Exception which indicates a problem reading the license file in general.
  /// </summary>
  internal class InvalidLicenseException : ApplicationException
  {
    public InvalidLicenseException(string message)
      : base(message)
    {
    }

    /// <summary>
    /// Hidden from IntelliSense and used when the exception is rebuilt from serialized data.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected InvalidLicenseException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }
  }

  /// <summary>
  /// Fixed message; adds no state of its own.
  /// </summary>
  internal class InvalidLicenseFileFormatException : InvalidLicenseException
  {
    public InvalidLicenseFileFormatException()
      : base("The license file format could not be parsed.")
    {
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    protected InvalidLicenseFileFormatException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }
  }

  internal class InvalidProductVersionException : InvalidLicenseException
  {
    public InvalidProductVersionException()
      : base("The product element's version is not supported.")
    {
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    protected InvalidProductVersionException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }
  }

  internal class InvalidProductSignatureException : InvalidLicenseException
  {
    public InvalidProductSignatureException()
      : base("The product element's signature is invalid.")
    {
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    protected InvalidProductSignatureException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }
  }
}
