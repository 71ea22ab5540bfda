/*
 * Abstracts JSON conversion, from any object to a string and back to a chosen type T.
 */
namespace Zentato.Publisher.Data.Abstractions.Serializers
{
    public interface IJsonSerializer
    {
        string Serialize(object obj);
        T Deserialize<T>(string json);
    }
}
