/*
 * Plain data holder for one studio summary entry, carrying an icon, a title and a body text set
 * once through the constructor.
 */
namespace SymeNix.Features.Dashboard.Tabs.FindAStudio.StudioSummary
{
    public class SummaryItemModel
    { 
        public string Icon { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public SummaryItemModel(string icon, string title, string text, int fontSize = 18)
        {
            Icon = icon;
            Title = title;
            Text = text;
        }
    }
}
