// Stand-in for Xamarin.Forms' Android web view (a browser is not rebuilt here): it fetches the
// page the WebView is given, follows redirects and a page's own refresh, and tells the WebView
// of each address it goes to, as the browser's navigation events would, a load that fails included.
// It renders nothing.
using System;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(WebView), typeof(WebViewRenderer))]

namespace Xamarin.Forms.Platform.Android
{
    public class WebViewRenderer : ViewRenderer<WebView, global::Android.Views.View>
    {
        private static readonly HttpClient Http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        private int _navigation;

        public WebViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            e.NewElement.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == WebView.SourceProperty.PropertyName)
                    Load();
            };
            Load();
        }

        private async void Load()
        {
            var navigation = ++_navigation;
            var url = (Element.Source as UrlWebViewSource)?.Url;
            var controller = (IWebViewController)Element;
            while (url != null && navigation == _navigation && IsShown())
            {
                var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
                controller.SendNavigating(navigating);
                if (navigating.Cancel || !url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                    return;
                string html;
                HttpResponseMessage loaded;
                try
                {
                    loaded = await Http.GetAsync(url);
                }
                catch (HttpRequestException)
                {
                    // As Android's WebView does, a page that can't be loaded (no such host, no
                    // connection) ends its navigation as failed.
                    controller.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url, WebNavigationResult.Failure));
                    return;
                }
                using (var response = loaded)
                {
                    if (response.Headers.Location != null)
                    {
                        var location = response.Headers.Location;
                        url = location.IsAbsoluteUri ? location.OriginalString : new Uri(new Uri(url), location).ToString();
                        continue;
                    }
                    html = await response.Content.ReadAsStringAsync();
                    controller.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url,
                        response.IsSuccessStatusCode ? WebNavigationResult.Success : WebNavigationResult.Failure));
                }
                var refresh = Regex.Match(html, "http-equiv=\"refresh\" content=\"(\\d+)\"", RegexOptions.IgnoreCase);
                if (!refresh.Success)
                    return;
                await Task.Delay(TimeSpan.FromSeconds(int.Parse(refresh.Groups[1].Value)));
            }
        }

        /// <summary>The page holding the web view is still on the screen.</summary>
        private bool IsShown()
        {
            Element element = Element;
            while (element != null && !(element is Page))
                element = element.Parent;
            return element?.Parent != null && Element.IsVisible;
        }
    }
}
