using System.Collections.Generic;

namespace Antlr.Runtime.Collections
{
    /// <summary>
    /// The top of the stack is the list's last element. Peek and Pop throw on an empty stack.
    /// </summary>
    class StackList : List<object>
    {
        public object Peek()
        {
            return this[this.Count - 1];
        }

        public object Pop()
        {
            var ret = this[this.Count - 1];
            this.RemoveAt(this.Count - 1);
            return ret;
        }

        public void Push(object item)
        {
            this.Add(item);
        }
    }
}
