/*
 * Abstracts JSON conversion so any serializer can turn objects into strings and back.
 */
namespace ServerlessBackend
{
	public interface IJson
	{
		string Serialize(object obj);
		T Deserialize<T>(string json);
	}
}
