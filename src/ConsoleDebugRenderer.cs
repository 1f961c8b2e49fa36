/*
 * Collects per-GameObject debug text during a frame and draws it as UI labels placed at each
 * object's screen position. Callers add text, values and colors through the public methods, which
 * merge into one Entry per GameObject. Render then copies every entry into a pooled Text instance
 * and hides the unused ones. Clear must run before a new round of additions, or entries keep
 * growing line by line. The pool of Text objects only ever grows.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Filament.Debugging
{
    public sealed class ConsoleDebugRenderer
    {
        private RectTransform m_Root;
        private Text m_TextPrefab;
        /// <summary>
        /// Pool of labels. Index 0 is the prefab itself, placed there by the constructor, so a
        /// single entry needs no instantiation.
        /// </summary>
        private Text[] m_TextObjects;
        
        /// <summary>
        /// Keyed by GameObject, so repeated calls for the same object add lines to one label rather
        /// than creating another.
        /// </summary>
        private Dictionary<GameObject, Entry> m_Entries = new Dictionary<GameObject, Entry>();
        
        internal ConsoleDebugRenderer(RectTransform inRoot, Text inTextPrefab)
        {
            m_Root = inRoot;
            m_TextPrefab = inTextPrefab;
            
            m_TextObjects = new []{m_TextPrefab};
            m_TextPrefab.gameObject.SetActive(false);
            m_TextPrefab.transform.SetParent(m_Root);
        }

        /// <summary>
        /// Grows the pool to exactly inNewCapacity by cloning the prefab and keeps the existing
        /// labels. A smaller or equal capacity leaves the pool as it is. New labels start inactive
        /// under m_Root until Render uses them.
        /// </summary>
        private void AllocateTextObjects(int inNewCapacity)
        {
            var oldSize = m_TextObjects.Length;
            if (oldSize >= inNewCapacity)
                return; // Nothing to do.
            
            System.Array.Resize(ref m_TextObjects, inNewCapacity);
            for (int i = oldSize; i < inNewCapacity; i++)
            {
                var newObj = Object.Instantiate(m_TextPrefab);
                newObj.gameObject.SetActive(false);
                newObj.transform.SetParent(m_Root, false);
                m_TextObjects[i] = newObj;
            }
        }
        
        /// <summary>
        /// Drops the entries only. Labels stay active with their old text until the next Render
        /// hides the surplus.
        /// </summary>
        internal void Clear()
        {
            m_Entries.Clear();
        }

        public void AddText(GameObject inGameObject, string inText)
        {
            if (!m_Entries.TryGetValue(inGameObject, out Entry entry))
            {
                entry = new Entry(inGameObject);
                m_Entries.Add(inGameObject, entry);
            }
            entry.AddText(inText);
        }
        
        public void AddText(GameObject inGameObject, string inText, params object[] inObjects)
        {
            AddText(inGameObject, string.Format(inText, inObjects));
        }
        
        /// <summary>
        /// Formats as key=value. For example, key "hp" and value 5 on an object named Enemy yields
        /// the label Enemy with hp=5 on the next line.
        /// </summary>
        public void AddValue(GameObject inGameObject, string inKey, object inValue)
        {
            AddText(inGameObject, "{0}={1}", inKey, inValue);
        }

        /// <summary>
        /// Creates the entry if it is missing, so an object that is only colored still shows its
        /// name.
        /// </summary>
        public void SetColor(GameObject inGameObject, Color inColor)
        {
            if (!m_Entries.TryGetValue(inGameObject, out Entry entry))
            {
                entry = new Entry(inGameObject);
                m_Entries.Add(inGameObject, entry);
            }
            entry.SetColor(inColor);
        }

        internal void Render()
        {
            if (m_Entries.Count > m_TextObjects.Length)
                AllocateTextObjects(m_Entries.Count);

            // i counts the labels used so far. After the loop it indexes the first spare label,
            // where hiding starts.
            int i = 0;
            var camera = Camera.main;
            foreach (var entry in m_Entries.Values)
            {
                var text = m_TextObjects[i];
                entry.CopyTo(text);
                
                // Converts the object's world position through Camera.main into screen pixels,
                // which become the label's position.
                var pos = RectTransformUtility.WorldToScreenPoint(camera, entry.GameObject.transform.position);
                
                text.gameObject.SetActive(true);
                text.transform.position = pos;

                ++i;
            }
            
            // Turn off any text there.
            for (; i < m_TextObjects.Length; i++)
            {
                m_TextObjects[i].text = string.Empty;
                m_TextObjects[i].gameObject.SetActive(false);
            }
        }

        private class Entry
        {
            public readonly GameObject GameObject;
            private StringBuilder m_StringBuilder;
            private Color m_Color = Color.white;

            /// <summary>
            /// The text always begins with the object's name, and AddText appends each further
            /// piece on its own line.
            /// </summary>
            public Entry(GameObject inObject)
            {
                GameObject = inObject;
                m_StringBuilder = new StringBuilder();
                m_StringBuilder.Append(inObject.name);
            }

            public void AddText(string inText)
            {
                m_StringBuilder.Append('\n').Append(inText);
            }

            public void SetColor(Color inColor)
            {
                m_Color = inColor;
            }

            public void CopyTo(Text inText)
            {
                inText.color = m_Color;
                inText.text = m_StringBuilder.ToString();
            }
        }
    }
}
