/*
 * Button that carries a whole-number Amount as a bindable property, defaulting to 0 and binding
 * two-way unless a binding says otherwise.
 */
using Xamarin.Forms;

namespace SymeNix.Controls
{
    public class PaymentButton : Button
    {
        public static readonly BindableProperty AmountProperty = BindableProperty.Create("Amount", typeof(long), typeof(PaymentButton), (long)0, BindingMode.TwoWay);

        public long Amount 
        { 
            get 
            { 
                return (long)GetValue(PaymentButton.AmountProperty); 
            } 
            set 
            { 
                // Returning early on an unchanged value means no property-change notification is
                // raised for it.
                if (Amount == value) 
                { 
                    return; 
                } 
                SetValue(PaymentButton.AmountProperty, value); 
                OnPropertyChanged("Amount"); 
            } 
        }
    }
}
