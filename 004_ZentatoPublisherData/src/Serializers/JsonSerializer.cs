/*
 * Implements the JSON serializer interface by passing both directions to Newtonsoft's JsonConvert
 * with its default settings.
 */
using Newtonsoft.Json;
using Zentato.Publisher.Data.Abstractions.Serializers;

namespace Zentato.Publisher.Data.Serializers
{
    internal sealed class JsonSerializer : IJsonSerializer
    {
        public string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
