namespace ClickerFishing.UI
{
    /// <summary>
    /// A panel that buttons and views can open and close.
    /// </summary>
    public interface IPanel
    {
        void Open();

        void Close();
    }
}
