/*
 * Copies objects by reflection. DeepCloneByEmit shares immutable-looking values, shallow-copies
 * arrays and other objects, then recursively clones each element or field that is not immutable. A
 * reference-keyed map returns the existing copy for an object met again, so shared references and
 * cycles survive. CopyFrom instead assigns public property values by name onto a target without
 * cloning them.
 */
using System.Reflection;

namespace DALLALIN.RENRIRA.Android.Common
{
    /// <summary>
    /// 对象复制：深拷贝（逐字段复制，保留循环引用）与同名属性复制
    /// </summary>
    public static class ObjectCopyUtil
    {
        /// <summary>
        /// MemberwiseClone is protected on object, so it is called through reflection to
        /// shallow-copy any type.
        /// </summary>
        private static readonly MethodInfo _memberwiseClone =
            typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// 深拷贝
        /// </summary>
        public static T DeepCloneByEmit<T>(this T obj)
        {
            // Keys are compared by reference, so two distinct objects that are Equal still get
            // separate copies.
            return (T)Clone(obj, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
        }

        private static object Clone(object obj, Dictionary<object, object> visited)
        {
            if (obj == null) return null;
            var type = obj.GetType();
            if (IsImmutable(type)) return obj;
            if (visited.TryGetValue(obj, out var done)) return done;

            if (type.IsArray)
            {
                var array = (Array)obj;
                var copyArray = (Array)array.Clone();
                // The copy is registered before its elements are cloned, so an element that points
                // back to the array gets this copy.
                visited[obj] = copyArray;
                if (!IsImmutable(type.GetElementType()))
                {
                    var index = new int[array.Rank];
                    for (int i = 0; i < array.Length; i++)
                    {
                        // Turns the flat index into one index per dimension, with the last
                        // dimension varying fastest; e.g. a 2×3 array at i = 4 gives [1,1].
                        var rest = i;
                        for (int d = array.Rank - 1; d >= 0; d--)
                        {
                            index[d] = array.GetLowerBound(d) + rest % array.GetLength(d);
                            rest /= array.GetLength(d);
                        }
                        copyArray.SetValue(Clone(array.GetValue(index), visited), index);
                    }
                }
                return copyArray;
            }

            var copy = _memberwiseClone.Invoke(obj, null);
            visited[obj] = copy;
            // GetFields with DeclaredOnly returns one type's fields, so walking the base types
            // reaches private fields of base classes.
            for (var t = type; t != null; t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Immutable fields already hold correct values from MemberwiseClone.
                    if (IsImmutable(field.FieldType)) continue;
                    field.SetValue(copy, Clone(field.GetValue(obj), visited));
                }
            }
            return copy;
        }

        private static bool IsImmutable(Type type)
        {
            // Strings, decimals, time values, Guids, delegates and reflection objects are shared,
            // not copied. A nullable type counts only when its underlying type does.
            return type.IsPrimitive || type.IsEnum || type.IsPointer || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Guid)
                || typeof(Delegate).IsAssignableFrom(type) || typeof(MemberInfo).IsAssignableFrom(type)
                || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>) && IsImmutable(Nullable.GetUnderlyingType(type)));
        }

        /// <summary>
        /// 把 source 的同名可读属性值复制到 target 的同名可写属性，返回 target
        /// </summary>
        public static TTarget CopyFrom<TSource, TTarget>(this TSource source, TTarget target)
        {
            if (source == null || target == null) return target;
            var targetProps = target.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(p => p.CanWrite && p.GetIndexParameters().Length == 0)
                .GroupBy(p => p.Name).ToDictionary(g => g.Key, g => g.First());
            foreach (var sp in source.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (!sp.CanRead || sp.GetIndexParameters().Length > 0) continue;
                // Copies only when the target has a writable property of the same name whose type
                // accepts the source type. Values are assigned, not cloned.
                if (targetProps.TryGetValue(sp.Name, out var tp) && tp.PropertyType.IsAssignableFrom(sp.PropertyType))
                {
                    tp.SetValue(target, sp.GetValue(source));
                }
            }
            return target;
        }

        /// <summary>
        /// 新建 TTarget 并复制 source 的同名属性
        /// </summary>
        public static TTarget CopyFrom<TSource, TTarget>(this TSource source) where TTarget : new()
        {
            return source.CopyFrom(new TTarget());
        }
    }
}
