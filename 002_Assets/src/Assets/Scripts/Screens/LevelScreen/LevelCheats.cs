/*
 * MonoBehaviour that declares no fields or methods of its own.
 */
using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen
{
    public class LevelCheats : MonoBehaviour
    {
    }
}
