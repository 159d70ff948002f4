/*
 * Gives each MonoBehaviour type T one shared Instance: the first read, and any read while the
 * cached value compares equal to null, searches the scene with FindObjectOfType under a lock and
 * caches the result.
 */
using UnityEngine;

namespace DalvoMex.Utilities.Unity.Singleton
{
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T m_instance = null;
        /// <summary>
        /// Static fields belong to each closed generic type, so every T gets its own cache and
        /// lock.
        /// </summary>
        private static object m_lock = new object();

        protected Singleton() { }

        public static T Instance
        {
            get
            {
                lock (m_lock)
                {
                    if (m_instance == null)
                    {
                        m_instance = (T)FindObjectOfType(typeof(T));
                    }

                    return m_instance;
                }
            }
        }
    }
}
