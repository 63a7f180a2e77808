/*
 * Declares a MonoBehaviour component that has no members of its own.
 */
using UnityEngine;

namespace Assets.Scripts.Utils
{
	public class IOSObjectDisabler : MonoBehaviour 
	{
	}
}
