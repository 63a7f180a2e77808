/*
 * Extension on AppDomain that scans every type in every loaded assembly and returns those that
 * derive from the given type, directly or indirectly.
 */
using System.Collections.Generic;
using System.Linq;

public static class CardExtensions {
    public static System.Type[] GetAllDerivedTypes(this System.AppDomain aAppDomain, System.Type aType) {
        var result = new List<System.Type>();
        var assemblies = aAppDomain.GetAssemblies();
        foreach (var assembly in assemblies) {
            var types = assembly.GetTypes();
            foreach (var type in types) {
                // IsSubclassOf follows base classes only, so it excludes aType itself and any
                // class that only implements aType as an interface.
                if (type.IsSubclassOf(aType))
                    result.Add(type);
            }
        }
        return result.ToArray();
    }
}
