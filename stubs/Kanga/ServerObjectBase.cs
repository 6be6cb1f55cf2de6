// Stands in for the backend SDK's server objects: a class maps server keys to its fields through
// AddMapping, is read from a server JSON document and written back with GenerateHashTable.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Kanga
{
    public abstract class ServerObjectBase
    {
        /// <summary>
        /// One server key and the field it fills. The upload flag marks the fields that are written
        /// back when GenerateHashTable is asked for the upload fields only.
        /// </summary>
        private class Mapping
        {
            public string key;
            public object target;
            public FieldInfo field;
            public bool upload;
        }

        [NonSerialized]
        private List<Mapping> m_mappings;

        protected abstract void AddMappings();

        /// <summary>
        /// The lambda names the field, e.g. () => levelId; its closure is the object that owns it.
        /// </summary>
        protected void AddMapping<T>(string key, Expression<Func<T>> property, bool upload = false)
        {
            MemberExpression member = (MemberExpression)property.Body;
            object target = ((ConstantExpression)member.Expression).Value;
            m_mappings.Add(new Mapping { key = key, target = target, field = (FieldInfo)member.Member, upload = upload });
        }

        private List<Mapping> GetMappings()
        {
            if (m_mappings == null)
            {
                m_mappings = new List<Mapping>();
                AddMappings();
            }
            return m_mappings;
        }

        public void ReadJson(string json)
        {
            ReadFrom(JsonNode.Parse(json).AsObject());
        }

        /// <summary>
        /// Fills the mapped fields from a document. A key the document lacks keeps the field's
        /// current value, so field initializers stay the defaults.
        /// </summary>
        public void ReadFrom(JsonObject data)
        {
            foreach (Mapping mapping in GetMappings())
            {
                JsonNode node;
                if (data.TryGetPropertyValue(mapping.key, out node))
                {
                    object current = mapping.field.GetValue(mapping.target);
                    mapping.field.SetValue(mapping.target, ReadValue(node, mapping.field.FieldType, current));
                }
            }
        }

        private static object ReadValue(JsonNode node, Type type, object current)
        {
            if (node == null)
            {
                return type.IsValueType ? current : null;
            }

            if (typeof(ServerObjectBase).IsAssignableFrom(type))
            {
                ServerObjectBase obj = (current as ServerObjectBase) ?? (ServerObjectBase)Activator.CreateInstance(type);
                obj.ReadFrom(node.AsObject());
                return obj;
            }

            if (type.IsArray && typeof(ServerObjectBase).IsAssignableFrom(type.GetElementType()))
            {
                JsonArray items = node.AsArray();
                Array array = Array.CreateInstance(type.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(ReadValue(items[i], type.GetElementType(), null), i);
                }
                return array;
            }

            // Numbers, bools, strings and arrays of them.
            return node.Deserialize(type);
        }

        /// <summary>
        /// The mapped fields as key/value pairs, nested objects as tables and arrays as lists. With
        /// uploadOnly, only the mappings added for upload are written.
        /// </summary>
        public Hashtable GenerateHashTable(bool uploadOnly)
        {
            Hashtable table = new Hashtable();
            foreach (Mapping mapping in GetMappings())
            {
                if (!uploadOnly || mapping.upload)
                {
                    table[mapping.key] = WriteValue(mapping.field.GetValue(mapping.target), uploadOnly);
                }
            }
            return table;
        }

        private static object WriteValue(object value, bool uploadOnly)
        {
            ServerObjectBase obj = value as ServerObjectBase;
            if (obj != null)
            {
                return obj.GenerateHashTable(uploadOnly);
            }

            Array array = value as Array;
            if (array != null)
            {
                ArrayList list = new ArrayList();
                foreach (object item in array)
                {
                    list.Add(WriteValue(item, uploadOnly));
                }
                return list;
            }

            return value;
        }
    }

    /// <summary>
    /// A server object stored as a document of its own, with the id the server gives it.
    /// </summary>
    public class ServerObjectDocument : ServerObjectBase
    {
        public string objectID;

        protected override void AddMappings()
        {
            AddMapping("id", () => objectID);
        }
    }
}
