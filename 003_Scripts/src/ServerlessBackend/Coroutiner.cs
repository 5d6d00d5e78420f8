using System;
using System.Collections;
using UnityEngine;

namespace ServerlessBackend
{
    /// <summary>
    /// Used to start the co-routine for the ServerlessBackend
    /// </summary>
    public class Coroutiner : MonoBehaviour
    {
        private static Coroutiner _instance;

        private static Coroutiner instance
        {
            get
            {
                // Unity's overloaded == also treats a destroyed host as null, so a fresh host is
                // created when the old one is gone.
                if (_instance == null)
                {
                    _instance = new GameObject().AddComponent<Coroutiner>();
                    
                    // Keeps the host across scene loads so that running coroutines are not stopped
                    // by a scene change.
                    DontDestroyOnLoad(_instance);
                }
                return _instance;
            }
        }

        public static void RunCoroutine(IEnumerator[] coroutines, Action callback = null)
        {
            instance.StartCoroutine(instance.DoCoroutineWork(coroutines, callback));
        }

        public static void RunCoroutine(IEnumerator coroutine, Action callback = null)
        {
            instance.StartCoroutine(instance.DoCoroutineWork(new IEnumerator[] {coroutine}, callback));
        }

        /// <summary>
        /// Runs the coroutine on the shared instance and waits until it has finished.
        /// </summary>
        /// <param name="coroutine">The coroutine to run in the background</param>
        /// <returns>An enumerator that completes once the coroutine has finished</returns>
        public static IEnumerator RunIEnumeratorCoroutine(IEnumerator coroutine)
        { 
            // The coroutine runs on the shared host, so it keeps running even if the caller's own
            // object is destroyed.
            yield return instance.StartCoroutine(coroutine);
        }

        /// <summary>
        /// Runs the routines one after another. The callback fires only after the last one
        /// finishes, or at once for an empty array.
        /// </summary>
        private IEnumerator DoCoroutineWork(IEnumerator[] coroutines, Action callback)
        {
            foreach (IEnumerator routine in coroutines)
            {
                yield return StartCoroutine(routine);
            }

            if (callback != null)
            {
                callback();
            }
        }
    }
}
