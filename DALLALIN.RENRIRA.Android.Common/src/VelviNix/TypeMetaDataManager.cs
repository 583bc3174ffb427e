/*
 * Caches each type's public properties in a process-wide concurrent dictionary and returns them,
 * optionally minus properties whose names exactly match an ignore list.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;

namespace VelviNix
{
    static class TypeMetaDataManager
    {
        static ConcurrentDictionary<Type, PropertyInfo[]> cacheProperties = new ConcurrentDictionary<Type, PropertyInfo[]>();

        public static PropertyInfo[] GetPublicProperties(Type type, params string[] ignoreProperties)
        {
            PropertyInfo[] properties;
            if (cacheProperties.ContainsKey(type))
            {
                properties = cacheProperties[type];
            }
            else
            {
                properties = type.GetProperties();
                cacheProperties[type] = properties;
            }

            if (ignoreProperties != null && ignoreProperties.Length > 0)
            {
                var ignorePropertiesList = ignoreProperties.ToList();

                // Filtering builds a new array, so the cached one is never altered. Ignoring
                // "sign" drops only a property named exactly sign.
                properties = properties.Where(o => !ignorePropertiesList.Exists(p => p == o.Name)).ToArray();
            }

            return properties;
        }
    }
}
