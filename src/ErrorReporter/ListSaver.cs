/*
 * Saves a List<T> to a file with BinaryFormatter and reads it back. Save replaces the file each
 * time. Load returns an empty list when the file does not exist. Otherwise Load deserializes
 * through AllowedTypesBinder, which rejects any type outside a fixed allow-list.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;

namespace ErrorReporter
{
    public static class ListSaver
    {
        public static void Save<T>(string location, List<T> list)
        {
            BinaryFormatter bf = new BinaryFormatter();
            // File.Create truncates an existing file, so the saved list replaces whatever was
            // stored there before.
            FileStream fs = File.Create(location);
            bf.Serialize(fs, list);
            fs.Close();
        }

        public static List<T> Load<T>(string location)
        {
            if (File.Exists(location))
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Binder = new AllowedTypesBinder(typeof(T));
                FileStream fs = File.Open(location, FileMode.Open);
                // Deserialize throws a SerializationException as soon as the stream names a type
                // that the binder rejects.
                List<T> list = (List<T>)bf.Deserialize(fs);
                fs.Close();

                return list;
            }

            return new List<T>();
        }

        sealed class AllowedTypesBinder : SerializationBinder
        {
            readonly Type _itemType;

            public AllowedTypesBinder(Type itemType)
            {
                _itemType = itemType;
            }

            /// <summary>
            /// Resolves the assembly-qualified name. It throws for a type that cannot be resolved
            /// or is not allowed, rather than returning null.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !IsAllowed(type))
                    throw new SerializationException("Type not allowed in cache: " + typeName);

                return type;
            }

            /// <summary>
            /// Arrays and List&lt;&gt; are judged by their element type. Otherwise it allows the
            /// item type, any type from the item type's assembly, primitives, enums, string,
            /// DateTime and TimeSpan. For example, List&lt;ErrorReport&gt; passes because
            /// ErrorReport is the item type.
            /// </summary>
            bool IsAllowed(Type type)
            {
                if (type.IsArray)
                    return IsAllowed(type.GetElementType());

                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                    return IsAllowed(type.GetGenericArguments()[0]);

                return type == _itemType
                    || type.Assembly == _itemType.Assembly
                    || type.IsPrimitive
                    || type.IsEnum
                    || type == typeof(string)
                    || type == typeof(DateTime)
                    || type == typeof(TimeSpan);
            }
        }
    }
}
