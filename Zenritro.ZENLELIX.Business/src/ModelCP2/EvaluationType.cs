using System;

namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    /// <summary>
    /// Vybraný typ výpočtu bodů pro otázku.
    /// </summary>
    [Serializable]
    public enum EvaluationType
    {
        /// <summary>
        /// Bude se kalkulovat 0/1.
        /// </summary>
        OnlyCorrectAnswer = 0,

        /// <summary>
        /// Bude se kalkulovat na základě poměru mezi spodní a horní hraniční hodnotou.
        /// </summary>
        RelativeSubstractPoints = 1,

        /// <summary>
        /// Bude se kalkulovat na základě koeficientu jako multiplikativní koeficient.
        /// </summary>
        Distractor = 2
    }
}
