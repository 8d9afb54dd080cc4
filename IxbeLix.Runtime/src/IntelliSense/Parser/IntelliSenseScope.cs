/*
 * Keeps a chain of name-to-value tables for IntelliSense parsing, where each scope owns one
 * dictionary and points to an optional parent. Lookups climb the chain and skip parents marked
 * invisible. Writes and removals touch only the scope's own dictionary, so a local entry shadows a
 * parent's entry of the same name.
 */
using System;
using System.Collections.Generic;
using Microsoft.Scripting;

namespace IxbeLix.Runtime.IntelliSense.Parser;

internal class IntelliSenseScope
{
    public IntelliSenseScope() : this(null, null) { }
    public IntelliSenseScope(Dictionary<SymbolId, object> dictionary) : this(null, dictionary) { }
    public IntelliSenseScope(IntelliSenseScope parent, Dictionary<SymbolId, object> dictionary) : this(parent, dictionary, true) { }
    public IntelliSenseScope(IntelliSenseScope parent) : this(parent, new Dictionary<SymbolId, object>(), true)
    {
    }

    public IntelliSenseScope(IntelliSenseScope parent, Dictionary<SymbolId, object> dictionary, bool isVisible)
    {
        _parent = parent;
        // A null dictionary becomes a fresh empty one, so _dict is never null. A dictionary that
        // is passed in is used as is, not copied.
        _dict = dictionary ?? new Dictionary<SymbolId, object>();
        _isVisible = isVisible;
    }

    public IntelliSenseScope Parent => _parent;

    public bool IsVisible => _isVisible;

    /// <summary>
    /// Lazy iterators over the live dictionary. Changing the scope while enumerating makes
    /// Dictionary throw.
    /// </summary>
    public IEnumerable<SymbolId> Keys
    {
        get
        {
            foreach (var name in _dict.Keys)
            {
                yield return name;
            }
        }
    }

    public IEnumerable<KeyValuePair<SymbolId, object>> Items
    {
        get
        {
            foreach (var item in _dict)
                yield return item;
        }
    }

    public bool TryGetName(SymbolId name, out object value)
    {
        if (_dict.TryGetValue(name, out value))
        {
            return true;
        }
        value = null;
        return false;
    }

    /// <summary>
    /// The starting scope is always searched, but ancestors are searched only when IsVisible. For
    /// example, a name held only by an invisible parent is missed, while the same name in a visible
    /// grandparent is found.
    /// </summary>
    public bool TryLookupName(SymbolId name, out object value)
    {
        IntelliSenseScope scope = this;
        do
        {
            if (scope == this || scope.IsVisible)
            {
                if (scope.TryGetName(name, out value))
                    return true;
            }
            scope = scope.Parent;
        } while (scope != null);
        value = null;
        return false;
    }

    public object LookupName(SymbolId name)
    {
        if (!TryLookupName(name, out object ret))
        {
            throw new Exception($"Missing {name}");
        }
        return ret;
    }

    public void SetName(SymbolId name, object value)
    {
        _dict[name] = value;
    }

    public void Clear()
    {
        // Removes keys from a copy of the key list, since removing while enumerating the
        // dictionary itself would throw.
        foreach (var key in new List<SymbolId>(_dict.Keys))
        {
            _ = _dict.Remove(key);
        }
    }

    public bool ContainsName(SymbolId name)
    {
        return TryLookupName(name, out _);
    }

    /// <summary>
    /// Only this scope's entry is removed. The result is false when the name is absent here, even
    /// if a parent holds it.
    /// </summary>
    public bool TryRemoveName(SymbolId name)
    {
        bool ret = false;
        if (_dict.TryGetValue(name, out _))
        {
            ret = _dict.Remove(name) || ret;
        }
        return ret;
    }

    /// <summary>
    /// Returns the live dictionary, so edits made through it change the scope.
    /// </summary>
    public Dictionary<SymbolId, object> Dict => _dict;

    private readonly IntelliSenseScope _parent;
    private Dictionary<SymbolId, object> _dict;
    private bool _isVisible;
}
