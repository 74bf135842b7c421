/*
 * Component that tags a GameObject with one ToolBase.Tool kind.
 */
using UnityEngine;

namespace ClickerFishing
{
	public class ToolEffect : MonoBehaviour
	{
        public ToolBase.Tool type;
	}
}
