namespace Networking
{
	using Newtonsoft.Json;
	using ServerlessBackend;

	/// <summary>
	/// The game's JSON converter for ServerlessBackend, on Json.NET: enums as numbers, non-public default constructors allowed.
	/// </summary>
	public class JsonConverter : IJson
	{
		private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
		{
			ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor
		};

		public string Serialize(object obj)
		{
			return JsonConvert.SerializeObject(obj, Settings);
		}

		public T Deserialize<T>(string json)
		{
			return JsonConvert.DeserializeObject<T>(json, Settings);
		}
	}
}
