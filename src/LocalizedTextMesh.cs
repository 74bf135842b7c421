using UnityEngine;

/// <summary>
/// Simple component that will Localize a gameobjects TextMesh component. 
/// Just required a GameObject Path that the localized text should be applied to.
/// </summary>
[RequireComponent(typeof(TextMesh))]
public class LocalizedTextMesh : MonoBehaviour
{
    public string keyValue;

    //Awake is called only when the script gets activated, in this case when the gameobject is started
    public void Awake()
    {
        // Runs once with the inspector key. Call LocalizeTextMesh again to apply a different key
        // later.
        LocalizeTextMesh(keyValue);
    }

    /// <summary>
    /// This method find the textmesh and replace the current text to the localized one
    /// </summary>
    /// <param name="keyValue">The Key in the language library to be Localized. If you are using the google spreadsheet options, this is the Key value under the first Row. Key must be unique</param>
    public void LocalizeTextMesh(string keyValue)
    {
        // Only null is rejected. An empty key is still passed to Language.Get.
        if (keyValue == null)
        {
            Debug.LogError("Please set the KeyValue that should be used for this TextMesh (" + gameObject.name + ")");
            return;
        }

        // RequireComponent keeps a TextMesh on this object, so the lookup is not null-checked.
        TextMesh tMesh = gameObject.GetComponent<TextMesh>(); //Get the object and component
        tMesh.text = Language.Get(keyValue); //Replace the current text with the localized one
    }
}
