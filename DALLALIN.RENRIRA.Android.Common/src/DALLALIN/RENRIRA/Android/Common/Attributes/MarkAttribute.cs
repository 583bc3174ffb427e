/*
 * Attaches a text mark to enum members, properties or classes. GetDescription looks up an enum
 * value's mark by reflection and falls back to the value's name.
 */
using System.Reflection;

namespace DALLALIN.RENRIRA.Android.Common.Attributes
{
    /// <summary>
    /// 枚举成员标记（描述/编码）
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class)]
    public class MarkAttribute : Attribute
    {
        public MarkAttribute(string description)
        {
            Description = description;
        }

        public string Description { get; }

        /// <summary>
        /// 取枚举值的标记，未标记时返回成员名
        /// </summary>
        public static string GetDescription(Enum value)
        {
            if (value == null) return string.Empty;
            var type = value.GetType();
            foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                // An enum's public static fields are its members. For several names sharing one
                // value, the first marked field found wins.
                if (Equals(field.GetValue(null), value) && field.GetCustomAttribute<MarkAttribute>() is MarkAttribute mark)
                    return mark.Description;
            }
            return value.ToString();
        }
    }
}
