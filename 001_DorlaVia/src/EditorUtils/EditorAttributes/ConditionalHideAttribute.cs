using System;
using UnityEngine;

namespace DorlaVia.EditorUtils.EditorAttributes
{
    /// <summary>
    /// Shows a field in the inspector only while another field of the same object (a bool, or an
    /// enum holding enumValue) allows it; otherwise the field is disabled, or hidden when
    /// hideInInspector is set. It only marks the field; the value is unaffected.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class ConditionalHideAttribute : PropertyAttribute
    {
        public ConditionalHideAttribute(string conditionalSourceField)
        {
        }

        public ConditionalHideAttribute(string conditionalSourceField, int enumValue, bool hideInInspector)
        {
        }
    }
}
