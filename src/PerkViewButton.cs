using ClickerFishing.UI;
using ClickerFishing.Systems;
using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// Its Start and Update bodies are empty.
/// </summary>
public class PerkViewButton : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
