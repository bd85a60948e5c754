// Stand-in for UnityEngine.JsonUtility (ToJson with the rules of Unity's serializer).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Unity's JsonUtility also has ToJson with a pretty-print flag, FromJson and
    /// FromJsonOverwrite; this stub only writes compact JSON.
    /// </summary>
    public static class JsonUtility
    {
        /// <summary>
        /// The object's serialized fields as JSON: public or [SerializeField] fields that are not static,
        /// const, readonly or [NonSerialized], base class fields first. Numbers, bools, strings, enums (as
        /// numbers), arrays and lists, [Serializable] classes and structs nest; other fields are left out.
        /// </summary>
        public static string ToJson(object obj)
        {
            if (obj == null)
            {
                return "";
            }
            StringBuilder json = new StringBuilder();
            WriteObject(json, obj);
            return json.ToString();
        }

        static void WriteObject(StringBuilder json, object obj)
        {
            json.Append('{');
            bool first = true;
            foreach (FieldInfo field in SerializedFields(obj.GetType()))
            {
                if (!IsSupported(field.FieldType))
                {
                    continue;
                }
                if (!first)
                {
                    json.Append(',');
                }
                first = false;
                WriteString(json, field.Name);
                json.Append(':');
                WriteValue(json, field.FieldType, field.GetValue(obj));
            }
            json.Append('}');
        }

        static List<FieldInfo> SerializedFields(Type type)
        {
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            List<FieldInfo> fields = new List<FieldInfo>();
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (Type t in chain)
            {
                foreach (FieldInfo field in t.GetFields(flags))
                {
                    bool marked = field.IsPublic || field.IsDefined(typeof(SerializeField), false);
                    if (marked && !field.IsInitOnly && !field.IsNotSerialized)
                    {
                        fields.Add(field);
                    }
                }
            }
            return fields;
        }

        static bool IsSupported(Type type)
        {
            if (type.IsPrimitive || type == typeof(string) || type.IsEnum)
            {
                return true;
            }
            Type element = ElementType(type);
            if (element != null)
            {
                return ElementType(element) == null && IsSupported(element);
            }
            if (type.Namespace == "UnityEngine" && type.IsValueType)
            {
                return true;
            }
            // Unity writes a field that refers to a UnityEngine.Object as an object holding its
            // instanceID. Here such a field is written only if its type is [Serializable];
            // otherwise it is left out.
            return type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type);
        }

        static Type ElementType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetElementType();
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return type.GetGenericArguments()[0];
            }
            return null;
        }

        static void WriteValue(StringBuilder json, Type type, object value)
        {
            if (type == typeof(string))
            {
                WriteString(json, (string)value ?? "");
            }
            else if (type == typeof(bool))
            {
                json.Append((bool)value ? "true" : "false");
            }
            else if (type == typeof(float))
            {
                WriteNumber(json, ((float)value).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (type == typeof(double))
            {
                WriteNumber(json, ((double)value).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (type.IsEnum)
            {
                json.Append(Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
            }
            else if (type.IsPrimitive)
            {
                json.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            else if (ElementType(type) != null)
            {
                Type element = ElementType(type);
                json.Append('[');
                if (value != null)
                {
                    bool first = true;
                    foreach (object item in (IEnumerable)value)
                    {
                        if (!first)
                        {
                            json.Append(',');
                        }
                        first = false;
                        WriteValue(json, element, item);
                    }
                }
                json.Append(']');
            }
            else
            {
                // Like Unity, a missing nested object is written as a default one.
                if (value == null)
                {
                    value = type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : null;
                }
                if (value == null)
                {
                    json.Append("{}");
                }
                else
                {
                    // Unity stops nesting serialized objects at a depth of 10 and logs a warning;
                    // this stub sets no depth limit.
                    WriteObject(json, value);
                }
            }
        }

        // Whole numbers keep a ".0", as Unity writes them.
        static void WriteNumber(StringBuilder json, string text)
        {
            bool digitsOnly = true;
            foreach (char c in text)
            {
                if (!char.IsDigit(c) && c != '-')
                {
                    digitsOnly = false;
                }
            }
            json.Append(digitsOnly ? text + ".0" : text);
        }

        static void WriteString(StringBuilder json, string s)
        {
            json.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': json.Append("\\\""); break;
                    case '\\': json.Append("\\\\"); break;
                    case '\n': json.Append("\\n"); break;
                    case '\r': json.Append("\\r"); break;
                    case '\t': json.Append("\\t"); break;
                    case '\b': json.Append("\\b"); break;
                    case '\f': json.Append("\\f"); break;
                    default:
                        if (c < ' ')
                        {
                            json.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            json.Append(c);
                        }
                        break;
                }
            }
            json.Append('"');
        }
    }
}
