namespace ClickerFishing.Systems.SaveLoad
{
    /// <summary>
    /// A way of writing and reading one kind of save object, by file name without extension.
    /// </summary>
    public interface ISaveLoad<T> where T : class
    {
        string FileExtension { get; }

        bool DoesSaveExist(string fileName);

        T Load(string fileName);

        void Save(T objectToSave, string fileName);
    }
}
