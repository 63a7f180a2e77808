using System;

namespace DorlaVia.EditorUtils.EditorAttributes
{
    /// <summary>
    /// Shows a method without parameters as a button in the inspector, so it can be run from the
    /// editor. It only marks the method.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public class ShowAsButtonAttribute : Attribute
    {
    }
}
