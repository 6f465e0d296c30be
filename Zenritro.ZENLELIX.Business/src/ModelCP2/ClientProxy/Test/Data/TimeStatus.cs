/*
 * Time states, from OK through Warning to the testlet's time or the total time being up.
 */
namespace Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Test.Data
{
    public enum TimeStatus
    {
        OK,
        Warning,
        TestLetTimeIsUp,
        TotalTimeIsUp
    }
}
