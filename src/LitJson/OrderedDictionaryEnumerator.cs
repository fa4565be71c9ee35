/*
 * Adapts a generic enumerator over string-keyed JsonData pairs to the non-generic dictionary
 * enumerator interface, so the pairs can be walked as DictionaryEntry values. Every member
 * forwards to the single wrapped enumerator it holds, so moving through this object moves that
 * enumerator too.
 */
using System.Collections;
using System.Collections.Generic;
namespace LitJson {
    internal class OrderedDictionaryEnumerator : IDictionaryEnumerator, IEnumerator
    {
        IEnumerator<KeyValuePair<string, JsonData>> list_enumerator;


        public OrderedDictionaryEnumerator (IEnumerator<KeyValuePair<string, JsonData>> enumerator)
        {
            list_enumerator = enumerator;
        }

        #region IDictionaryEnumerator Interface

        public DictionaryEntry Entry
        {
            get {
                KeyValuePair<string, JsonData> curr = list_enumerator.Current;
                return new DictionaryEntry (curr.Key, curr.Value);
            }
        }

        public object Key
        {
            get { return list_enumerator.Current.Key; }
        }

        public object Value
        {
            get { return list_enumerator.Current.Value; }
        }
        #endregion

        #region IEnumerator Interface

        /// <summary>
        /// Current boxes a new DictionaryEntry built from the current pair, which is what
        /// non-generic dictionary enumeration expects.
        /// </summary>
        public object Current
        {
            get { return Entry; }
        }

        public bool MoveNext ()
        {
            return list_enumerator.MoveNext ();
        }

        public void Reset ()
        {
            // Reset is passed straight through, so whether it works depends on the wrapped
            // enumerator.
            list_enumerator.Reset ();
        }
        #endregion
    }
}
