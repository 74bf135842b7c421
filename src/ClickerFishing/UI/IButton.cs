namespace ClickerFishing.UI
{
    /// <summary>
    /// A HUD button that can draw attention to itself and reacts to a press.
    /// </summary>
    public interface IButton
    {
        void Alert();

        void OnButtonPressed();

        void StopAlert();
    }
}
