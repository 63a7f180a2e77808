/*
 * ScriptableObject asset, created from the editor's asset menu, that holds a transition's
 * settings; at present these are only its direction.
 */
using UnityEngine;

namespace DorlaVia.View.Screen.ScreenTransition.transitions.Cube
{
    [CreateAssetMenu(fileName = "TransitionParams", menuName = "DorlaVia/Transitions/Transition Params")]
    public class TransitionParams : ScriptableObject
    {

        public enum AnimationDirection
        {
            Left, Right, Up, Down
        }

        public AnimationDirection Direction;
    }
}
