/*
 * Value converters and a template selector for XAML bindings: they invert a boolean, test for
 * null, turn a height into bottom padding, convert a date to and from text, and alternate row
 * templates. Each converter looks only at the value and ignores the parameter and culture
 * arguments. Those whose ConvertBack throws NotSupportedException work one way only.
 */
using System;
using System.Collections;
using System.Globalization;
using SymeNix.Sources;
using Xamarin.Forms;

namespace SymeNix.Converters
{
    public class InverseBoolConverter : IValueConverter
    {
        /// <summary>
        /// Anything that is not a boolean true, including null, gives true. ConvertBack applies the
        /// same inversion, so a two-way binding round-trips.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);
    }

    public class IsNullConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value == null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    public class ReferenceToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value != null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>A height becomes a bottom padding, so content can scroll clear of a panel that overlays it.</summary>
    public class HeightToThicknessConverter : IValueConverter
    {
        /// <summary>
        /// A value that is not a double, or is not positive, gives zero bottom padding. For
        /// example, 80.0 gives Thickness(0,0,0,80), and -5.0 gives no padding.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            new Thickness(0, 0, 0, value is double height && height > 0 ? height : 0);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>A date shown and typed as DateConst.PatternFormat; text that is not such a date reads as no date.</summary>
    public class DateStringToDateTimeConverter : IValueConverter
    {
        /// <summary>
        /// A value that is not a DateTime, including null, becomes null through the conditional
        /// access. Otherwise 5 March 2001 shows as "05/03/2001".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            (value as DateTime?)?.ToString(DateConst.PatternFormat, CultureInfo.InvariantCulture);

        /// <summary>
        /// Null or non-string input fails the parse and yields null, as does text in another layout
        /// such as "2001-03-05".
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            DateTime.TryParseExact(value as string, DateConst.PatternFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)
                ? date
                : (DateTime?)null;
    }

    /// <summary>Alternates two templates down a list: even rows, then uneven ones.</summary>
    public class RowTemplateSelector : DataTemplateSelector
    {
        public DataTemplate EvenTemplate { get; set; }

        public DataTemplate UnevenTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var items = BindableLayout.GetItemsSource(container) as IList;
            // When the container has no IList source, the index is taken as 0 and the even
            // template is used. IndexOf finds the first equal item, so duplicate items share its
            // parity. An item that is not found gives -1, and -1 % 2 is -1, so it gets the uneven
            // template.
            return (items?.IndexOf(item) ?? 0) % 2 == 0 ? EvenTemplate : UnevenTemplate;
        }
    }
}
