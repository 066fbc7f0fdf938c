/*
 * 高速ベクター: RemoveAllElementsKeep empties it but keeps the storage, so a list refilled every
 * frame does not reallocate.
 */
using System.Collections;
using System.Collections.Generic;

namespace ext.util
{
	public class FastVector<T> : IEnumerable<T>
	{
		/// <summary>
		/// Backing array; slots from size_ onward may still hold old elements.
		/// </summary>
		private T[] elements_;

		private int size_;

		public FastVector(int capacity = 16)
		{
			// A capacity below 1 becomes 1, so the doubling in Add always grows the array.
			elements_ = new T[capacity < 1 ? 1 : capacity];
			size_ = 0;
		}

		public void Add(T o)
		{
			if (size_ == elements_.Length) {
				// Full storage doubles, for example from 16 to 32, and keeps the existing
				// elements.
				System.Array.Resize(ref elements_, elements_.Length * 2);
			}
			elements_[size_++] = o;
		}

		public void RemoveAllElementsKeep()
		{
			// Only the count is reset; old references stay in the array until they are
			// overwritten.
			size_ = 0;
		}

		public int Size()
		{
			return size_;
		}

		public T ElementAt(int index)
		{
			// Reads the backing array directly; only indexes below Size() hold current elements.
			return elements_[index];
		}

		public bool Contains(T o)
		{
			// Searches only the first size_ slots, so cleared elements are not found.
			return System.Array.IndexOf(elements_, o, 0, size_) >= 0;
		}

		public IEnumerator<T> GetEnumerator()
		{
			for (int i = 0; i < size_; i++) {
				yield return elements_[i];
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
