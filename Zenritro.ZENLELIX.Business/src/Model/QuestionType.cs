using System;


namespace Zenritro.ZENLELIX.Business.Model
{
    /// <summary>
    /// Vyjádření, o jaký typ otázky se jedná
    /// </summary>
    [Serializable]
    public enum QuestionType
    {
        /// <summary>
        /// Neznamo
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Jedna odpoved
        /// </summary>
        SingleAnswer = 1,

        /// <summary>
        /// Více odpovědí
        /// </summary>
        MultipleAnswers = 2,

        /// <summary>
        /// Zadaný přesný text
        /// </summary>
        ExactText = 3,

        /// <summary>
        /// Zadané přesné číslo
        /// </summary>
        ExactNumber = 4,

        /// <summary>
        /// Zadané přesné datum
        /// </summary>
        ExactDate = 5
    }
}
