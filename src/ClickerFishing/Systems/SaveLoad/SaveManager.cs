/*
 * Wraps one ISaveLoad<GameData> and passes save, load and existence checks on to it. A different
 * storage format is used by passing a different implementation to the constructor. GetSaveName
 * works on its own: it scans the persistent data folder for files with that implementation's
 * extension.
 */
using UnityEngine;
using System.IO;
using ClickerFishing.Data;
using ClickerFishing.UI;

namespace ClickerFishing.Systems.SaveLoad
{
    //Responsible for saving data with our save loading systems.
    public class SaveManager
    {
        private readonly ISaveLoad<GameData> _saveLoad;

        public string FileExtension
        {
            get
            {
                return _saveLoad.FileExtension;
            }
        }

        public SaveManager(ISaveLoad<GameData> saveLoad)
        {
            _saveLoad = saveLoad;
        }

        public void Save(GameData data, string saveFileName)
        {
            _saveLoad.Save(data, saveFileName);
        }

        public GameData Load(string fileName)
        {
            return _saveLoad.Load(fileName);
        }

        public bool DoesSaveExist(string fileName)
        {
            return _saveLoad.DoesSaveExist(fileName);
        }

        public string GetSaveName()
        {
            string saveName = string.Empty;
            DirectoryInfo d = new DirectoryInfo(Application.persistentDataPath);
            // When several files match, each loop pass overwrites saveName, so the result is the
            // last file in the listing. With no match it returns the empty string, and for
            // save.dat it returns save.
            FileInfo[] Files = d.GetFiles("*" + FileExtension);
            foreach (FileInfo file in Files)
            {
                string savedFileName = file.Name;
                //reset name, easier for displaying next time
                savedFileName = savedFileName.Replace(FileExtension, string.Empty);
                saveName = savedFileName;
            }

            return saveName;
        }
    }
}
