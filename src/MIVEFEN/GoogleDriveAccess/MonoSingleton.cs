namespace MIVEFEN.GoogleDriveAccess {
    using UnityEngine;

    /// <summary>
    /// Use this to create a singleton that has init, life cycle events that isn't attached to a specific game object in a scene.
    /// </summary>
    public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        /// <summary>
        /// Creates the instance lazily on first access. Once any instance has been destroyed, this
        /// returns null instead of recreating, because OnDestroy sets applicationIsQuitting.
        /// </summary>
        public static T Instance {
            get {
                // Unity's bool conversion treats a destroyed component as missing, not just a null
                // reference.
                if (!instance && !applicationIsQuitting)
                {
                    Create();
                }

                return instance;
            }
        }

        public static bool HasInstance()
        {
            return instance;
        }

        public static void Create()
        {
            if (instance)
            {
                return;
            }

            ConnectInstanceIfExists();

            if (instance)
            {
                return;
            }

            // The name is "." plus the type name, e.g. ".TSVManager", which is what
            // ConnectInstanceIfExists searches for.
            GameObject obj = new GameObject(GetObjectName());

            instance = obj.AddComponent<T>();
            // instance is assigned before Init, so Instance calls made during Init return this
            // object instead of creating a second one.
            instance.Init();

            //Keeps the object from being saved or unloaded as unused.
            obj.hideFlags = HideFlags.DontSave;
        }

        private static void ConnectInstanceIfExists()
        {
            //Sometimes the instance is null because the object was destroyed but we still have a GameObject of that name.
            //We should reconnect.
            GameObject obj = GameObject.Find(GetObjectName());
            if (obj)
            {
                instance = obj.GetComponent<T>();
            }
        }

        public void SetParent(Transform parent)
        {
            if (instance)
            {
                instance.transform.parent = parent;
            }
        }

        protected virtual void Init() { }

        private static string GetName()
        {
            return typeof(T).Name;
        }

        private static string GetObjectName()
        {
            return "." + GetName();
        }

        private static T instance;

        #region MonoBehaviour API
        protected static string GetTag()
        {
            return string.Format("[{0}] ", GetName());
        }

        private static bool applicationIsQuitting = false;

        private void OnDestroy()
        {
            OnDestroyInternal();
        }

        /// <summary>
        /// Any destruction of this singleton, not only at quit, blocks automatic creation for every
        /// later Instance access of this T.
        /// </summary>
        protected virtual void OnDestroyInternal()
        {
            applicationIsQuitting = true;
        }
        #endregion
    }
}
