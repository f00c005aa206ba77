namespace SydaRel.Infopoint.Mobile.Views.AMC
{
    /// <summary>
    /// The rows InitializeComponent hands its lists: a benefit on a phone
    /// (CreateCustomerBenefitTemplate) and elsewhere (CreateBenefitTemplate), and a visit that
    /// redeemed it (CreateCustomerVisitTemplate).
    /// </summary>
    public partial class CustomerBenefitsPage
    {
        private object LoadMobileTemplate()
        {
            return CreateCustomerBenefitTemplate().CreateContent();
        }

        private object LoadTabletTemplate()
        {
            return CreateBenefitTemplate().CreateContent();
        }

        private object LoadVisitTemplate()
        {
            return CreateCustomerVisitTemplate().CreateContent();
        }
    }
}
