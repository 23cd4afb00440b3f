namespace SymeNix.Properties
{
    /// <summary>
    /// The pages use the toolkit's behaviours only in XAML compiled by XamlC, which finds the
    /// toolkit's xmlns only in assemblies the compiled code references; this keeps that reference.
    /// </summary>
    internal static class ToolkitReference
    {
        internal static readonly System.Type Behaviors = typeof(Xamarin.CommunityToolkit.Behaviors.MaxLengthReachedBehavior);
    }
}
