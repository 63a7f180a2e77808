/*
 * MonoBehaviour with one get-only PlayfabID string property and nothing else.
 */
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace DorlaVia.Server.Playfab
{
	public class IPlayfabID : MonoBehaviour
	{
		public string PlayfabID {get;}
	}
}
