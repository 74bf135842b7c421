// Stand-in for DOTween (namespace DG.Tweening; not the package): the game only imports the namespace, so it holds one placeholder type.
namespace DG.Tweening
{
    internal static class Placeholder
    {
    }
}
