/*
 * Debug-only attribute that can be put on a class many times, once per property it describes. Each
 * use records a name, a data type as text, interface and collection flags, a foreign-key action
 * string and comments.
 */
using System;

namespace IxbeLix.Repository.Infos
{
    [System.Diagnostics.Conditional("DEBUG")]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    sealed class Aspect_PropertyAttribute : Attribute
    {
        public string Name { get; set; }

        public string DataType { get; set; }

        public bool OnInterface { get; set; }

        public bool IsCollection { get; set; }

        public string AssignForeignKeyAction { get; set; }

        public string Comments { get; set; }
    }
}
