/*
 * Declares the list-style operations scripts can call on a collection, marked with a TypeSurrogate
 * attribute naming IList. Besides insert and remove by index, it offers stack-style Push and Pop
 * and queue-style Enqueue and Dequeue.
 */
using System.Collections;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Runtime.Engine;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Scripting.IntelliSense.Reflection;

namespace IxbeLix.Runtime.Scripting
{
	[Obfuscation]
	[TypeSurrogate(typeof(IList))]
	internal interface ICollectionMetaObject
	{
		void Add(dynamic item);
		void Insert(int index, dynamic item);
		void RemoveAt(int index);
		void Clear();
		void AddRange(IEnumerable items);
		void InsertRange(int index, object[] items);
		void RemoveRange(int index, int count);
		void Push(dynamic item);
		dynamic Pop();
		void Enqueue(dynamic item);
		dynamic Dequeue();
	}
}
