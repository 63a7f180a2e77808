using System;
using UnityEngine;

namespace DorlaVia.EditorUtils.EditorAttributes
{
    /// <summary>
    /// Shows a serialized field in the inspector without letting it be edited. It only marks the
    /// field; the value is unaffected.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public class DisableInInspectorAttribute : PropertyAttribute
    {
    }
}
