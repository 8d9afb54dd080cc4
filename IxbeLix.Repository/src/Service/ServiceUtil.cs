namespace IxbeLix.Repository.Service
{
    using System;
    using System.Reflection;

    /// <summary>
    /// Utilities for the IxbeLix Repository SOAP service.
    /// </summary>
    /// <remarks>
    /// These methods are not intended to be called by client code.
    /// </remarks>
	[Obfuscation( ApplyToMembers = true )]
	internal static class ServiceUtil
    {
        public const int Zero = 0;
        
        /// <summary>
        /// Converts a <see cref="System.Guid"/> to a GUID <see cref="string"/> with dashses.
        /// </summary>
        /// <param name="guid">The <see cref="System.Guid"/>.</param>
        /// <returns></returns>
	    public static string GuidToString(Guid guid)
        {
            // "D" gives 32 hex digits with dashes, e.g. 00000000-0000-0000-0000-000000000000.
            return guid.ToString("D");
        }

        /// <summary>
        /// Determines whether the <paramref name="result"/> is <c>null</c> or of type <see cref="DBNull"/>.
        /// </summary>
        /// <param name="result">The computation result.</param>
        /// <returns>
        /// 	<c>true</c> if the specified object is a <c>null</c> reference or <c>DBNull</c>; otherwise, <c>false</c>.
        /// </returns>
        /// <remarks>
        /// This consolidates two evaluations commonly performed on database computation results.
        /// </remarks>
        public static bool IsNullOrDbNull(object result)
        {
            return result == null || result == DBNull.Value;
        }

        /// <summary>
        /// Converts an object value to a <see cref="Guid"/>.
        /// </summary>
        /// <param name="value">An object representing a GUID.</param>
        /// <returns>A <see cref="Guid"/> object whose value is represented by the paramater.</returns>
        public static Guid ObjectToGuid(object value)
        {
            if (value is Guid)
                return ((Guid)value);
            // A byte array must hold exactly 16 bytes, or the Guid constructor throws.
            if (value is byte[])
                return new Guid((byte[])value);
            // Anything that is neither a Guid nor bytes is cast with as, so a non-string becomes
            // null and the constructor throws.
            return new Guid(value as string);
        }

        /// <summary>
        /// Convert a <see cref="System.Object"/> to a <see cref="string"/>.
        /// </summary>
        /// <param name="value">The <see cref="System.Object"/> to convert.</param>
        /// <returns>The converted <see cref="String"/> value, or <c>null</c> if the <paramref name="value"/> is <c>null</c> or of type <see cref="DBNull"/></returns>
        public static string? GetStringSafe(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return null;
            }

            #pragma warning disable CS8603
            return Convert.ToString(value);
            #pragma warning restore CS8603
        }

        /// <summary>
        /// First converts to <see cref="String"/> via <see cref="GetStringSafe(object)"/> and then trims string result for whitespace.
        /// </summary>
        /// <param name="value">The <see cref="System.Object"/> to convert.</param>
        /// <returns></returns>
        public static string? GetStringSafeWithTrim(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return null;
            }
            return Convert.ToString(value)!.Trim();
        }

        /// <summary>
        /// Converts an object to a nullable date time.
        /// </summary>
        /// <param name="value">Object to convert.</param>
        /// <returns></returns>
        public static DateTime? GetUtcDateTimeSafe(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return null;
            }

            DateTime? dateTime = Convert.ToDateTime(value);
            //We need to specify that this is UTC because DateTime.ToString() will date time with
            //Local or Unspecified as YYYY-MM-DDTHH:MM:SS.SSSZ where there should be a time zone at the
            //end (or assume Z), but we're not using proper time zones.
            dateTime = DateTime.SpecifyKind(dateTime.Value, DateTimeKind.Utc);
            return dateTime;
        }
        /// <summary>
        /// Converts an object to a <see cref="System.Nullable"/> Int32.
        /// </summary>
        /// <param name="value">Object to convert.</param>
        /// <returns></returns>

        public static int? GetInt32Safe(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return null;
            }
            // Convert.ToInt32 rounds fractional values and throws on overflow.
            return Convert.ToInt32(value);
        }
        /// <summary>
        /// Converts an object to a <see cref="System.Nullable"/> Int64.
        /// </summary>
        /// <param name="value">Object to convert.</param>
        /// <returns></returns>
        public static long? GetInt64Safe(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return null;
            }
            // An unboxing cast; it throws unless the value is a boxed long, e.g. an int fails.
            return (long)value;
        }

        /// <summary>
        /// Converts an object to a <see cref="System.Nullable"/> GUID.
        /// </summary>
        /// <param name="value">Object to convert.</param>
        /// <returns></returns>
        public static Guid? GetGuidSafe(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return null;
            }
            return ObjectToGuid(value);
        }

        /// <summary>
        /// Converts an object to a Boolean.
        /// </summary>
        /// <param name="value">Object to convert.</param>
        /// <returns></returns>
        public static bool GetBooleanSafe(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                // Null and DBNull both map to false, so a missing value cannot be told apart from
                // false.
                return false;
            }

            return Convert.ToBoolean(value);
        }
    }
}
