/// <summary>
/// Bindings is set up in a glorified singleton object way. Because MonoBehaviours
/// need to be assigned in the scene tab with prefabs, we can't have a static class variable instance
/// referring to the object since it'll release it by default after instantiating the objects. Also
/// code dependencies in Unity are tough because you can't be accessing prefab asset variables without
/// having the prefabs somewhere in the repo (and NEVER have prefabs assigned to any variables, ESPECIALLY
/// child scripts' variables)
///
/// This is set up so that any other monobehaviours you need for bindings just
/// get assigned to this one's instance so that it's accessed anywhere from a singleton object.
/// Ultimately it's like a singleton class but with a static field for the prefab to be dynamically
/// assigned once instance is sure to be initialized, but can easily instantiate itself if a singleton
/// hasn't been manually instantiated.
/// </summary>
public class FrameworkBindings
{
    /// <summary>
    /// Both services can be set only in the constructor, so each instance keeps the same pair.
    /// </summary>
    public InAppPurchase InAppPurchase { get; private set; }
    public Analytics Analytics { get; private set; }

    public FrameworkBindings()
    {
        // The concrete Unity implementations are chosen here. Swapping a provider means changing
        // these two lines.
        Analytics = new UnityAnalytics();
        InAppPurchase = new UnityInAppPurchase();
    }
}
