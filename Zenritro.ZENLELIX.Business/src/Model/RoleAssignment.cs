/*
 * Records one role given to a person, with optional scoping ids such as class, region, subject,
 * category and school year, an access level and a link to another assignment, plus nested
 * assignments, role wrappers and an IDM data cache.
 */
namespace Zenritro.ZENLELIX.Business.Model {
    using Zenritro.ZENLELIX.Business.Security.Idm;
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class RoleAssignment {
        /// <summary>
        /// Creates RoleAssignmentExts and IdmDataCache up front, so new instances can be added to
        /// without a null check; RoleWrappers stays null until set.
        /// </summary>
        public RoleAssignment() {
            RoleAssignmentExts = new List<RoleAssignment>();
            IdmDataCache = new IdmDataCache();
        }

        public long Id { get; set; }

        public long? ClassId { get; set; }

        public long PersonId { get; set; }

        public long? RegionId { get; set; }

        public long RoleId { get; set; }

        public long? SubjectId { get; set; }

        public long? CategoryId { get; set; }

        public Guid? UserId { get; set; }

        public long? SchoolYearId { get; set; }

        public long? AccessLevel { get; set; }

        public long? DependentRoleAssignmentId { get; set; }

        /// <summary>
        /// One shared instance, assigned once by the static constructor below.
        /// </summary>
        public static readonly RoleAssignment Empty;

        /// <summary>
        /// ClassId, RegionId and SubjectId become 0 rather than null, while CategoryId, UserId,
        /// SchoolYearId, AccessLevel and DependentRoleAssignmentId stay null, so code comparing
        /// with Empty sees 0 and null as different.
        /// </summary>
        static RoleAssignment() {
            var empty = new RoleAssignment();

            empty.Id = 0;

            empty.ClassId = 0;

            empty.PersonId = 0;

            empty.RegionId = 0;

            empty.RoleId = 0;

            empty.SubjectId = 0;

            empty.UserId = null;

            empty.SchoolYearId = null;

            empty.AccessLevel = null;

            empty.DependentRoleAssignmentId = null;

            Empty = empty;
        }

        public List<RoleAssignment> RoleAssignmentExts { get; set; }

        public IEnumerable<RoleWrapper> RoleWrappers { get; set; }

        public IdmDataCache IdmDataCache { get; set; }
    }
}
