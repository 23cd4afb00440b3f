// Stand-in for the assembly name zxing.portable that the XAML names: it forwards the type to the
// served ZXing.Net package, which does the encoding.
using System.Runtime.CompilerServices;

[assembly: TypeForwardedTo(typeof(ZXing.Common.EncodingOptions))]
