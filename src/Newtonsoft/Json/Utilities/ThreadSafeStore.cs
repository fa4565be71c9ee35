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
      TValue obj;
      if (!this._store.TryGetValue(key, out obj))
        return this.AddValue(key);
      return obj;
    }

    private TValue AddValue(TKey key)
    {
      // The creator runs outside the lock, so it can run more than once for the same key. The
      // first value stored wins and later results are dropped.
      TValue obj1 = this._creator.Invoke(key);
      lock (this._lock)
      {
        if (this._store == null)
        {
          this._store = new Dictionary<TKey, TValue>();
          this._store[key] = obj1;
        }
        else
        {
          TValue obj2;
          if (this._store.TryGetValue(key, out obj2))
            return obj2;
          // Writers copy the dictionary and swap the reference, so Get can read without the lock
          // and never sees a dictionary being changed.
          Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>((IDictionary<TKey, TValue>) this._store);
          dictionary[key] = obj1;
          this._store = dictionary;
        }
        return obj1;
      }
    }
  }
}
