// Stand-in for ZXing.Net.Mobile.Forms (not served here): the barcode view encodes its value with the
// served ZXing.Net package and keeps the encoded matrix; drawing it is the renderer's work.
using Xamarin.Forms;
using ZXing;
using ZXing.Common;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingBarcodeImageView : Image
    {
        public static readonly BindableProperty BarcodeValueProperty =
            BindableProperty.Create(nameof(BarcodeValue), typeof(string), typeof(ZXingBarcodeImageView), propertyChanged: Encode);

        public static readonly BindableProperty BarcodeOptionsProperty =
            BindableProperty.Create(nameof(BarcodeOptions), typeof(EncodingOptions), typeof(ZXingBarcodeImageView),
                defaultValueCreator: bindable => new EncodingOptions(), propertyChanged: Encode);

        public static readonly BindableProperty BarcodeFormatProperty =
            BindableProperty.Create(nameof(BarcodeFormat), typeof(BarcodeFormat), typeof(ZXingBarcodeImageView), BarcodeFormat.QR_CODE, propertyChanged: Encode);

        public string BarcodeValue
        {
            get => (string)GetValue(BarcodeValueProperty);
            set => SetValue(BarcodeValueProperty, value);
        }

        public EncodingOptions BarcodeOptions
        {
            get => (EncodingOptions)GetValue(BarcodeOptionsProperty);
            set => SetValue(BarcodeOptionsProperty, value);
        }

        public BarcodeFormat BarcodeFormat
        {
            get => (BarcodeFormat)GetValue(BarcodeFormatProperty);
            set => SetValue(BarcodeFormatProperty, value);
        }

        /// <summary>The barcode encoded from BarcodeValue, or null while there is no value.</summary>
        public BitMatrix Barcode { get; private set; }

        private static void Encode(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (ZXingBarcodeImageView)bindable;
            var options = view.BarcodeOptions;
            view.Barcode = string.IsNullOrEmpty(view.BarcodeValue)
                ? null
                : new MultiFormatWriter().encode(view.BarcodeValue, view.BarcodeFormat, options.Width, options.Height, options.Hints);
        }
    }
}

namespace ZXing.Net.Mobile.Forms.Android
{
    /// <summary>The Android renderer's entry point; the app imports its namespace and never calls it.</summary>
    public static class Platform
    {
    }
}
