/*
 * Tests IGSTHelper.IsIGST, which compares the state each side resolves to.
 */
using SydaRel.Infopoint.Base.Core;
using SydaRel.Infopoint.Base.Struct;
using Xunit;

namespace SydaRel.Infopoint.Tests.Base
{
    /// <summary>
    /// IGST applies when customer and branch are in different known states; a registration id's
    /// first two characters stand for the state in place of StateCode.
    /// </summary>
    public class IGSTHelperTests
    {
        /// <summary>
        /// Case by case: 29 and 27 differ; 29 and 29 match. The customer's id starts 27, over its
        /// 29, and so matches the branch's 27. The branch's id starts 29, against the customer's
        /// 27. A blank id with an empty state, or an empty id with a null state, leaves a side
        /// unknown.
        /// </summary>
        [Theory]
        [InlineData(null, "29", null, "27", true)]
        [InlineData(null, "29", null, "29", false)]
        [InlineData("27AAACS1234F1Z5", "29", null, "27", false)]
        [InlineData(null, "27", "29AAACS1234F1Z5", "27", true)]
        [InlineData(" ", "", null, "27", false)]
        [InlineData(null, "29", "", null, false)]
        public void InterStateOnlyWhenBothStatesAreKnownAndDiffer(string customerRegistrationId, string customerStateCode, string branchRegistrationId, string branchStateCode, bool expected)
        {
            var customer = new Customer { RegistrationId = customerRegistrationId, StateCode = customerStateCode };
            var branch = new BranchLocation { RegistrationId = branchRegistrationId, StateCode = branchStateCode };

            Assert.Equal(expected, IGSTHelper.IsIGST(customer, branch));
        }

        [Fact]
        public void MissingCustomerOrBranchIsNotInterState()
        {
            // A null customer or branch gives false rather than throwing.
            Assert.False(IGSTHelper.IsIGST(null, new BranchLocation { StateCode = "27" }));
            Assert.False(IGSTHelper.IsIGST(new Customer { StateCode = "29" }, null));
        }
    }
}
