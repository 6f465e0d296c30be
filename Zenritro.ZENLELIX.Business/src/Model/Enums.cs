using System;

namespace Zenritro.ZENLELIX.Business.Model
{
    /// <summary>
    /// Roles in the system (ordered by most-restricted)
    /// </summary>
    public enum Role
    {
        Unknown = 0,
        Student = 1,
        SchoolMaster = 2,
        Admin = 3,
        Examiner = 4,
        Inspector = 5,
        Methodologist = 6,
        Superuser = 7,
        AdminRO = 8,
        SkolniAdmin = 9,
        // starší pozice z MPP
        Oponent = 58,
        Helpdesk = 59,

        // nové pozice z nové MPP
        AdminUloh = 101,            // [zajištuje komunikaci mezi tvůrcem a metodikem , nemůže upravovat výstupy, prohlíží výsledky]
        Audit = 102,                // [asi obdoba školského admina]
        Teacher = 103,              // [učitel, který může zadávat úlohy ve svých tématech, vidí svoje žáky  a skupiny]
        SchoolMasterDeputy = 104,   // [podobné jako na učitel, ale místo zadávání úloh má možnost zadávat testy]
        AutorUlohy = 110,           // [možnost přidávat a upravovat úlohy, ale není vidět šablony testů]
        Hodnotitel = 111,           // [podobný jako na Overeny hodnotitel, ale místo úloh hodnotí ruční šablony]
        OverenyHodnotitel = 112,    // [člověk, který hodnotí ruční šablonu]
        ZakonyZastupce = 114,       // [zákonný zástupce]
        UzivatelDomacihoTestovani = 117, // [bude podobný jako na žák = testovaný, ale jeho šablony jsou individuální pro něj]
        Ovecka = 118,               // [Role pro resty z minulého roku]
    }

    /// <summary>
    /// Marked obsolete with error set to true, so any use of it fails to compile.
    /// </summary>
    [Flags]
    [Obsolete("Do not use this", true)]
    public enum SchoolStatus
    {
        None = 0,

        Ready = 1,

        Done = 2
    }

    /// <summary>
    /// Typ testu
    /// </summary>
    [Flags]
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

        /// <summary>
        /// Survey members occupy bits 16 and 32 and combine with the other types like any other
        /// flag.
        /// </summary>
        SurveyBefore = 16, // and matura

        SurveyAfter = 32 // and matura
    }

    /// <summary>
    /// Stav šablony testu
    /// </summary>
    public enum TestTemplateStatus
    {
        /// <summary>
        /// Aktivní 
        /// V takovém stavu můžou uživatelé šablonu používat. Znovu uložit XML s šablonou
        /// nelze, aniž by se doplnila otázka či úloha nebo aniž by se odstranilo heslo
        /// k šabloně (nelze tedy změnit body, testletSequence v ničem podstatném
        /// v testletu. Tedy u znovu uloženého XML bude v tagu &tlt; buď heslo 
        /// k šabloně nebo atribut solvedTestlets. O dohledu musí zajistit aplikace).
        /// </summary>
        InProgress = 0,

        /// <summary>
        /// Uzavřená
        /// V takovém stavu už se šablona nedá vůbec použít (nezobrazí se uživatelům).
        /// Šablona je plně verzovaná, ale XML se může znovu uložit jen verze 7.0 a vyšší, 
        /// aby s ní šlo dále pracovat. 
        /// 
        /// Nelze ji smazat ani v ADMINu.
        /// </summary>
        Closed = 1,

        /// <summary>
        /// Neplatná
        /// V takovém stavu už se šablona nedá vůbec použít (nezobrazí se uživatelům).
        /// Šablona je plně verzovaná, ale XML se může znovu uložit jen s verzí 6.4.
        /// Používá se pro konverze špatně vytvořených šablon, aby bylo připaveno zobrazit 
        /// chybové hlášky tvůrci šablony. 
        /// 
        /// V ADMINu ji lze smazat.
        /// </summary>
        Invalid = 2
    }
}
