// Stand-in for the Unity engine's Rect (not the engine): a plain rectangle value.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float xMin => x;
        public float yMin => y;
        public float xMax => x + width;
        public float yMax => y + height;

        /// <summary>
        /// The max edges count as inside here. Unity's Rect.Contains excludes points on xMax and
        /// yMax.
        /// </summary>
        public bool Contains(Vector2 p) => p.x >= xMin && p.x <= xMax && p.y >= yMin && p.y <= yMax;

        public override string ToString() => $"(x:{x}, y:{y}, width:{width}, height:{height})";
    }
}
