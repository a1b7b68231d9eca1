using System;
using System.Linq;
using System.Runtime.Serialization;

namespace SharedLib
{
    /// <summary>
    /// Lets the binary formatter create only the program's own types and the framework's data types: primitives, enums,
    /// strings, dates, ids, addresses, collections of allowed types and exceptions. Any other type in the data is refused.
    /// </summary>
    public sealed class AllowedTypesBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            var type = Type.GetType($"{typeName}, {assemblyName}");
            if (type == null || !IsAllowed(type))
            {
                throw new SerializationException($"The type {typeName} is not allowed in this data.");
            }

            return type;
        }

        private static bool IsAllowed(Type type)
        {
            if (type.IsArray)
            {
                return IsAllowed(type.GetElementType());
            }
            if (type.IsGenericType && !type.GetGenericArguments().All(IsAllowed))
            {
                return false;
            }

            return type.Assembly == typeof(AllowedTypesBinder).Assembly
                || type.IsPrimitive || type.IsEnum || Nullable.GetUnderlyingType(type) != null
                || type == typeof(object) || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
                || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Guid) || type == typeof(EventArgs)
                || type == typeof(System.Net.IPAddress) || type.FullName == "System.UnitySerializationHolder"
                || typeof(Exception).IsAssignableFrom(type)
                || type.Namespace == "System.Collections" || type.Namespace == "System.Collections.Generic" || type.Namespace == "System.Collections.ObjectModel";
        }
    }
}
