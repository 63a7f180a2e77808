/*
 * Returns the first element that is a T or derives from it; returns null for a null array or no
 * match.
 */
namespace Assets.Scripts.Utils
{
    public class ParamUtils
    {
        public static T GetType<T>(object[] list) where T : class
        {
            if (list == null)
            {
                return null;
            }
            for (int i = 0; i < list.Length; ++i)
            {
                if (list[i] is T)
                {
                    return (T)list[i];
                }
            }

            return null;
        }
    }   
}
