/*
 * Returns user profiles in a list that starts empty rather than null.
 */
using System.Collections.Generic;
using SydaRel.Infopoint.Base.Struct;

namespace SydaRel.Infopoint.Base.Service
{
    public class GetUserResponse
    {
        public List<UserProfile> UserProfiles { get; set; } = new List<UserProfile>();

    }
}
