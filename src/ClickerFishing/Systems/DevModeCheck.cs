/*
 * Empty component; GameStateInGame only checks that an object with this name exists.
 */
using UnityEngine;


namespace ClickerFishing.Systems
{
   public class DevModeCheck : MonoBehaviour
   {
      public DevModeCheck()
      {
      }

      private void Awake()
      {
      
      }
   }
}
