// Stand-in for Unity UI's Selectable (not the engine): keeps the interactable flag.
namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }
}
