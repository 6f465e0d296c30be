namespace Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.CompositeTask
{
    /// <summary>
    /// A piece of a task line: text, drop zone, combo box or text box.
    /// </summary>
    public interface ICompositeTaskObject
    {
    }
}
