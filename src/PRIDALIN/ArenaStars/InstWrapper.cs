/*
 * A keyed collection that keeps instances both in insertion order (a list) and by a key taken from
 * each instance (a dictionary). Both stay in step on add and remove. An add with an existing key
 * either does nothing or, when asked, merges the new data into the stored instance through the
 * overwrite callback.
 */
using System.Collections.Generic;
using System;

using PRIDALIN;

namespace PRIDALIN.ArenaStars
{
	/////////////////////////////////////////////////////////////
	public class InstWrapper<K, T> 
	{
		List<T> _list;
		Dictionary<K, T> _map;
		
		Func<T, K> _getKeyFunc;
		Action<T, T> _overwriteFunc;
		
		public InstWrapper(T[] arr, Func<T, K> getKeyFunc, Action<T, T> overwriteFunc) 
		{
			_getKeyFunc = getKeyFunc;
			_overwriteFunc = overwriteFunc;
			
			// Every array element goes into the list, but for duplicate keys only the first one
			// enters the map, so NumElements then counts more than the map holds.
			_list = new List<T>(arr);
			
			_map = new Dictionary<K, T>();
			for (int i = 0; i < _list.Count; ++i) 
			{
				T inst = _list[i];

				K key = _getKeyFunc(inst);
				
				if (!_map.ContainsKey(key)) 
				{
					_map.Add(key, inst);
				}
			}
		}

		public T GetInst(K id)
		{
			// Returns default(T), e.g. null for classes, when the key is absent.
			T val = default(T);
			_map.TryGetValue(id, out val);
			return val;
		}

		public List<T> GetList()
		{
			// A copy, so callers cannot change the internal list.
			return new List<T>(_list);
		}
		
		public int NumElements()
		{
			return _list.Count;
		}
		
		/// <summary>
		/// New keys are appended to both collections. For an existing key the stored object is kept
		/// and, only if overwrite is true, updated in place through _overwriteFunc(old, new). The
		/// new object is never stored.
		/// </summary>
		public void AddInst(T inst, bool overwrite = false) 
		{
			K key = _getKeyFunc(inst);
			
			if (!_map.ContainsKey(key)) 
			{
				_map.Add(key, inst);
				_list.Add(inst);
			} 
			else 
			{
				if (overwrite == true)
				{
					T oldInst = _map[key];
					_overwriteFunc(oldInst, inst);
				}
			}
		}
		
		public void RemoveInst(T inst) 
		{
			K key = _getKeyFunc(inst);
			
			if (_map.ContainsKey(key))
			{
				_map.Remove(key);
				_list.Remove(inst);
			}
		}
		
		/// <summary>
		/// Removes the stored instance for the key, not an instance passed in by the caller.
		/// </summary>
		public bool RemoveByKey(K key) 
		{
			T inst;
			if (_map.TryGetValue(key, out inst)) 
			{
				_map.Remove(key);
				_list.Remove(inst);
				return true;
			}
			return false;
		}
		
		public bool TryGetValue(K key, out T val) 
		{
			return _map.TryGetValue(key, out val);
		}
		
		public bool ContainsKey(K key) 
		{
			return _map.ContainsKey(key);
		}

	}
}
