// Stand-in for Unity's PlayerPrefs: typed keys kept in PlayerPrefs.json in Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> ints = new Dictionary<string, int>();
			public Dictionary<string, float> floats = new Dictionary<string, float>();
			public Dictionary<string, string> strings = new Dictionary<string, string>();
		}

		static Store store;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Store Current
		{
			get
			{
				var path = FilePath;
				if (store == null || loadedFrom != path)
				{
					store = File.Exists(path) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(path)) ?? new Store() : new Store();
					loadedFrom = path;
				}
				return store;
			}
		}

		static void Remove(string key) { var s = Current; s.ints.Remove(key); s.floats.Remove(key); s.strings.Remove(key); }

		/// <summary>
		/// Each setter writes the JSON file at once. Unity keeps changes in memory and writes them
		/// on Save or at quit.
		/// </summary>
		public static void SetInt(string key, int value) { Remove(key); Current.ints[key] = value; Save(); }
		public static void SetFloat(string key, float value) { Remove(key); Current.floats[key] = value; Save(); }
		public static void SetString(string key, string value) { Remove(key); Current.strings[key] = value; Save(); }
		public static int GetInt(string key, int defaultValue) { return Current.ints.TryGetValue(key, out var v) ? v : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Current.floats.TryGetValue(key, out var v) ? v : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Current.strings.TryGetValue(key, out var v) ? v : defaultValue; }
		public static bool HasKey(string key) { var s = Current; return s.ints.ContainsKey(key) || s.floats.ContainsKey(key) || s.strings.ContainsKey(key); }
		public static void DeleteKey(string key) { Remove(key); Save(); }
		public static void DeleteAll() { store = new Store(); loadedFrom = FilePath; Save(); }

		public static void Save()
		{
			var s = Current;
			Directory.CreateDirectory(Path.GetDirectoryName(loadedFrom));
			File.WriteAllText(loadedFrom, JsonConvert.SerializeObject(s, Formatting.Indented));
		}

		internal static void ClearCache() { store = null; loadedFrom = null; }
	}
}
