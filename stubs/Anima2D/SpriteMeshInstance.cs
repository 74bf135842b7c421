// Stand-in for Anima2D's SpriteMeshInstance (not the package): keeps its colour; draws nothing.
using UnityEngine;

namespace Anima2D
{
    public class SpriteMeshInstance : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }
}
