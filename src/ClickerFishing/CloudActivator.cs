/*
 * Activates every listed cloud only when the camera view changes to Contraptions, and deactivates
 * the clouds for every other view.
 */
using System.Collections.Generic;
using ClickerFishing.Systems;
using ClickerFishing.UI;
using UnityEngine;

namespace ClickerFishing
{
	public class CloudActivator : MonoBehaviour
	{
		#region ### I N S P E C T O R ### (Inspector)
		public List<Transform> clouds;
		#endregion

		#region ### E V E N T    F U N C T I O N S ### (Event functions)
		void Awake()
		{
			// UIManager.Instance and its camMovement must already exist by Awake; nothing here
			// unsubscribes.
			UIManager.Instance.camMovement.ViewChangingEvent += Activate;
		}
		#endregion

		#region ### E V E N T    H A N D L E R S ### (Event handlers)
		private void Activate(CameraMovement.View newView)
		{
			foreach (Transform cloud in clouds)
			{
				cloud.gameObject.SetActive(newView == CameraMovement.View.Contraptions);
			}
		}
		#endregion
	}
}
