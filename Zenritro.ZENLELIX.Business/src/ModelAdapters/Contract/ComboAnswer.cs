using System;
namespace Zenritro.ZENLELIX.Business.ModelAdapters.Contract
{
    /// <summary>
    /// Biz model for Combo box answer
    /// </summary>
    [Serializable()]
    public class ComboAnswer : Answer
    {
        public string value;
    }
}
