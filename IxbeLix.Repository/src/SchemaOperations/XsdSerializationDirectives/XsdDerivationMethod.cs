/*
 * Bit flags for XSD derivation methods. Empty is 0, All is 0xff, and None is 0x100, a bit outside
 * All.
 */
using System;

namespace IxbeLix.Repository.SchemaOperations.XsdSerializationDirectives
{
    [Flags]
    internal enum XsdDerivationMethod
    {
        Empty,
        Substitution,
        Extension,
        Restriction=4,
        List=8,
        Union=16,
        All=0xff,
        None=0x100
    }
}
