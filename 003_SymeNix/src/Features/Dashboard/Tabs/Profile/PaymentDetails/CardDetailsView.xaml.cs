/*
 * Card details view whose only logic moves keyboard focus to the cardholder control once a
 * max-length behavior reports its limit reached.
 */
using System;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.Forms;

namespace SymeNix.Features.Dashboard.Tabs.Profile.PaymentDetails
{
    public partial class CardDetailsView : ContentView
    {
        public CardDetailsView()
        {
            InitializeComponent();
        }
        public void MaxLengthReachedBehavior_MaxLengthReached(System.Object sender, System.EventArgs e) => cardholder.Focus();
    }
}
