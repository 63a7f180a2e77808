/*
 * Only carries an inspector flag, DisableInWebGL, defaulting to true.
 */
using UnityEngine;

namespace Assets.Scripts.Utils
{
    public class WebGLDisabler : MonoBehaviour
    {
        public bool DisableInWebGL = true;
    }
}
