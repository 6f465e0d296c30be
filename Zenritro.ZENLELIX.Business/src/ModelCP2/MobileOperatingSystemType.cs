/*
 * Mobile platforms numbered from 1, so a default zero matches no member.
 */
namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    public enum MobileOperatingSystemType
    {
        Android = 1,
        WinRT = 2,
        iOS = 3
    }
}
