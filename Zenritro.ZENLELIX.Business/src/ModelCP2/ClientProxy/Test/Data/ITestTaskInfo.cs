/*
 * Summarises one test task: the task, its name and number, read-only answered and visited flags,
 * the parent testlet info, and a string rendering.
 */
namespace Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Test.Data
{
    public interface ITestTaskInfo
    {
        TestTask TestTask { get; set; }
        string Name { get; set; }
        int Number { get; set; }
        bool Answered { get; }
        bool Visited { get; }

        string RenderIntoString();

        ITestletInfo Parent { get; set; }
    }
}
