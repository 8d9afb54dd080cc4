/*
 * Enumerable, countable collection whose members must derive from IInfo, with a GetMember lookup
 * that takes a predicate.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace IxbeLix.Repository.Infos
{
    internal interface IInfoCollection<TInterfaceName> : IEnumerable<TInterfaceName>, IEnumerable where TInterfaceName : IInfo
    {
        TInterfaceName GetMember(Func<TInterfaceName, bool> predicate);

        int Count { get; }
    }
}
