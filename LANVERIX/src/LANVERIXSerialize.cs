/*
 * Converts objects to compact single-line JSON text and back using Newtonsoft.Json without extra
 * settings.
 */
using Newtonsoft.Json;

namespace LANVERIX
{
	public static class LANVERIXSerialize
	{
		public static string Serialize(object value)
		{
			return JsonConvert.SerializeObject (value, Formatting.None);
		}

		public static T Deserialize<T> (string value)
		{
			return JsonConvert.DeserializeObject<T> (value);
		}
	}
}
