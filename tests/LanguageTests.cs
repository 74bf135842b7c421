using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace ClickerFishing.Tests
{
    /// <summary>
    /// F5/F6: the game's Language class answers texts from the string tables, switches between EN
    /// and ES, fills placeholders and keeps the player's choice for the next start.
    /// </summary>
    public class LanguageTests
    {
        [Fact]
        public void SwitchLanguageChangesTextsFillsParamsAndIsKept()
        {
            string dir = Path.Combine(Path.GetTempPath(), "clickerfishing-lang-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("CLICKERFISHING_DATA", dir);
            UnityEngine.Engine.Reset();

            try
            {
                // A fresh start with no saved choice: the system language (English) is used.
                ForgetLoadedTable();
                Assert.Equal("Settings", Language.Get("Settings_Title"));
                Assert.Equal("Lake 3", Language.GetWithParams("Grid_Lake", 3));

                Language.SwitchLanguage(LanguageCode.ES);
                Assert.Equal("Ajustes", Language.Get("Settings_Title"));
                Assert.Equal("Lago 3", Language.GetWithParams("Grid_Lake", 3));
                Assert.Equal("La lluvia termina en 5min", Language.GetWithParams("Rain_Remaining", new object[] { "5min" }));

                // A missing key answers itself.
                Assert.Equal("No_Such_Key", Language.Get("No_Such_Key"));

                // Restart: the stand-in's statics are cleared and the table is loaded again; the
                // choice saved by SwitchLanguage is used.
                UnityEngine.Engine.Reset();
                ForgetLoadedTable();
                Assert.Equal("Ajustes", Language.Get("Settings_Title"));
            }
            finally
            {
                Language.SwitchLanguage(LanguageCode.EN);
            }

            Assert.Equal("Settings", Language.Get("Settings_Title"));
        }

        /// <summary>
        /// Makes the next Language call load the settings and table again, as on a new start.
        /// </summary>
        private static void ForgetLoadedTable()
        {
            FieldInfo strings = typeof(Language).GetField("_strings", BindingFlags.NonPublic | BindingFlags.Static);
            strings.SetValue(null, null);
        }
    }
}
