/*
 * Holds two string-keyed caches, one of role assignment lists and one of id lists, both created
 * empty by the constructor. The class is marked Serializable so binary serialization can store it.
 */
using System;
using System.Collections.Generic;

namespace Zenritro.ZENLELIX.Business.Security.Idm
{
    [Serializable]
    public class IdmDataCache
    {
        public Dictionary<string, List<RoleAssignmentExt>> RoleAssignmentCache { get; set; }

        public Dictionary<string, List<long>> IdCache { get; set; }

        public IdmDataCache()
        {
            RoleAssignmentCache = new Dictionary<string,List<RoleAssignmentExt>>();
            IdCache = new Dictionary<string, List<long>>();
        }
    }
}
