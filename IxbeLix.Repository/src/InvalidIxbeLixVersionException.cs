/*
 * Exception carrying the loaded feature version number, with a message built from a resource
 * format string filled with the repository version text.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace IxbeLix.Repository
{
  public class InvalidIxbeLixVersionException : ApplicationException
  {
    public int LoadedFeatureVersion { get; set; }

    /// <summary>
    /// Only the repository version goes into the message, while the loaded feature version is kept
    /// in the property alone.
    /// </summary>
    public InvalidIxbeLixVersionException(int loadedFeatureVersion, string repositoryVersion)
      : base(string.Format(Strings.Invalid_IxbeLixVersion_ErrorMessage, repositoryVersion))
    {
      LoadedFeatureVersion = loadedFeatureVersion;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    protected InvalidIxbeLixVersionException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }
  }
}
