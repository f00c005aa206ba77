/*
 * Holds a vehicle's insurance policy and, separately, the bank account details that
 * BranchLocation.BankDetails refers to. Both classes tolerate extra stored MongoDB fields.
 */
namespace SydaRel.Infopoint.Base.Struct
{
    using MongoDB.Bson.Serialization.Attributes;
    using System;

    [BsonIgnoreExtraElements]
    public class VehicleInsuranceDetails
    {
        public string PolicyNumber { get; set; }

        public string PlaceOfIssue { get; set; }

        public DateTime ExpiryDate { get; set; }

        public string Company { get; set; }

        public string InsuranceData { get; set; }

        public string BranchAddress { get; set; }

        public string GSTIN { get; set; }

        /// <summary>
        /// Copies five values and returns this for chaining. BranchAddress and GSTIN are left as
        /// they were. The parameters put company before expiry date, unlike the assignment order.
        /// </summary>
        public VehicleInsuranceDetails PopulateVehicleInsuranceDetails(string insurancePolicyNumber, string insurancePlaceOfIssue, 
           string insuranceCompany, DateTime insuranceExpiryDate, string insuranceData)
        {
            this.PolicyNumber = insurancePolicyNumber;
            this.PlaceOfIssue = insurancePlaceOfIssue;
            this.ExpiryDate = insuranceExpiryDate;
            this.Company = insuranceCompany;
            this.InsuranceData = insuranceData;

            return this;
        }
    }


    [BsonIgnoreExtraElements]
    public class BankDetails
    {
        public string BeneficiaryName { get; set; }

        public string BankName { get; set; }

        public string AccountNumber { get; set; }

        public string Branch { get; set; }

        public string IFSCCode { get; set; }
    }
}
