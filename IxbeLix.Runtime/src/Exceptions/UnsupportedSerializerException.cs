using IxbeLix.Common.Exceptions;

namespace IxbeLix.Runtime.Exceptions;

/// <summary>
/// Exception thrown when serialization or deserialization is attempted with a serializer
/// that is not supported on the running version of .NET.
/// </summary>
public sealed class UnsupportedSerializerException : RuleException
{
    /// <summary>
    /// Initializes a new instance of the <see cref="UnsupportedSerializerException"/> class.
    /// </summary>
    /// <param name="isDeserializing"><c>true</c> if deserializing; <c>false</c> if serializing.</param>
    /// <param name="serializer">The name of the unsupported serializer.</param>
    public UnsupportedSerializerException(bool isDeserializing, string serializer) : base(GetMessage(isDeserializing, serializer))
    {
        IsDeserializing = isDeserializing;
        Serializer = serializer;
    }

    /// <summary>
    /// Gets a value indicating whether the operation was a deserialization.
    /// </summary>
    public bool IsDeserializing { get; }

    /// <summary>
    /// Gets the name of the unsupported serializer.
    /// </summary>
    public string Serializer { get; }

    /// <summary>
    /// The serializing message also points the user to the Schema Endpoint setting. The
    /// deserializing message stops after saying the state cannot be loaded.
    /// </summary>
    private static string GetMessage(bool deserializing, string serializer)
    {
        if (deserializing)
        {
            return $"The {serializer} serializer is not supported on this version of .NET, " +
                   "so this state cannot be loaded.";
        }

        return $"The {serializer} serializer is not supported on this version of .NET, " +
               "so this state cannot be output. " +
               "Please configure the Schema Endpoint to use XML or DataContract serializer instead.";
    }
}
