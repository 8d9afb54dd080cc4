/*
 * A non-generic list that can move the item at an index up or down.
 */
using System.Collections;
using System.Collections.Generic;


namespace IxbeLix.Repository.Regression
{
    internal interface IMovableCollection : IList
    {
        void MoveItemUp(int index);
        void MoveItemDown(int index);
    }
}
