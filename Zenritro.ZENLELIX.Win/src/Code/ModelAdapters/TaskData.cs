/*
 * Holds a single JSON string behind a plain read/write property.
 */
namespace Zenritro.ZENLELIX.Win.Code.ModelAdapters
{
    public class TaskData
    {
        private string json;

        public string Json
        {
            get { return json; }
            set { json = value; }
        }
    }
}
