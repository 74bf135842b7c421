namespace ClickerFishing.UI
{
    /// <summary>
    /// A popup that can be shown and hidden.
    /// </summary>
    public interface IPopup
    {
        void Open();

        void Close();
    }
}
