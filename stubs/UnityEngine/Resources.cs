// Stand-in for Unity's Resources: prefabs and data components from Resources/<path>.json, blank placeholders for art.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		static readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings
		{
			ContractResolver = new UnityFieldsResolver(),
			ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
			Converters = { new AssetReferenceConverter() },
		});

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
			if (File.Exists(file))
			{
				if (!cache.TryGetValue(path, out var prefab)) cache[path] = prefab = Build(JObject.Parse(File.ReadAllText(file)), null);
				var go = (GameObject)prefab;
				if (typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
				return systemTypeInstance.IsInstanceOfType(go) ? go : null;
			}
			// With no JSON file, any type other than Object or a component gets a blank object of
			// that type, cached by path and type; Unity returns null for a missing asset.
			if (systemTypeInstance == typeof(Object) || typeof(Component).IsAssignableFrom(systemTypeInstance)) return null;
			var key = path + "|" + systemTypeInstance.FullName;
			if (!cache.TryGetValue(key, out var placeholder))
			{
				var name = Path.GetFileName(path);
				placeholder = systemTypeInstance == typeof(GameObject) ? new GameObject(name, true) : Placeholder(systemTypeInstance);
				placeholder.name = name;
				cache[key] = placeholder;
			}
			return placeholder;
		}

		static Object Placeholder(Type type)
		{
			if (type == typeof(Sprite)) return Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
			if (type == typeof(Texture) || type == typeof(Texture2D)) return new Texture2D(1, 1);
			return (Object)Activator.CreateInstance(type, true);
		}

		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
		/// <summary>
		/// The asset is loaded before this returns, so the request is complete from the start;
		/// Unity loads it over later frames.
		/// </summary>
		public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest { asset = Load(path, type) }; }
		/// <summary>
		/// Nothing is unloaded in this stub; Unity frees assets that nothing references.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

		internal static void ClearCache() { cache.Clear(); }

		// One node of the prefab format: name, active, components (type + fields), children.
		static GameObject Build(JObject node, Transform parent)
		{
			var components = (JArray)node["components"] ?? new JArray();
			bool rect = components.Any(c => (string)c["type"] == typeof(RectTransform).FullName);
			var go = new GameObject((string)node["name"] ?? "GameObject", true, rect);
			if (node["active"] != null) go.activeSelfFlag = (bool)node["active"];
			if (node["tag"] != null) go.tag = (string)node["tag"];
			if (parent != null) go.transform.SetParent(parent, false);
			foreach (JObject c in components)
			{
				var type = FindType((string)c["type"]);
				if (type == null) { Debug.LogError("Resources: unknown component type " + c["type"]); continue; }
				var component = type == typeof(Transform) || type == typeof(RectTransform) ? go.transform : go.GetComponent(type) ?? go.AttachComponent(type);
				if (c["fields"] is JObject fields) Fill(component, fields);
			}
			if (node["children"] is JArray children)
				foreach (JObject child in children) Build(child, go.transform);
			return go;
		}

		static void Fill(Component component, JObject fields)
		{
			var serialized = Serialized.Fields(component.GetType());
			foreach (var p in fields.Properties())
			{
				var field = serialized.FirstOrDefault(f => f.Name == p.Name);
				if (field != null) { field.SetValue(component, p.Value.ToObject(field.FieldType, serializer)); continue; }
				var prop = component.GetType().GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public);
				if (prop != null && prop.CanWrite) prop.SetValue(component, p.Value.ToObject(prop.PropertyType, serializer));
				else Debug.LogWarning("Resources: " + component.GetType().Name + " has no serialized field " + p.Name);
			}
		}

		internal static Type FindType(string fullName)
		{
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				var t = asm.GetType(fullName);
				if (t != null) return t;
			}
			return null;
		}

		// Nested serializable classes are filled through the same fields Unity serializes.
		class UnityFieldsResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				if (objectType.IsPrimitive || objectType.Namespace == "UnityEngine" || objectType.Namespace?.StartsWith("System") == true)
					return base.GetSerializableMembers(objectType);
				return Serialized.Fields(objectType).Cast<MemberInfo>().ToList();
			}
			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				var p = base.CreateProperty(member, memberSerialization);
				p.Readable = p.Writable = true;
				p.Ignored = false;
				return p;
			}
		}

		// An Object-typed field given as a string is the Resources path of that asset.
		class AssetReferenceConverter : JsonConverter
		{
			public override bool CanConvert(Type objectType) { return typeof(Object).IsAssignableFrom(objectType); }
			public override bool CanWrite { get { return false; } }
			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				return reader.TokenType == JsonToken.String ? Load((string)reader.Value, objectType) : null;
			}
			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) { throw new NotSupportedException(); }
		}
	}
}
