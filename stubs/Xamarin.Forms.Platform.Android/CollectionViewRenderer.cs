// Stand-in for Xamarin.Forms' Android collection view (a renderer is not rebuilt here): it makes
// one view from the item template for each item of ItemsSource, bound to that item, and keeps
// them in step with the source. It renders nothing.
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CollectionView), typeof(CollectionViewRenderer))]

namespace Xamarin.Forms.Platform.Android
{
    public class CollectionViewRenderer : ViewRenderer<CollectionView, global::Android.Views.View>
    {
        private INotifyCollectionChanged _observed;

        public CollectionViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<CollectionView> e)
        {
            base.OnElementChanged(e);
            e.NewElement.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == ItemsView.ItemsSourceProperty.PropertyName || args.PropertyName == ItemsView.ItemTemplateProperty.PropertyName)
                    Realize();
            };
            Realize();
        }

        /// <summary>
        /// Rebuilds a bound view for every item each time the source or template changes, unlike
        /// Xamarin.Forms on Android, which shows items through a RecyclerView adapter that creates
        /// views only as items come into sight.
        /// </summary>
        private void Realize()
        {
            if (_observed != null)
                _observed.CollectionChanged -= OnCollectionChanged;
            _observed = Element.ItemsSource as INotifyCollectionChanged;
            if (_observed != null)
                _observed.CollectionChanged += OnCollectionChanged;
            foreach (var view in ((IElementController)Element).LogicalChildren.ToList())
                Element.RemoveLogicalChild(view);
            foreach (var item in Element.ItemsSource ?? new ArrayList())
            {
                var template = Element.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, Element) : Element.ItemTemplate;
                if (!(template?.CreateContent() is View view))
                    continue;
                view.BindingContext = item;
                Element.AddLogicalChild(view);
            }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Realize();
    }
}
