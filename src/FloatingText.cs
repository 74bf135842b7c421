/*
 * Moves a pooled text object upward and fades it for a fixed number of frames, then hands it back
 * to the global pool. Activate places the object, restores full alpha and enables it. InitFading
 * then sets the speeds and starts the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ClickerFishing;
using ClickerFishing.Systems;

public class FloatingText : MonoBehaviour
{
    #region Serializable Variables

    public float floatingTextMoveAmount = 60f;
    public float floatingTextMoveSpeed = 3f;
    public float floatingTextFadeSpeed = 2f;

    #endregion

    #region Non-Serializable Variables

    private CanvasGroup _canvasGroup;

    #endregion

    #region MonoBehaviour Functions

    private void Awake()
    {
        _canvasGroup = GetComponent<CanvasGroup>();
    }

    #endregion

    #region Public Functions

    public void Activate(Vector3 position)
    {
        transform.position = position;
        _canvasGroup.alpha = 1;
        gameObject.SetActive(true);
    }

    public void InitFading(float moveSpeed, float fadeSpeed)
    {
        floatingTextMoveSpeed = moveSpeed;
        floatingTextFadeSpeed = fadeSpeed;
        // Activate must come first, because a coroutine cannot start on an inactive object.
        StartCoroutine(FadeAndFloatText());
    }

    #endregion

    #region Coroutine Functions

    public IEnumerator FadeAndFloatText()
    {
        var floatingTextCanvasGroup = GetComponent<CanvasGroup>();

        // The loop counts frames, not seconds: the default of 60 means 60 frames, whatever the
        // frame rate.
        for (int i = 0; i < floatingTextMoveAmount; i++)
        {
            transform.position += new Vector3(0, floatingTextMoveSpeed * Time.deltaTime);
            // Fading starts after the first 11 frames. At 60 fps and a fade speed of 2, each later
            // frame subtracts about 0.033, or about 1.63 over the 49 remaining frames.
            if (i > 10)
                floatingTextCanvasGroup.alpha -= floatingTextFadeSpeed * Time.deltaTime;
            yield return null;
        }
        Globals.Instance.Pools.FloatingTextPool.ReturnObjectToPool(this);
    }

    #endregion
}
