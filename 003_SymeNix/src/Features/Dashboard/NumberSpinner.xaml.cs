using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SymeNix.Features.Dashboard
{
    public partial class NumberSpinner : ContentView
    {
        private const int LabelPadding = 21;
        private const int DefaultAnimationDuration = 150;

        public List<TopUp.NumberSpinnerDigit> Digits
        {
            get
            {
                return digits;
            }
            private set
            {
                if (Equals(Digits, value))
                    return;

                digits = value;
                OnPropertyChanged(nameof(Digits));
            }
        }

        public static readonly BindableProperty AmountProperty = BindableProperty.Create(
            nameof(Amount), typeof(int), typeof(NumberSpinner), default(int), propertyChanged: AmountChanged);

        public static readonly BindableProperty RollTypeProperty = BindableProperty.Create(
            nameof(RollType), typeof(TopUp.DigitRollType), typeof(NumberSpinner), TopUp.DigitRollType.Single);

        public static readonly BindableProperty AnimationDurationProperty = BindableProperty.Create(
            nameof(AnimationDuration), typeof(uint), typeof(NumberSpinner), (uint)DefaultAnimationDuration);

        private List<TopUp.NumberSpinnerDigit> digits = new List<TopUp.NumberSpinnerDigit>();

        public NumberSpinner()
        {
            InitializeComponent();
            Digits.Add(new TopUp.NumberSpinnerDigit(Digit1));
            Digits.Add(new TopUp.NumberSpinnerDigit(Digit2));
            Digits.Add(new TopUp.NumberSpinnerDigit(Digit3));
            CentreDigit(Digits[0]);
            CentreDigit(Digits[1]);
            CentreDigit(Digits[2]);
        }

        private static void AmountChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            (bindableObject as NumberSpinner).AnimateChange((int)oldValue, (int)newValue);
        }

        /// <summary>
        /// This is async void because the bindable-property callback cannot await it. An exception
        /// here is not returned to the caller.
        /// </summary>
        private async void AnimateChange(int oldAmount, int newAmount)
        {
            // Equal amounts would produce no roll direction, so nothing would animate.
            if (oldAmount == newAmount)
                return;

            int length = newAmount.ToString().Length;

            // Pad to at least two places, so 5 becomes "05" and fills the first two labels. Only
            // an amount with exactly three digits uses the third label.
            string amountString = newAmount.ToString(length == 3 ? "D3" : "D2");

            Digits[0].TargetDigit = int.Parse(amountString[0].ToString());
            Digits[1].TargetDigit = int.Parse(amountString[1].ToString());
            if (length == 3)
            {
                Digits[2].TargetDigit = int.Parse(amountString[2].ToString());
                Digits[2].Digit.IsVisible = true;
            }
            else
            {
                Digits[2].Digit.IsVisible = false;
            }

            // In Single mode every shown digit is made equal to its target. Each digit then takes
            // the equal branch in AnimateDigit and rolls exactly once, whatever the size of the
            // change.
            if (RollType == TopUp.DigitRollType.Single)
            {
                Digits[0].DisplayedDigit = Digits[0].TargetDigit;
                Digits[1].DisplayedDigit = Digits[1].TargetDigit;
                Digits[2].DisplayedDigit = Digits[2].TargetDigit;
            }

            List<Task> animationTasks = new List<Task>();
            // All three digits are animated, including the third label while it is hidden. They
            // start from the last to the first, and all run at the same time.
            for (int i = Digits.Count - 1; i >= 0; i--)
            {
                if (newAmount > oldAmount)
                {
                    animationTasks.Add(AnimateDigit(Digits[i], TopUp.DigitRollDirection.Up));
                }
                else if (newAmount < oldAmount)
                {
                    animationTasks.Add(AnimateDigit(Digits[i], TopUp.DigitRollDirection.Down));
                }
            }

            await Task.WhenAll(animationTasks);
        }

        private async Task AnimateDigit(TopUp.NumberSpinnerDigit spinnerDigit, TopUp.DigitRollDirection direction)
        {
            // Stop any roll still running from an earlier change and reset the vertical offset.
            // Without this, rapid amount changes would start from a half-moved position.
            spinnerDigit.Digit.CancelAnimations();
            spinnerDigit.Digit.TranslationY = 0;

            int numRolls = 1;

            // An unchanged digit still rolls once. It is shifted one step back against the
            // direction, so that its single roll lands on the target again.
            if (spinnerDigit.DisplayedDigit == spinnerDigit.TargetDigit)
            {
                if (direction == TopUp.DigitRollDirection.Up)
                    spinnerDigit.DisplayedDigit--;

                else
                    spinnerDigit.DisplayedDigit++;
            } // If the digits are different (10>19), work out how many times it should go up to hit the new target digit
            else
            {
                // Count the single steps from the shown to the target digit in the roll's
                // direction, wrapping between 9 and 0. For example, shown 2 and target 7 gives 5
                // rolls up, and a 150 ms duration then gives (150 / 5) / 2 = 15 ms for each half
                // of a roll; shown 9 and target 0 gives 1 roll up.
                numRolls = direction == TopUp.DigitRollDirection.Up
                    ? (spinnerDigit.TargetDigit - spinnerDigit.DisplayedDigit + 10) % 10
                    : (spinnerDigit.DisplayedDigit - spinnerDigit.TargetDigit + 10) % 10;
            }

            // Work out how long each animate step should be for the animation duration provided.
            // Because we are animating up and down we need to divide it by two
            // Number cast to UInt because the TranslateTo function takes UInt as a param
            uint stepDuration = (uint)(AnimationDuration / numRolls) / 2;

            double x = GetX(spinnerDigit);

            int nextDigit = spinnerDigit.DisplayedDigit;
            // The first half-step eases in and the last half-step eases out, while the steps in
            // between stay linear. A multi-step roll therefore reads as one motion.
            for (int i = 0; i < numRolls; i++)
            {
                // Set the next digit before the animation fires to check the direction and use the correct int calc
                nextDigit = direction == TopUp.DigitRollDirection.Up
                    ? (nextDigit + 1) % 10
                    : (nextDigit + 9) % 10;


                // Rolling up leaves through the top (negative Y) and comes back in from below.
                // Rolling down does the opposite. The view clips to its bounds, so the digit
                // vanishes at the edge.
                double offScreenYPos = direction == TopUp.DigitRollDirection.Up
                    ? -spinnerDigit.Digit.Height
                    : spinnerDigit.Digit.Height;

                // Animate out of view
                await spinnerDigit.Digit.TranslateTo(x, offScreenYPos, stepDuration,
                    i == 0 ? Easing.SinIn : Easing.Linear);

                // Then instantly move the text to the opposite side of the cut off point
                spinnerDigit.Digit.TranslationY = -offScreenYPos;

                // The text changes only while the label is off view, so the swap is never seen.
                spinnerDigit.Digit.Text = nextDigit.ToString();

                // Finally animate back into view to the neutral position
                await spinnerDigit.Digit.TranslateTo(x, 0, stepDuration,
                    i == numRolls - 1 ? Easing.SinOut : Easing.Linear);
            }

            spinnerDigit.DisplayedDigit = nextDigit;
        }

        private void CentreDigit(TopUp.NumberSpinnerDigit spinnerDigit)
        {
            spinnerDigit.Digit.TranslationX = GetX(spinnerDigit);
        }

        private double GetX(TopUp.NumberSpinnerDigit spinnerDigit)
        {
            // X stays 0 until layout has run, and no horizontal shift is applied before then.
            // After layout the shift is X minus LabelPadding, which equals the labels' 21 width
            // request.
            if (spinnerDigit.Digit.X != 0)
            {
                return spinnerDigit.Digit.X - LabelPadding;
            }

            return 0;
        }

        public uint AnimationDuration
        {
            get { return (uint)GetValue(AnimationDurationProperty); }
            set
            {
                if (AnimationDuration == value)
                    return;
                SetValue(AnimationDurationProperty, value);
                OnPropertyChanged();
            }
        }

        public TopUp.DigitRollType RollType
        {
            get { return (TopUp.DigitRollType)GetValue(RollTypeProperty); }
            set
            {
                if (RollType == value)
                    return;
                SetValue(RollTypeProperty, value);
                OnPropertyChanged();
            }
        }

        public int Amount
        {
            get { return (int)GetValue(AmountProperty); }
            set
            {
                if (Amount == value)
                    return;
                SetValue(AmountProperty, value);
                OnPropertyChanged();
            }
        }
    }
}
