// Stand-in for the framework's Kanga server objects: JSON documents mapped onto fields by key, built by type key.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace Kanga
{
    /// <summary>
    /// A server object fills its fields from a JSON object through the key each AddMapping gives,
    /// not through the field names.
    /// </summary>
    [Serializable]
    public abstract class ServerObjectBase
    {
        [NonSerialized]
        private List<KeyValuePair<string, FieldInfo>> m_mappings;

        protected abstract void AddMappings();

        protected void AddMapping<T>(string serverKey, Expression<Func<T>> member)
        {
            Expression body = member.Body is UnaryExpression ? ((UnaryExpression)member.Body).Operand : member.Body;
            m_mappings.Add(new KeyValuePair<string, FieldInfo>(serverKey, (FieldInfo)((MemberExpression)body).Member));
        }

        /// <summary>
        /// Keys missing from the JSON, and nulls for value fields, leave the field as it was.
        /// </summary>
        internal void Fill(JObject json)
        {
            if (m_mappings == null)
            {
                m_mappings = new List<KeyValuePair<string, FieldInfo>>();
                AddMappings();
            }
            foreach (var mapping in m_mappings)
            {
                JToken token;
                if (json.TryGetValue(mapping.Key, out token))
                {
                    object value = ConvertToken(token, mapping.Value.FieldType);
                    if (value != null || !mapping.Value.FieldType.IsValueType)
                    {
                        mapping.Value.SetValue(this, value);
                    }
                }
            }
        }

        private static object ConvertToken(JToken token, Type type)
        {
            if (token.Type == JTokenType.Null)
            {
                return null;
            }
            if (typeof(ServerObjectBase).IsAssignableFrom(type))
            {
                var obj = (ServerObjectBase)Activator.CreateInstance(type);
                obj.Fill((JObject)token);
                return obj;
            }
            if (type.IsArray)
            {
                var items = (JArray)token;
                Type elementType = type.GetElementType();
                Array array = Array.CreateInstance(elementType, items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(ConvertToken(items[i], elementType), i);
                }
                return array;
            }
            return token.ToObject(type);
        }
    }

    /// <summary>
    /// A top-level server object: the reply names each one's type key and id.
    /// </summary>
    [Serializable]
    public class ServerObjectDocument : ServerObjectBase
    {
        public const string TYPE_KEY = "_type";
        public const string ID_KEY = "_id";

        public string documentType;
        public string documentId;

        protected override void AddMappings()
        {
            AddMapping(TYPE_KEY, () => documentType);
            AddMapping(ID_KEY, () => documentId);
        }
    }

    public static class ServerObjectFactory
    {
        private static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

        public static void RegisterType<T>(string typeKey) where T : ServerObjectBase, new()
        {
            s_types[typeKey] = typeof(T);
        }

        internal static ServerObjectBase Create(string typeKey, JObject json)
        {
            Type type;
            if (typeKey == null || !s_types.TryGetValue(typeKey, out type))
            {
                return null;
            }
            var obj = (ServerObjectBase)Activator.CreateInstance(type);
            obj.Fill(json);
            return obj;
        }
    }

    /// <summary>
    /// The objects of one reply (or of a cache search), by document id in reply order.
    /// </summary>
    public class ResponseObjectHandler
    {
        private readonly List<string> m_order = new List<string>();
        private readonly Dictionary<string, ServerObjectBase> m_hits = new Dictionary<string, ServerObjectBase>();

        internal void Add(string key, ServerObjectBase obj)
        {
            if (!m_hits.ContainsKey(key))
            {
                m_order.Add(key);
            }
            m_hits[key] = obj;
        }

        public string[] GetOrder()
        {
            return m_order.ToArray();
        }

        public T GetHit<T>(string key) where T : class
        {
            ServerObjectBase obj;
            return m_hits.TryGetValue(key, out obj) ? obj as T : null;
        }
    }
}
