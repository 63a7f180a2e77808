using UnityEngine;

namespace DorlaVia.ExtensionMethods
{
    public static class MonoBehaviourTransformExtension
    {
        /// <summary>
        /// Gets the component of Type T from the specified child object. If no component of Type T is found, one is added and the newlyAdded flag out variable is set to true.
        /// </summary>
        public static  T GetOrAddComponent<T>(this Component child, out bool newlyAdded) where T : Component
        {
            // Assigned before the check because an out parameter must be set on every path. It
            // becomes true only when AddComponent ran.
            T result = child.GetComponent<T>();
            newlyAdded = false;
            if (result == null){
                result = child.gameObject.AddComponent<T>();
                newlyAdded = true;
            }
            return result;
        }

        /// <summary>
        /// Gets the component of Type type from the specified child object. 
        /// If no component of Type type is found, one is added.
        /// </summary>
        public static  Component GetOrAddComponent( this Component child, System.Type type )
        {
            // result is typed Component, so == uses Unity's comparison, and a destroyed component
            // counts as missing.
            Component result = child.GetComponent( type );
            if (result == null) 
            {
                result = child.gameObject.AddComponent( type );
            }
            return result;
        }


        /// <summary>
        /// Gets the component of Type T from the specified child object. If no component of Type T is found, one is added.
        /// </summary>
        public static  T GetOrAddComponent<T>(this Component child) where T : Component
        {
            T result = child.GetComponent<T>();
            if (result == null){
                result = child.gameObject.AddComponent<T>();
            }
            return result;
        }


        /// <summary>
        /// Gets the component of BaseT derived type T from the specified child object. If no component of BaseT derived type T is found, the derived type T is added and returned.
        /// </summary>
        public static BaseT GetOrAddComponent<BaseT,T>(this Component child) where BaseT : class where T : Component, BaseT
        {
            // GetComponent searches for BaseT, so any existing component matching BaseT is
            // returned even if it is not a T. T is added only when none is found.
            BaseT result = child.GetComponent<BaseT>();
            if (result == null){
                // T derives from BaseT, so the as-cast cannot turn a non-null T into null.
                result = child.gameObject.AddComponent<T>() as BaseT;
            }
            return result;
        }


        /// <summary>
        /// Returns the full path to the given component as a single string e.g. "/Group Name/Sub Group Name/Component Name".
        /// </summary>
        public static string GetPath(this Component component){
            return GetFullPath(component.transform);
        }

        /// <summary>
        /// Recursion goes through GetPath on the parent, which comes back to this overload once per
        /// ancestor. A root "Level" with a child "Player" gives "/Level/Player". No type name is
        /// appended for a Transform.
        /// </summary>
        public static string GetFullPath(this Transform current)
        {
            if(current.parent == null)
                return "/" + current.name;
            return GetPath(current.parent) + "/" + current.name;
        }

        /// <summary>
        /// Returns the full path to the given component's object followed by the component's type name as a single string e.g. "/Group Name/Sub Group Name/Object Name/Component Type".
        /// </summary>
        public static string GetFullPath(this Component component){
            // ToString gives the namespace-qualified type name, e.g.
            // "/Level/Player/UnityEngine.BoxCollider".
            return GetFullPath(component.transform) + "/" + component.GetType().ToString();
        }
    }
}
