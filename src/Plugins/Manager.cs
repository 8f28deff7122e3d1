/*
 * Creates one persistent plugin manager object and forwards its lifetime to DeepLinks, whose hooks
 * are empty.
 */
using UnityEngine;

namespace Plugins
{
    public class Manager : MonoBehaviour
    {
        static Manager m_Instance = null;
        #region Unity implementation

        public static void InitPlugins()
        {
            // Only the first call creates the object; DeepLinks.Init runs on every call.
            if (m_Instance == null)
            {
                GameObject go = new GameObject("PluginsManager");
                DontDestroyOnLoad(go);
                m_Instance = go.AddComponentIfMissing<Manager>();
            }

            DeepLinks.Init();
        }

        /// <summary>
        /// Runs when the persistent object is destroyed.
        /// </summary>
        void OnDestroy()
        {
            DeepLinks.Done();
        }
        #endregion // Unity implementation
    }

    public class DeepLinks
    {
        #region DeepLinks interface
        public static void Init()
        {
        }

        public static void Done()
        {
        }
        #endregion // DeepLinks interface
    }
}
