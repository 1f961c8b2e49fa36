/*
 * Keyed store of named stat values that can be overwritten with Set or accumulated with Add, and
 * enumerated as key/value pairs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Filament.Debugging
{
    public sealed class ConsoleStats
    {
        private Dictionary<string, object> m_Values = new Dictionary<string, object>();

        public void Set(string inKey, object inValue)
        {
            m_Values[inKey] = inValue;
        }

        /// <summary>
        /// A missing key starts at zero, so Add("hits", 1) twice gives 2. An existing value must be
        /// a boxed int, or the cast throws.
        /// </summary>
        public void Add(string inKey, int inValue)
        {
            object v;
            if (!m_Values.TryGetValue(inKey, out v))
                v = 0;
            m_Values[inKey] = (int)v + inValue;
        }

        public void Add(string inKey, float inValue)
        {
            object v;
            if (!m_Values.TryGetValue(inKey, out v))
                v = 0f;
            m_Values[inKey] = (float)v + inValue;
        }

        public void Clear()
        {
            m_Values.Clear();
        }

        /// <summary>
        /// A public GetEnumerator is enough for foreach to run over the stats without the class
        /// implementing IEnumerable.
        /// </summary>
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return m_Values.GetEnumerator();
        }
    }
}
