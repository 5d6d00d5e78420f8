/*
 * Shared base for the search builders and the property (de)serializer. It keeps the criteria list,
 * checks member paths by reflection, and turns property objects into flat dictionaries and back.
 * The dictionary keys join the type name, member names and nested type names with dots, the same
 * form the builders use for criterion keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Linq.Expressions;
using UnityEngine;

namespace ServerlessBackend.Search {
    [Serializable]
    public abstract class QueryBuilderBase<TProperties> where TProperties : new() {

        [SerializeField]
        protected List<CriterionBase<TProperties>> criteria = new List<CriterionBase<TProperties>>();

        /// <summary>
        /// Returns a copy, so callers cannot change the builder's list.
        /// </summary>
        public List<CriterionBase<TProperties>> Criteria {
            get {
                return new List<CriterionBase<TProperties>>(criteria);
            }
        }

        protected void ThrowException(string key) {
            throw new UnityException("Unable to add criterion. Field " + key + " not found.");
        }

        /// <summary>
        /// Walks a dotted member path one segment at a time through public instance fields and
        /// properties. When the path is used up, the type reached must be primitive, an enum or a
        /// string. Example: "Pos.X" on Props finds Pos, recurses on its type with "X", and ends
        /// with "" on the type of X.
        /// </summary>
        protected bool ValidValueType(string filter, object value, Type type) {
            if (string.IsNullOrEmpty(filter)) {
                return IsPrimitive(type);
            }

            List<string> parts = filter.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public);
            PropertyInfo[] properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public);

            FieldInfo field = fields.SingleOrDefault(t => t.Name == parts[0]);
            PropertyInfo prop = properties.SingleOrDefault(t => t.Name == parts[0]);

            if (field == null && prop == null) {
                return false;
            }

            parts.RemoveAt(0);
            string newAttr = string.Join(".", parts.ToArray());
            return ValidValueType(newAttr, value, field != null ? field.FieldType : prop.PropertyType);
        }

        internal virtual string Serialize() {
            return JSON.Serialize(this);
        }

        /// <summary>
        /// Removes the "Private" and "Public" keys from the caller's dictionary before filling a
        /// new instance. Keys that match no member are ignored, and a null dictionary yields a
        /// default instance.
        /// </summary>
        internal static TProperties FromDictionary(Dictionary<string, object> dict) {
            TProperties elm = new TProperties();

            if (dict == null)
                return elm;

            dict.Remove("Private");
            dict.Remove("Public");

            FromDictionary(elm, string.Empty, dict);

            return elm;
        }

        /// <summary>
        /// Copies the entries under the current prefix, then sets each matching primitive member
        /// and recurses into nested members whose keys exist.
        /// </summary>
        private static void FromDictionary(object obj, string prefix, Dictionary<string, object> dictionary) {
            Dictionary<string, object> newDict = new Dictionary<string, object>();

            foreach (var pair in dictionary) {
                if (pair.Key.StartsWith(prefix)) {
                    newDict.Add(pair.Key, pair.Value);
                }
            }

            // With no matching keys, the object is left exactly as it was.
            if (newDict.Count == 0)
                return;

            Type t = obj.GetType();
            FieldInfo[] fields = t.GetFields(BindingFlags.Instance | BindingFlags.Public);
            PropertyInfo[] properties = t.GetProperties(BindingFlags.Instance | BindingFlags.Public);

            // Matches ToDictionary's prefix, so a member's key is the parent prefix, the type
            // name, a dot and the member name.
            prefix = prefix + t.Name + ".";

            foreach (FieldInfo field in fields) {
                var key = prefix + field.Name;
                var type = field.FieldType;

                if (IsPrimitive(type) && newDict.ContainsKey(key)) {
                    object elmt = ConvertToType(newDict[key], type);

                    field.SetValue(obj, elmt);
                    newDict.Remove(key);
                } else if (!IsPrimitive(type) && newDict.Keys.Any(k => k.StartsWith(key + type.Name + "."))) {
                    // An existing nested instance is reused; otherwise one is created, which needs
                    // a parameterless constructor.
                    object member = field.GetValue(obj) ?? Activator.CreateInstance(type);
                    FromDictionary(member, key, newDict);
                    field.SetValue(obj, member);
                }
            }

            foreach (PropertyInfo prop in properties) {
                var key = prefix + prop.Name;
                var type = prop.PropertyType;

                if (IsPrimitive(type) && newDict.ContainsKey(key)) {
                    object elmt = ConvertToType(newDict[key], type);
                    prop.SetValue(obj, elmt, null);
                    newDict.Remove(key);
                } else if (!IsPrimitive(type) && newDict.Keys.Any(k => k.StartsWith(key + type.Name + "."))) {
                    object member = prop.GetValue(obj, null) ?? Activator.CreateInstance(type);
                    FromDictionary(member, key, newDict);
                    prop.SetValue(obj, member, null);
                }
            }
        }

        /// <summary>
        /// Lets a value that arrives as another numeric type, such as a long, fill an int field.
        /// Enums are rebuilt from their underlying number.
        /// </summary>
        private static object ConvertToType(object value, Type type) {
            if (type.IsEnum)
                return Enum.ToObject(type, value);
            return Convert.ChangeType(value, type);
        }

        /// <summary>
        /// Adds a "Type" key holding the full type name, which UserQueryBuilder's first criterion
        /// tests.
        /// </summary>
        internal static Dictionary<string, object> ToDictionary(TProperties obj) {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("Type", typeof(TProperties).FullName);
            ToDictionary(obj, string.Empty, dict);
            return dict;
        }

        /// <summary>
        /// Null members add no key. Primitive, enum and string values are stored under the prefix
        /// built so far; other objects recurse through their public fields and then their
        /// properties.
        /// </summary>
        private static void ToDictionary(object obj, string prefix, Dictionary<string, object> dictionary) {

            if (obj == null) {
                return;
            }

            Type t = obj.GetType();
            if (IsPrimitive(t)) {
                dictionary.Add(prefix, obj);
                return;
            }

            FieldInfo[] fields = t.GetFields(BindingFlags.Instance | BindingFlags.Public);
            PropertyInfo[] properties = t.GetProperties(BindingFlags.Instance | BindingFlags.Public);

            // Example: Props with field Level gives "Props.Level"; a Vec field Pos with field X
            // gives "Props.PosVec.X".
            prefix = prefix + t.Name + ".";

            foreach (FieldInfo field in fields) {
                object value = field.GetValue(obj);
                string attrName = prefix + field.Name;
                ToDictionary(value, attrName, dictionary);
            }

            foreach (PropertyInfo prop in properties) {
                object value = prop.GetValue(obj, null);
                string attrName = prefix + prop.Name;
                ToDictionary(value, attrName, dictionary);
            }
        }

        private static bool IsPrimitive(Type type) {
            return type.IsEnum || type.IsPrimitive || typeof(string) == type;
        }

        /// <summary>
        /// Turns a lambda such as p =&gt; p.Pos.X into "Pos.X". It strips a leading Convert( )
        /// wrapper, which appears when the member is converted to the value type, and then drops
        /// the parameter name.
        /// </summary>
        protected string ConvertExpressionToString<T1, T2>(Expression<Func<T1, T2>> expr) {
            if (expr == null)
                return null;

            string epress = expr.Body.ToString();
            string convert = "Convert";

            if (epress.StartsWith(convert))
                epress = epress.Substring(convert.Length).Trim('(', ')');

            // Remove key of the object
            List<string> lst = epress.Split('.').ToList();
            lst.RemoveAt(0);
            epress = string.Join(".", lst.ToArray());

            return epress;
        }

        /// <summary>
        /// Example: "Level" on type Props becomes "Props.Level", the key form ToDictionary writes.
        /// </summary>
        protected string AddTypeToExpressionString(string exprString, Type type) {
            return type.Name + "." + exprString;
        }
    }
}
