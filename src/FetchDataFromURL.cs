/*
 * Downloads a remote text file on Start and shows or hides this object depending on whether the
 * file contains showPromoButton=true or showPromoButton=false. A download error hides the object.
 */
using System.Collections;
using UnityEngine;

public class FetchDataFromURL : MonoBehaviour
{
    public string url = "http://www.promo-config.example/clickbait/taptofishconfig.txt";

    void Start()
    {
        StartCoroutine(FetchData((showButton) => {
            gameObject.SetActive(showButton);
        }));
    }

    private IEnumerator FetchData(System.Action<bool> callBack)
    {
        WWW w = new WWW(url);
        yield return w;

        if (w.error != null)
        {
            Debug.LogWarning("FetchDataFromURL: " + w.error);
            this.gameObject.SetActive(false);
        }
        else
        {
            // If the text has neither setting, the callback never runs and the object keeps its
            // current active state.
            if (w.text.Contains("showPromoButton=true"))
            {
                callBack(true);
            }
            else if (w.text.Contains("showPromoButton=false"))
            {
                callBack(false);
            }
        }
    }
}
