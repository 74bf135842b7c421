// Stand-in for EnhancedScroller (namespace EnhancedUI.EnhancedScroller; not the package): the game only imports the namespace, so it holds one placeholder type.
namespace EnhancedUI.EnhancedScroller
{
    internal static class Placeholder
    {
    }
}
