/*
 * Before the first scene loads, instantiates every GameObject under the Resources "Singletons/"
 * path, passes each copy to every Singleton component on it through SetInstance, restores the
 * prefab's name (dropping Instantiate's suffix), and keeps the copy across scene loads.
 */
using UnityEngine;

namespace TaldeTec
{
    public abstract class Singleton : MonoBehaviour
    {
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void CreateInstances()
        {
            GameObject[] potentialSingletons = Resources.LoadAll<GameObject>("Singletons/");
            foreach (GameObject singleton in potentialSingletons)
            {
                if (singleton == null) continue;

                GameObject objRef = Instantiate(singleton);
                Singleton[] singletons = objRef.GetComponents<Singleton>();
                foreach (var single in singletons)
                    single.SetInstance(objRef);
                objRef.name = singleton.name;

                DontDestroyOnLoad(objRef);
            }
        }
        /// <summary>
        /// Receives the persistent instantiated copy, not the loaded prefab.
        /// </summary>
        protected abstract void SetInstance(GameObject gameObject);
    }
}
