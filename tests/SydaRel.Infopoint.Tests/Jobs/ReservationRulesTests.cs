/*
 * Checks ReservationRoutes.BlockedOrFull on its own: null means the time can be booked, and a
 * message means it can't. Branch and Block build the branch, and each call passes a staff member
 * or null, the booked visits, and the wanted start and end.
 */
using System;
using System.Collections.Generic;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Server.Routes;
using Xunit;

namespace SydaRel.Infopoint.Tests.Jobs
{
    /// <summary>
    /// The server's rule for a time that can be booked: free of the branch's and the staff
    /// member's blocked times, and not at a start whose slot is full.
    /// </summary>
    public class ReservationRulesTests
    {
        /// <summary>
        /// All times below are offsets from this UTC 10:00.
        /// </summary>
        private static readonly DateTime Ten = new DateTime(2030, 5, 6, 10, 0, 0, DateTimeKind.Utc);

        private static BranchLocation Branch(int countPerSlot, params Timeframe[] blocked)
        {
            return new BranchLocation { ReservationCountPerSlot = countPerSlot, ReservationBlockedTimes = new List<Timeframe>(blocked) };
        }

        private static Timeframe Block(DateTime start, DateTime end)
        {
            return new Timeframe { Start = start, End = end, Description = "Closed" };
        }

        [Fact]
        public void A_time_overlapping_a_blocked_time_of_the_branch_or_the_staff_member_is_refused_but_touching_one_is_not()
        {
            // The branch is blocked 12:00-13:00 and the staff member 09:00-10:30.
            var branch = Branch(1, Block(Ten.AddHours(2), Ten.AddHours(3)));
            var staff = new UserProfile { UserName = "Kim", BlockedTimes = new List<Timeframe> { Block(Ten.AddHours(-1), Ten.AddMinutes(30)) } };
            var none = new List<CustomerVisit>();

            // 11:30-12:30 runs into the branch block; with a null staff member only the branch's
            // blocks are checked.
            Assert.NotNull(ReservationRoutes.BlockedOrFull(branch, null, none, Ten.AddHours(1).AddMinutes(30), Ten.AddHours(2).AddMinutes(30)));
            // 11:00-12:00 only touches the block's start, and that is allowed.
            Assert.Null(ReservationRoutes.BlockedOrFull(branch, null, none, Ten.AddHours(1), Ten.AddHours(2)));
            // The staff refusal names the profile's UserName.
            Assert.Equal("Kim is not available at that time.", ReservationRoutes.BlockedOrFull(branch, staff, none, Ten, Ten.AddHours(1)));
            // 10:30-11:00 starts as the staff block ends.
            Assert.Null(ReservationRoutes.BlockedOrFull(branch, staff, none, Ten.AddMinutes(30), Ten.AddHours(1)));
        }

        [Fact]
        public void A_start_is_full_once_it_holds_the_branchs_count_of_reservations()
        {
            var booked = new List<CustomerVisit> { new CustomerVisit { ReservationDT = Ten }, new CustomerVisit { ReservationDT = Ten.AddMinutes(30) } };

            Assert.Equal("That time is fully booked.", ReservationRoutes.BlockedOrFull(Branch(1), null, booked, Ten, Ten.AddHours(1)));
            // Allowing two per slot leaves the same time open.
            Assert.Null(ReservationRoutes.BlockedOrFull(Branch(2), null, booked, Ten, Ten.AddHours(1)));
            // A count of zero, with nothing booked at 11:00-12:00, still leaves the time open.
            Assert.Null(ReservationRoutes.BlockedOrFull(Branch(0), null, booked, Ten.AddHours(1), Ten.AddHours(2)));
        }
    }
}
