/*
 * Plain record pairing a payout type label with its amount and visit fees.
 */
namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
	using System;

	public class PayoutAmountViewModel
	{
        public string Type { get; set; }
		public decimal Amount { get; set; }
		public decimal VisitFees { get; set; }
	}
}
