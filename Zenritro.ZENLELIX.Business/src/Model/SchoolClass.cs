/*
 * A plain data object for one school class, holding its id, name, class number and owning School.
 */
using Zenritro.ZENLELIX.Business.Model;

namespace Zenritro.ZENLELIX.Business.Model
{
    /// <summary>
    /// This represents a school class
    /// </summary>
    public class SchoolClass
    {

        #region Attributen

        public long Id { get; set; }
        public string Name { get; set; }
        public int Class { get; set; }
        public School School { get; set; } 
        #endregion Attributen
        
        public override string ToString()
        {
            // The class is shown by its Name alone in any text display.
            return Name;
        }
    }
}
