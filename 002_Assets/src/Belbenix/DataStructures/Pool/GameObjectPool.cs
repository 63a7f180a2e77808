/*
 * Pools GameObjects on top of TrackingPool. Items come from the given factory or, without one,
 * from instantiating the prefab inactive, and they are activated on fetch and deactivated on
 * release. The constructor fills the pool with initialCapacity items before it returns.
 */
namespace Belbenix.DataStructures.Pool
{
    using Resources = UnityEngine.Resources;
    using Object = UnityEngine.Object;
    using GameObject = UnityEngine.GameObject;

    public class GameObjectPool : TrackingPool<GameObject>
    {
        private GameObject prefab;

        public GameObjectPool(GameObject prefab, int initialCapacity, System.Func<GameObject> factoryFunction) : base()
        {
            this.prefab = prefab;

            // With a factory given, prefab is kept but never instantiated by this class.
            if (factoryFunction != null)
            {
                this.factoryFunction = factoryFunction;
            }
            else
            {
                this.factoryFunction = InstantiatePrefab;
            }

            this.OnRelease += ReleaseHandler;
            this.OnFetch += FetchHandler;

            FillWithItems(initialCapacity);
        }

        private GameObject InstantiatePrefab()
        {
            GameObject go = Object.Instantiate(prefab);
            go.SetActive(false);

            return go;
        }

        private static void FetchHandler(GameObject gameObject)
        {
            gameObject.SetActive(true);
        }

        private static void ReleaseHandler(GameObject gameObject)
        {
            gameObject.SetActive(false);
        }
    }
}
