using System;
using UnityEngine;

namespace DorlaVia.EditorUtils.EditorAttributes
{
    /// <summary>
    /// Shows a field in the inspector only while another field of the same object (a bool, or an
    /// enum holding EnumValue) allows it; otherwise the field is disabled, or hidden when
    /// HideInInspector is set. It only marks the field; the value is unaffected.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class ConditionalHideAttribute : PropertyAttribute
    {
        public readonly string ConditionalSourceField;
        public readonly int EnumValue;
        public readonly bool HideInInspector;

        public ConditionalHideAttribute(string conditionalSourceField)
        {
            ConditionalSourceField = conditionalSourceField;
            EnumValue = -1;
        }

        public ConditionalHideAttribute(string conditionalSourceField, int enumValue, bool hideInInspector)
        {
            ConditionalSourceField = conditionalSourceField;
            EnumValue = enumValue;
            HideInInspector = hideInInspector;
        }
    }
}
