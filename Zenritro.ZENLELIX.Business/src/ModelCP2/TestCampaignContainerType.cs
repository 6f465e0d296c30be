/*
 * Campaign container kinds numbered 1 to 6, so the default zero matches none of them.
 */
namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    public enum TestCampaignContainerType
    {
        Celoplocha = 1,
        Skolni = 2,
        Domaci = 3,
        Vyberove = 4,
        Nahledove = 5,
        Tutorial = 6
    }
}
