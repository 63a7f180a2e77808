using UnityEngine;
using PathologicalGames;

// PLEASE NOTE: THIS IS A SIMPLE EXAMPLE ACTING AS MOCK LOADING AND UNLOADING
//              ASSETS.  THE TERM "ASSET LOADING" ONLY MEANS INSTANTIATING AN
//              ASSET PREFAB IN THIS CONTEXT.  ACTUAL GAMES WILL ALWAYS USE
// 	            THIRD PARTY LIBRARIES LIKE AssetBundleManager.COM OR LOADERBLAZER
//              THAT ARE CAPABLE OF DOWNLOADING AM ASSET AND INSTANTIATING THE
//              ASSET AS A PREFAB.  THIS SIMPLE EXAMPLE DOES THE LATTER.

public class InstanceHandlerDelegateExample : MonoBehaviour {
	// this must be an Awake so that the delegates can be overridden before spawnPools Awakens
	void Awake(){
		// These are registered on InstanceHandler itself, so every pool sends instantiation and
		// destruction through them, not just one pool.
		InstanceHandler.InstantiateDelegates += InstantiateDelegate;
		InstanceHandler.DestroyDelegates += DestroyDelegate;
	}

	void OnDestroy(){
		InstanceHandler.InstantiateDelegates -= InstantiateDelegate;
		InstanceHandler.DestroyDelegates -= DestroyDelegate;
	}

	/// <summary>
	/// Start runs after every Awake, so the "Shapes" pool must already be registered when the
	/// indexer looks it up.
	/// </summary>
	void Start(){
		// this function shows how to add a delegate that will only effect one pool
		PoolManager.Pools["Shapes"].instantiateDelegates += InstantiateDelegateForShapesPool;
	}



	// Executed instead of a straight-up Object instantiation
	public GameObject InstantiateDelegate(GameObject prefab, Vector3 pos, Quaternion rot){
		// A plain instantiate; an asset loader's call would go here.
		return Instantiate(prefab, pos, rot ) as GameObject;
	}
	

	// Executed instead of a straight-up Destroy.  GameObject should be ready for repool after this call.
	public void DestroyDelegate(GameObject instance){
		Destroy(instance);
	}

	// If you don't call InstanceHandler.DestroyInstance(GameObject instance) then 
	// you must reset the object to it's original state.  
	public GameObject InstantiateDelegateForShapesPool(GameObject prefab, Vector3 pos, Quaternion rot){
		return Instantiate(prefab, pos, rot) as GameObject;
	}
}
