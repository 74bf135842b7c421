/*
 * Component with empty Start and Update bodies, so attaching it does nothing.
 */
using ClickerFishing.Systems.SaveLoad;
using UnityEngine;

public class JSONSaveLoad : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
