/*
 * Byte flags where the low bits are local read, create, update and delete. Each global bit is its
 * local bit shifted left by four; for example, Update 4 becomes UpdateGlobal 64.
 */
using System;

namespace Zenritro.ZENLELIX.Business.Security
{
    [Flags]
    public enum PermissionOperation : byte
    {
        Read            = (byte)1,
        Create          = (byte)2,
        Update          = (byte)4,
        Delete          = (byte)8,

        ReadGlobal      = (byte)16,
        CreateGlobal    = (byte)32,
        UpdateGlobal    = (byte)64,
        DeleteGlobal    = (byte)128,
    }
}
