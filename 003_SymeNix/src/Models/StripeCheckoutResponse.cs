/*
 * Carries a single Stripe checkout URL string and has no behaviour.
 */
namespace SymeNix.Models
{
    public class StripeCheckoutResponse
    {
        public string StripeCheckoutUrl { get; set; }
    }
}
