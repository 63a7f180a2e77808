using System;
using UnityEngine;

namespace DorlaVia.View.Window.Animation
{
    /// <summary>
    /// Lets the inspector unfold the asset that a field references (the window animation presets
    /// and tweens) and edit it in place. It only marks the field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public class ExpandableAttribute : PropertyAttribute
    {
    }
}
