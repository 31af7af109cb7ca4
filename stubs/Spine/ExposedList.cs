// Stand-in for the Spine runtime (not the runtime itself): a list whose backing array callers may read directly.
using System.Collections;
using System.Collections.Generic;

namespace Spine {
	public class ExposedList<T> : IEnumerable<T> {
		public T[] Items;
		public int Count;

		public ExposedList () : this(4) { }
		public ExposedList (int capacity) { Items = new T[capacity < 1 ? 1 : capacity]; }

		public void Add (T item) {
			if (Count == Items.Length) System.Array.Resize(ref Items, Items.Length * 2);
			Items[Count++] = item;
		}

		public void Clear () {
			System.Array.Clear(Items, 0, Count);
			Count = 0;
		}

		public IEnumerator<T> GetEnumerator () {
			for (int i = 0; i < Count; i++) yield return Items[i];
		}

		IEnumerator IEnumerable.GetEnumerator () { return GetEnumerator(); }
	}
}
