/*
 * Groups the IDM actions and extended role assignments that belong to one role id; RoleAssignment
 * holds a sequence of these.
 */
namespace Zenritro.ZENLELIX.Business.Security.Idm {
    using Zenritro.ZENLELIX.Business.ModelCP2.Data;
    using Zenritro.ZENLELIX.Business.Security.Idm;
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class RoleWrapper {
        public long RoleId { get; set; }
        public IEnumerable<IdmAction> Actions { get; set; }
        public IEnumerable<RoleAssignmentExt> RoleAssignmentExts { get; set; }
    }
}
