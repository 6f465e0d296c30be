/*
 * Round-trips T through a string; only deserializing takes an optional password.
 */
namespace Zenritro.ZENLELIX.Business.ModelCP2.Serialization
{
    public interface ISerializer<T>
    {
        string Serialize(T source);
        T Deserialize(string source, string password = null);
    }
}
