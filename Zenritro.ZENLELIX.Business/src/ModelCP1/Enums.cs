using System;

namespace Zenritro.ZENLELIX.Business.ModelCP1
{

    /// <summary>
    /// Typ otázky v testu.
    /// </summary>
    [Serializable]
    public enum TestQuestionType
    {
        /// <summary>
        /// Neznámý typ otázky.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Jednoduchý výběr odpovědi.
        /// </summary>
        SingleAnswer = 1,

        /// <summary>
        /// Výběr více odpovědí.
        /// </summary>
        MultipleAnswers = 2,

        /// <summary>
        /// Textová otevřená odpověď.
        /// </summary>
        ExactText = 3,

        /// <summary>
        /// Číselná otevřená odpověď.
        /// </summary>
        ExactNumber = 4,

        /// <summary>
        /// Datumová otevřená odpověď.
        /// </summary>
        ExactDate = 5,

        /// <summary>
        /// Umístění do mapy.
        /// </summary>
        Map = 6
    }

    /// <summary>
    /// Typ testu
    /// </summary>
    public enum TestType
    {
        /// <summary>
        /// Neznamo
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Prijimácková
        /// </summary>
        Certification = 1,
        
        /// <summary>
        /// Skolni
        /// </summary>
        School = 2,

        /// <summary>
        /// Domací
        /// </summary>
        Home = 4,

        /// <summary>
        /// X2-Test
        /// </summary>
        Test = 8,

        SurveyBefore = 16, // and matura

        SurveyAfter = 32 // and matura
    }
}
