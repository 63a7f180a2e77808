using UnityEngine;

namespace DorlaVia.DataStructures.MinMax
{
    /// <summary>
    /// Marks a MinMaxPair field with the limits the inspector lets its Min and Max take. It only
    /// marks the field.
    /// </summary>
    public class MinMaxAttribute : PropertyAttribute
    {
        public MinMaxAttribute(float minLimit, float maxLimit)
        {
        }
    }
}
