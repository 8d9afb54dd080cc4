/*
 * Holds an application's Guid, namespace and array of library descriptors, and finds a library by
 * full name or by Guid. Adding or removing a library replaces the array with a new one instead of
 * changing it in place.
 */
namespace IxbeLix.Runtime.Scripting.Reflection
{
    using IxbeLix.Repository;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    [Obfuscation(ApplyToMembers = true)]
    internal sealed class RSApplicationInfo
    {
        private string _namespace;
        private RSLibraryInfo[] _libraries;

        public Guid Guid { get; set; }
        public bool Cached { get; internal set; }

        public string Namespace
        {
            get
            {
                // An unset namespace reads as an empty string, never null.
                return _namespace ?? string.Empty;
            }
            internal set
            {
                _namespace = value;
            }
        }

        public RSLibraryInfo[] GetLibraries()
        {
            // With no stored list a new empty array is returned; otherwise the stored array itself
            // is returned, so writes into it change this object's libraries.
            if (_libraries == null)
            {
                return new RSLibraryInfo[] { };
            }
            return _libraries;
        }

        public void SetLibraries(RSLibraryInfo[] libraries)
        {
            _libraries = libraries;
        }

        public void AddLibrary(RSLibraryInfo libraryInfo)
        {
            // Copying into a list and back means arrays handed out earlier keep their old
            // contents.
            var libraries = this.GetLibraries().ToList();
            libraries.Add(libraryInfo);
            _libraries = libraries.ToArray();
        }

        public void RemoveLibrary(RSLibraryInfo libraryInfo)
        {
            var libraries = this.GetLibraries().ToList();
            // List.Remove drops only the first element equal to the argument and does nothing when
            // none matches.
            libraries.Remove(libraryInfo);
            _libraries = libraries.ToArray();
        }

        public RSLibraryInfo GetLibraryInfo(string fullName)
        {
            if (_libraries != null)
            {
                foreach (var library in _libraries)
                {
                    // Names compare with ordinal, case-sensitive equality; the first match wins,
                    // and null means either no match or no stored list.
                    if (library.FullName == fullName)
                    {
                        return library;
                    }
                }
            }
            return null;
        }

        public RSLibraryInfo GetLibraryInfo(Guid guid)
        {
            if (_libraries != null)
            {
                foreach (var lib in _libraries)
                {
                    if (lib.Guid == guid)
                        return lib;
                }
            }
            return null;
        }
    }
}
