/*
 * Component with no behavior that holds six public Transform references, which are assigned in the
 * Unity inspector or by other code.
 */
using UnityEngine;

public class TutorialFingerSpritePositionConfig : MonoBehaviour
{
	public Transform tappingStartPos;

	public Transform swipeUpperPos;

	public Transform swipeLowerPos;

	public Transform gridSlotPos;

	public Transform toolViewButtonPos;

	public Transform autorodUpgradePos;
}
