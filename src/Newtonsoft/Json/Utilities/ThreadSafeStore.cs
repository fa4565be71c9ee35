/*
 * Caches values made by a creator function per key. Reads take no lock, and writes under the lock
 * swap in a copied dictionary holding the new entry.
 */
using System;
using System.Collections.Generic;

namespace Newtonsoft.Json.Utilities
{
  internal class ThreadSafeStore<TKey, TValue>
  {
    private Dictionary<TKey, TValue> _store;
    private readonly Func<TKey, TValue> _creator;
    private readonly object _lock = new object();

    public ThreadSafeStore(Func<TKey, TValue> creator)
    {
      if (creator == null)
        throw new ArgumentNullException(nameof (creator));
      this._creator = creator;
    }

    public TValue Get(TKey key)
    {
      if (this._store == null)
        return this.AddValue(key);
      TValue value;
      if (!this._store.TryGetValue(key, out value))
        return this.AddValue(key);
      return value;
    }

    private TValue AddValue(TKey key)
    {
      // The creator runs outside the lock, so two threads may both create a value for one key; the
      // first stored value wins and the later caller returns it.
      TValue value = this._creator.Invoke(key);
      lock (this._lock)
      {
        if (this._store == null)
        {
          this._store = new Dictionary<TKey, TValue>();
          this._store[key] = value;
        }
        else
        {
          TValue storedValue;
          if (this._store.TryGetValue(key, out storedValue))
            return storedValue;
          // The existing dictionary is not modified, so readers holding it keep a consistent view.
          Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>(this._store);
          dictionary[key] = value;
          this._store = dictionary;
        }
        return value;
      }
    }
  }
}
