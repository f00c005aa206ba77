/*
 * Carries what a login hands back: flags, keys and tokens, an error message, configuration, the
 * user and business, stats, and the first product, campaign, check-in, reservation and warranty
 * data.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SydaRel.Infopoint.Base.Struct
{
	public class LoginResponse
	{
		public bool Admin { get; set; }
		public bool NotRegistered { get; set; }
		public bool ForceAppUpdate { get; set; }
		public string OTP { get; set; }
		public string Token { get; set; }
		public string PublicKey { get; set; }
		public string PublicKeyType { get; set; }
		public string PaymentsKey { get; set; }
		public string ErrorMessage { get; set; }
		public string SupportContactNumber { get; set; }
		/// <summary>
		/// With no StringEnumConverter here, Newtonsoft writes this enum as its number by default.
		/// </summary>
		public LoginTypes LoggedInWith { get; set; }
		public DateTime ProductsDT { get; set; }

        public AppConfig AppConfiguration { get; set; }
        public UserProfile User { get; set; }


        public BranchStats Stats { get; set; }

        public BusinessEntity BusinessEntityConfig { get; set; }

        /// <summary>
        /// These lists, and MakeAndModels below, are non-null on construction, so an empty response
        /// still yields empty collections.
        /// </summary>
        public List<Product> Products { get; set; } = new List<Product>();
        public List<Campaign> Campaigns { get; set; } = new List<Campaign>();
        public List<CustomerPass> CheckIns { get; set; } = new List<CustomerPass>();
        public List<Reservation> Reservations { get; set; } = new List<Reservation>();
        public List<BusinessEntity> BusinessEntities { get; set; } = new List<BusinessEntity>();

        //Warranty
        public List<AMCPlan> AMCPlans { get; set; } = new List<AMCPlan>();
        public MakeAndModels MakeAndModels { get; set; } = new MakeAndModels();
    }
}
