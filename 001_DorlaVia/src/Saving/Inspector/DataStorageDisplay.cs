/*
 * Serializable MonoBehaviour with no members, so it adds no behaviour.
 */
namespace DorlaVia.Saving.Inspector
{
	using UnityEngine;
	
	[System.Serializable]
	public class DataStorageDisplay:MonoBehaviour
	{	
	}
}
