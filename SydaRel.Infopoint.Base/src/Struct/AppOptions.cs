/*
 * Holds application-wide settings as plain get/set properties: user and domain lists, login OTP
 * switches, OTP message texts, support contacts, payout fee values and jobcard status messages.
 * Every option except DemoUsers, AdminUsers, AdminDomains and PaymentProviderPercent carries an
 * AppOptionType category string and a System.ComponentModel.Description caption. The class has no
 * logic of its own.
 */
namespace SydaRel.Infopoint.Base.Struct
{
    using System;

    public class AppOptions
    {
        /// <summary>
        /// DemoUsers, AdminUsers and AdminDomains are single strings rather than lists, so the
        /// format of several entries in one value is left to the code that reads them.
        /// </summary>
        public string DemoUsers { get; set; }

        public string AdminUsers { get; set; }

        public string AdminDomains { get; set; }

        /// <summary>
        /// Each flag defaults to false and each decimal to 0 until set, so an options object built
        /// without loading values has login OTP and GSTIN validation turned off.
        /// </summary>
        [AppOptionType("Application Configuration")]
        [System.ComponentModel.Description("OTP Enabled - Login")]
        public bool LoginOTPEnabled { get; set; }

        [AppOptionType("Application Configuration")]
        [System.ComponentModel.Description("Use Twilio for login OTP")]
        public bool UseTwilioForOTP { get; set; }

        [AppOptionType("Application Configuration")]
        [System.ComponentModel.Description("Validate GSTIN")]
        public bool ValidateGSTIN { get; set; }

        [AppOptionType("Miscellaneous Configuration")]
        [System.ComponentModel.Description("OTP Message")]
        public string OTPMessage { get; set; }

        [AppOptionType("Miscellaneous Configuration")]
        [System.ComponentModel.Description("OTP Message for Indian Customers")]
        public string OTPMessageIN { get; set; }

        [AppOptionType("Miscellaneous Configuration")]
        [System.ComponentModel.Description("Support Contact Number USA")]
        public string SupportContactNumberUS { get; set; }

        [AppOptionType("Miscellaneous Configuration")]
        [System.ComponentModel.Description("Support Contact Number India")]
        public string SupportContactNumberIN { get; set; }

        [AppOptionType("Miscellaneous Configuration")]
        [System.ComponentModel.Description("Support Email")]
        public string SupportEmail { get; set; }

        [AppOptionType("Miscellaneous Configuration")]
        [System.ComponentModel.Description("Infopass Url")]
        public string InfopassUrl { get; set; }

        [AppOptionType("Miscellaneous Configuration")]
        [System.ComponentModel.Description("App Update Versions")]
        public string AppUpdateVersions { get; set; }

        [AppOptionType("Payout Configuration")]
        [System.ComponentModel.Description("Payout Mode")]
        public string PayoutMode { get; set; }

        [AppOptionType("Payout Configuration")]
        [System.ComponentModel.Description("Fee Type")]
        public string FeeType { get; set; }

        /// <summary>
        /// FeeValue and FeeConstant are the only options whose AppOptionType takes a second
        /// argument, 7, alongside the category.
        /// </summary>
        [AppOptionType("Payout Configuration", 7)]
        [System.ComponentModel.Description("Fee Value")]
        public decimal FeeValue { get; set; }

        [AppOptionType("Payout Configuration", 7)]
        [System.ComponentModel.Description("Fee Constant")]
        public decimal FeeConstant { get; set; }

        /// <summary>
        /// Unlike the fee options beside it, PaymentProviderPercent has no category or description
        /// attribute.
        /// </summary>
        public decimal PaymentProviderPercent { get; set; }

        [AppOptionType("Miscellaneous Configuration")]
        [System.ComponentModel.Description("Assigned Status Message for Jobcard")]
        public string JobcardAssignedStatus { get; set; }

        [AppOptionType("Miscellaneous Configuration")]
        [System.ComponentModel.Description("Completed Status Message for Jobcard")]
        public string JobcardCompletedStatus { get; set; }
    }
}
