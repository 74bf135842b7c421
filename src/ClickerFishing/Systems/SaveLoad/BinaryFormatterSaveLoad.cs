/*
 * Implements ISaveLoad by writing an object with .NET's BinaryFormatter to a file under Unity's
 * persistent data path and reading it back. Every method builds the full path through
 * GetSaveFilePath, so the extension is added in one place.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace ClickerFishing.Systems.SaveLoad
{
    public class BinaryFormatterSaveLoad<T> : ISaveLoad<T> where T : class
    {
        public string FileExtension
        {
            get
            {
                return ".dat";
            }
        }

        public string GetSaveFilePath(string fileName)
        {
            // For fileName "save" this gives persistentDataPath/save.dat, so callers pass the name
            // without the extension.
            return Path.Combine(Application.persistentDataPath, fileName) + FileExtension;
        }

        public bool DoesSaveExist(string fileName)
        {
            return File.Exists(GetSaveFilePath(fileName));
        }

        public T Load(string fileName)
        {
            // This stays null when no file exists, so a missing save returns null rather than
            // throwing. A file holding a different type makes the cast throw.
            T returnObject = null;
            if (DoesSaveExist(fileName))
            {
                byte[] bytes = File.ReadAllBytes(GetSaveFilePath(fileName));

                var formatter = new BinaryFormatter();
                using (var ms = new MemoryStream(bytes))
                {
                    returnObject = (T)formatter.Deserialize(ms);
                }
            }

            return returnObject;
        }

        public void Save(T objectToSave, string fileName)
        {
            var formatter = new BinaryFormatter();
            using (var ms = new MemoryStream())
            {
                formatter.Serialize(ms, objectToSave);
                File.WriteAllBytes(GetSaveFilePath(fileName), ms.GetBuffer());
            }
        }
    }
}
