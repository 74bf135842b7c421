/*
 * Draws the recent value history of up to three investment risk tracks as LineRenderer polylines
 * spanning the width of a base rect. Initialize reads the rect size and derives a vertical scale
 * for each track from its maximum value. UpdateGraph then adds points, spacing them evenly, until
 * _pointsInGraph is reached. After that, each new value shifts the existing heights one slot left
 * and is written at the right edge. Only tracks that exist on the player's investments get points,
 * and nothing is drawn unless the player has invested.
 */
using ClickerFishing.Systems;
using UnityEngine;

namespace ClickerFishing.UI
{
    public class InvestingGraph : MonoBehaviour
    {
        [SerializeField] private RectTransform baseTransform;
        [SerializeField] private int _pointsInGraph = 5;
        public Transform pointZero;
        public LineRenderer lowTrackLine;
        public LineRenderer mediumTrackLine;
        public LineRenderer highTrackLine;

        private float width;
        private float height;
        private int _currentIndex = 0;
        private int _pointsCreated = 0;

        private float _cellWidth;
        private float _scaleValueLow;
        private float _scaleValueMedium;
        private float _scaleValueHigh;
        private float _newPointX = 0;
        
        /// <summary>
        /// The height cancels out, so each scale is 1 / (max - 1). For example, a max of 3 gives a
        /// scale of 0.5, so a value of 2 is drawn at y = 1. It expects at least three max values
        /// and must run again after Reset, because Reset sets width to 0.
        /// </summary>
        public void Initialize(params float[] maxValues)
        {
            _newPointX = 0;
            width = baseTransform.rect.width;
            height = baseTransform.rect.height;
            _cellWidth = width;
            _scaleValueLow = height / ((height * maxValues[0])-height);
            _scaleValueMedium = height / ((height * maxValues[1])-height);
            _scaleValueHigh = height / ((height * maxValues[2])-height);
            _currentIndex = 0;
        }

        /// <summary>
        /// Grows the lines until _pointsInGraph points exist, then scrolls them.
        /// </summary>
        public void UpdateGraph(float lowValue, float mediumValue = 0, float highValue = 0)
        {
            if (!Globals.Instance.Player.Investing.Invested) return;
            
            if (_pointsCreated < _pointsInGraph)
            {
                CreateNewPoint(lowValue, mediumValue, highValue);
            }
            else
            {
                ReorganizeArrays(lowValue, mediumValue, highValue);
            }
        }
        
        /// <summary>
        /// Keeps every x position and copies each y value from its right-hand neighbour. The oldest
        /// height is dropped, and the newest value is placed at x = width.
        /// </summary>
        private void ReorganizeArrays(float lowValue, float mediumValue, float highValue)
        {
            if(lowTrackLine.positionCount > 0)
            {
                for (int i = 0; i < lowTrackLine.positionCount - 1; i++)
                { 
                    lowTrackLine.SetPosition(i, new Vector3(lowTrackLine.GetPosition(i).x, lowTrackLine.GetPosition(i + 1).y, -1f));
                }
                lowTrackLine.SetPosition(lowTrackLine.positionCount - 1, new Vector3(width, lowValue * _scaleValueLow, -1f));
            }

            if(mediumTrackLine.positionCount > 0)
            {
                for (int i = 0; i < mediumTrackLine.positionCount - 1; i++)
                { 
                    mediumTrackLine.SetPosition(i, new Vector3(mediumTrackLine.GetPosition(i).x, mediumTrackLine.GetPosition(i + 1).y, -1f));
                }
                mediumTrackLine.SetPosition(mediumTrackLine.positionCount - 1, new Vector3(width, mediumValue * _scaleValueMedium, -1f));
            }

            if(highTrackLine.positionCount > 0)
            {
                for (int i = 0; i < highTrackLine.positionCount - 1; i++)
                { 
                    highTrackLine.SetPosition(i, new Vector3(highTrackLine.GetPosition(i).x, highTrackLine.GetPosition(i + 1).y, -1f));
                }
                highTrackLine.SetPosition(highTrackLine.positionCount - 1, new Vector3(width, highValue * _scaleValueHigh, -1f));
            }
        }

        /// <summary>
        /// The newest point is appended at _newPointX: 0 for the first point and width after that.
        /// Interior points are then respaced at width / (points before this one). For example, the
        /// third point sets the cell width to width/2, so the points sit at 0, width/2 and width.
        /// The fourth point gives 0, width/3, 2width/3 and width.
        /// </summary>
        private void CreateNewPoint(float lowValue, float mediumValue, float highValue)
        {
            _currentIndex++;
            _cellWidth = width / _pointsCreated;
            
            if(Globals.Instance.Player.Investing.lowRiskTrack != null)
            {
                lowTrackLine.positionCount++;
                lowTrackLine.SetPosition(lowTrackLine.positionCount - 1, new Vector3(_newPointX, lowValue * _scaleValueLow, -1f));
                // The loop stops before index 0, so the first point keeps x = 0. For the first and
                // second points the loop does not run at all.
                for (int i = lowTrackLine.positionCount - 2; i > 0; i--)
                {
                    lowTrackLine.SetPosition(i, new Vector3(_cellWidth * i, lowTrackLine.GetPosition(i).y, -1f));
                }
            }
            
            if(Globals.Instance.Player.Investing.mediumRiskTrack != null)
            {
                mediumTrackLine.positionCount++;
                mediumTrackLine.SetPosition(mediumTrackLine.positionCount - 1, new Vector3(_newPointX, mediumValue * _scaleValueMedium, -1f));
                for (int i = mediumTrackLine.positionCount - 2; i > 0; i--)
                {
                    mediumTrackLine.SetPosition(i, new Vector3(_cellWidth * i, mediumTrackLine.GetPosition(i).y, -1f));
                }
            }

            if(Globals.Instance.Player.Investing.highRiskTrack != null)
            {
                highTrackLine.positionCount++;
                highTrackLine.SetPosition(highTrackLine.positionCount - 1, new Vector3(_newPointX, highValue * _scaleValueHigh, -1f));
                for (int i = highTrackLine.positionCount - 2; i > 0; i--)
                {
                    highTrackLine.SetPosition(i, new Vector3(_cellWidth * i, highTrackLine.GetPosition(i).y, -1f));
                }
            }

            _newPointX = width;
            _pointsCreated++;
        }

        /// <summary>
        /// Empties all three lines and the counters, so the next UpdateGraph starts growing the
        /// lines again from zero.
        /// </summary>
        public void Reset()
        {
            lowTrackLine.positionCount = 0;
            mediumTrackLine.positionCount = 0;
            highTrackLine.positionCount = 0;
            _currentIndex = 0;
            _pointsCreated = 0;
            width = 0;
            _newPointX = 0;
        }
    }
}
