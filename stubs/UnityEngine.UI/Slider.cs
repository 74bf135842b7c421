// Stand-in for Unity UI's Slider (not the engine): keeps min, max and a value clamped between them; draws nothing.
namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        private float _minValue;
        private float _maxValue = 1f;
        private float _value;

        public float minValue
        {
            get { return _minValue; }
            set { _minValue = value; this.value = _value; }
        }

        public float maxValue
        {
            get { return _maxValue; }
            set { _maxValue = value; this.value = _value; }
        }

        public float value
        {
            get { return _value; }
            set { _value = Mathf.Clamp(value, _minValue, _maxValue); }
        }
    }
}
