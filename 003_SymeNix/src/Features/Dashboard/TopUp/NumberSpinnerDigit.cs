namespace SymeNix.Features.Dashboard.TopUp
{
    /// <summary>
    /// A holding object for digits. Used internally in the NumberSpinner class.
    /// </summary>
    public class NumberSpinnerDigit
    {
        public NumberSpinnerDigit(Xamarin.Forms.Label digit)
        {
            Digit = digit;
        }

        public Xamarin.Forms.Label Digit { get; set; }
        public int DisplayedDigit { get; set; }
        public int TargetDigit { get; set; }

        /// <summary>
        /// True when the label still has to count upwards to reach TargetDigit.
        /// </summary>
        public bool IsIncrease
        {
            get => TargetDigit > DisplayedDigit;
        }

        /// <summary>
        /// When the two digits are equal, neither IsIncrease nor IsDecrease is true.
        /// </summary>
        public bool IsDecrease
        {
            get => TargetDigit < DisplayedDigit;
        }
    }
}
