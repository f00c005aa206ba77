/*
 * Returns user profiles together with CanDelete, which is false unless set.
 */
using System.Collections.Generic;
using SydaRel.Infopoint.Base.Struct;

namespace SydaRel.Infopoint.Base.Service
{
    public class DeleteUserResponse
    {
        public List<UserProfile> UserProfiles { get; set; }
        
        public bool CanDelete { get; set; }
    }
}
