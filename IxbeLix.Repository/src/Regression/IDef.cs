/*
 * A node in a tree of definitions. It has container and parent links, events for bubbled property
 * and collection changes, and a typed ancestor lookup.
 */
using System.Collections.Specialized;
using System.ComponentModel;

namespace IxbeLix.Repository.Regression
{
    public interface IDef : INotifyPropertyChanged
    {
        IDef Container { get; set; }

        IDef Parent { get; set; }

        event PropertyChangedEventHandler BubbledPropertyChanged;

        event NotifyCollectionChangedEventHandler BubbledCollectionChanged;

        T GetAncestor<T>() where T : class, IDef;
    }
}
