/*
 * Filters users by role and by whether they are service staff.
 */
namespace SydaRel.Infopoint.Base.Service
{
    public class GetUserRequest
    {
        public UserRoles Role { get; set; }

        public bool ServiceStaff { get; set; }
    }
}
