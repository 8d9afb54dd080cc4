/*
 * Debug-only attribute holding two free-form strings, a table name and an inherits value; it has
 * no behaviour of its own.
 */
using System;

namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Because of Conditional on DEBUG, uses of this attribute are left out of metadata when the
    /// using code is compiled without DEBUG.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    class Aspect_EntityConfigurationAttribute : Attribute
    {
        public string TableName { get; set; }

        public string Inherits { get; set; }
    }
}
