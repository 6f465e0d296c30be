using System;
using System.Xml.Serialization;

namespace Zenritro.ZENLELIX.Business.ModelCP1.Serialization
{
    /// <summary>
    /// Generická serializace entity.
    /// </summary>
    public interface ISerializer<T>
    {
        /// <summary>
        /// Metoda zserializuje data na vstupu do výstupního řetězce.
        /// </summary>
        /// <param name="source">Serializovaná data.</param>
        /// <returns>Řetězec s daty.</returns>
        string Serialize(T source);


        /// <summary>
        /// Metoda deserializuje vstupní řetězec na data uvedenou entity.
        /// </summary>
        /// <param name="source">Řetězec s daty.</param>
        /// <param name="password">Volitelné heslo k šabloně (pokud by byly data v takové šabloně).</param>
        /// <returns>Vrací přeserializovanou entitu T.</returns>
        T Deserialize(string source, string password = null);
    }




    /// <summary>
    /// Flag values can be combined, for example Batch | Test = 5, so a new format must take the
    /// next free bit, 16.
    /// </summary>
    [Flags]
    public enum ReflectionSerializationFormat
    {
        Batch = 1,
        TestSet = 2,
        Test = 4,
        Resource = 8
    }

}
