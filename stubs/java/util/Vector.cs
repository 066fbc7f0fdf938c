// Stand-in for the Java-style library layer (java.util.Vector): a growable list in the shape the game's files call.
using System;
using System.Collections;
using System.Collections.Generic;

namespace java.util
{
	public class Vector<T> : IEnumerable<T>
	{
		public List<T> List = new List<T>();

		public void Add(T o) { List.Add(o); }

		public bool Remove(T o) { return List.Remove(o); }

		public void RemoveElementAt(int index) { List.RemoveAt(index); }

		public void RemoveAllElements() { List.Clear(); }

		public void Clear() { List.Clear(); }

		public int Size() { return List.Count; }

		public bool IsEmpty() { return List.Count == 0; }

		public T ElementAt(int index) { return List[index]; }

		public T FirstElement() { return List[0]; }

		public T LastElement() { return List[List.Count - 1]; }

		public void InsertElementAt(T o, int index) { List.Insert(index, o); }

		public void SetElementAt(T o, int index) { List[index] = o; }

		public bool Contains(T o) { return List.Contains(o); }

		public int IndexOf(T o) { return List.IndexOf(o); }

		public T[] ToArray() { return List.ToArray(); }

		public IEnumerator<T> GetEnumerator() { return List.GetEnumerator(); }

		IEnumerator IEnumerable.GetEnumerator() { return List.GetEnumerator(); }
	}

	// The untyped Vector: elements are objects; callers cast each element they read.
	public class Vector : Vector<object>
	{
		// Counts the elements of type E that match the test.
		public int Count<E>(Func<E, bool> predicate)
		{
			int n = 0;
			foreach (object o in List) {
				if (predicate((E)o)) {
					n++;
				}
			}
			return n;
		}
	}
}
