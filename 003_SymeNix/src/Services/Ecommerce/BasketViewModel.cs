/*
 * Holds the state of one checkout (chosen offer or top-up amount, voucher, card, payment token and
 * name) and raises PropertyChanged for each change. Changing the offer, the top-up amount or the
 * voucher amount recalculates AmountToPay, and that recalculation raises its own change event.
 * Changes to the card, voucher code, token or name leave the amount unchanged.
 */
using SymeNix.Features.Dashboard.Tabs.Profile.PaymentDetails;
using SymeNix.Models;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SymeNix.Services.Ecommerce
{
	public class BasketViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        Offer selectedOffer;
        public Offer SelectedOffer
        {
            get
            {
                return selectedOffer;
            }
            set
            {
                if (Equals(selectedOffer, value))
                {
                    return;
                }
                selectedOffer = value;
                // IsOfferCheckOut is raised first, then the recalculation raises AmountToPay if it
                // changed, and SelectedOffer is raised last.
                OnPropertyChanged(nameof(IsOfferCheckOut));
                OnSelectedOfferChanged();
                OnPropertyChanged();
            }
        }

        CreditCardViewModel selectedCard;
        public CreditCardViewModel SelectedCard
        {
            get
            {
                return selectedCard;
            }
            set
            {
                if (Equals(selectedCard, value))
                {
                    return;
                }
                selectedCard = value;
                OnPropertyChanged();
            }
        }

        double topUpAmount;
        public double TopUpAmount
        {
            get
            {
                return topUpAmount;
            }
            set
            {
                // Exact double comparison: any change, however small, triggers a recalculation.
                if (topUpAmount == value)
                {
                    return;
                }
                topUpAmount = value;
                OnTopUpAmountChanged();
                OnPropertyChanged();
            }
        }

        double voucherAmount;
        public double VoucherAmount
        {
            get
            {
                return voucherAmount;
            }
            set
            {
                if (voucherAmount == value)
                {
                    return;
                }
                voucherAmount = value;
                OnVoucherAmountChanged();
                OnPropertyChanged();
            }
        }

        double amountToPay;
		public double AmountToPay
		{
            get
            {
                return amountToPay;
            }
            set
            {
                if (amountToPay == value)
                {
                    return;
                }
                amountToPay = value;
                OnPropertyChanged();
            }
        }

		string voucherCode;
		public string VoucherCode
		{
			get
			{
				return voucherCode;
			}
			set
			{
				if (string.Equals(voucherCode, value, System.StringComparison.Ordinal))
				{
					return;
				}
				voucherCode = value;
				OnPropertyChanged();
			}
		}

        /// <summary>
        /// Has no setter, so SelectedOffer's setter raises its change event.
        /// </summary>
        public bool IsOfferCheckOut
        {
            get
            {
                return SelectedOffer != null;
            }
        }

        string stripeToken;
		public string StripeToken
		{
			get
			{
				return stripeToken;
			}
			set
			{
				if (string.Equals(stripeToken, value, System.StringComparison.Ordinal))
				{
					return;
				}
				stripeToken = value;
				OnPropertyChanged();
			}
		}

        string name;
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				if (string.Equals(name, value, System.StringComparison.Ordinal))
				{
					return;
				}
				name = value;
				OnPropertyChanged();
			}
		}

		public void OnSelectedOfferChanged()
		{
            ReCalculateBasket();
        }

        public void OnTopUpAmountChanged()
        {
            ReCalculateBasket();
        }

        public void OnVoucherAmountChanged()
        {
            ReCalculateBasket();
        }

        /// <summary>
        /// Example: an offer costing 20 with a voucher of 5 gives 15; with no offer, a top-up of 10
        /// and a voucher of 15 gives -5, which is raised to 0.
        /// </summary>
        public void ReCalculateBasket()
        {
            var amountToPay = 0d;

            if (SelectedOffer != null)
            {
                // The offer's cost replaces the top-up amount, so a top-up value is ignored while
                // an offer is selected; Cost.Value throws when Cost is null, so a selected offer
                // must have a cost.
                amountToPay = SelectedOffer.Cost.Value;
            }
            else
            {
                amountToPay = TopUpAmount;
            }

            amountToPay -= VoucherAmount;

            if (amountToPay < 0)
            {
                amountToPay = 0;
            }

            AmountToPay = amountToPay;
        }

		/// <summary>
		/// Setting VoucherAmount to 0 recalculates the total when it was not already 0; the
		/// selected card and offer are kept.
		/// </summary>
		public void ResetPaymentMethod()
        {
            StripeToken = string.Empty;
            VoucherCode = string.Empty;
            VoucherAmount = 0;
		}

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
	}
}
