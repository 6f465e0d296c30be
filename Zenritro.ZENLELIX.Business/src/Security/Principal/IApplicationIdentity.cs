/*
 * Extends a .NET identity with a role assignment and a call that reloads role assignments.
 */
using System.Security.Principal;
using Zenritro.ZENLELIX.Business.Model;

namespace Zenritro.ZENLELIX.Business.Security.Principal
{
    public interface IApplicationIdentity : IIdentity
    {
        RoleAssignment RoleAssignment { get; }

        void ReloadRoleAssignments();
    }
}
