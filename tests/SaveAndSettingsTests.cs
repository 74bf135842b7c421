using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ClickerFishing.Data;
using ClickerFishing.Host;
using ClickerFishing.Systems;
using ClickerFishing.Systems.SaveLoad;
using ClickerFishing.UI;
using TMPro;
using UnityEngine;
using Xunit;

namespace ClickerFishing.Tests
{
    /// <summary>
    /// Jobs F1-F6: saving and loading, fish earned while away, reminders, mute, language and the
    /// number and time forms, played through the host's scenes.
    /// </summary>
    public class SaveAndSettingsTests
    {
        static GameManager Game => Globals.Instance.GameManager;
        static CameraMovement Cam => UIManager.Instance.camMovement;
        static SettingsPanel Settings => UIManager.Instance.hud.settings;

        static GridSlotData Tile(GameData data, int n) =>
            data.lakeData.gridSlotDatas.Single(s => s.yIndex * 6 + s.xIndex == n);

        static GameHost Restart(GameHost host)
        {
            host.Run("quit");
            host = GameHost.Start(host.DataPath);
            host.Run("wait 3");
            return host;
        }

        /// <summary>
        /// F1: leave, autosave and quit write GameData.dat; the next start restores every part of
        /// it (what changes with time aside).
        /// </summary>
        [Fact]
        public void LeaveAutosaveAndQuitSaveAndTheNextStartRestoresEveryPart()
        {
            GameHost host = TestGame.StartFinished(data =>
            {
                data.fish = 100000;
                data.goldFish = 200;
                Tile(data, 7).type = GridManager.SlotType.Land;
                // No tap event gets ready meanwhile: a ready event's type is rolled again on load.
                data.eventData.timeUntilNextTappingEvent = 3600;
            });
            var saves = new BinaryFormatterSaveLoad<GameData>();

            // A tile cleared with a hook on it, a perk level, rain, music and sound muted.
            host.Run("click LakeViewButton");
            host.Run("wait 1.5");
            host.Run("tap slot 7");
            host.Run("click PurchaseButton");
            host.Run("drag InventoryItem_FishHook slot 7");
            host.Run("click LakeViewButton");
            host.Run("wait 2");
            host.Run("click PerkViewButton");
            host.Run("wait 2");
            host.Run("click UpgradeButton_Autorod");
            host.Run("click PerkViewButton");
            host.Run("wait 2");
            host.Run("click RainButton");
            host.Run("click RainBuff1Button");
            host.Run("click SettingsButton");
            host.Run("click MuteMusicButton");
            host.Run("click MuteSoundButton");
            host.Run("key Escape");
            host.Run("wait 1");

            File.Delete(saves.GetSaveFilePath("GameData"));
            Assert.Contains("log: Saved", host.Run("leave"));
            GameData left = saves.Load("GameData");
            Assert.Equal(Game.GetFishCollected(), left.fish);
            Assert.Equal(190, left.goldFish);
            Assert.InRange((DateTime.Now - left.timeAtAppExit).TotalSeconds, 0, 5);
            Assert.Equal(ToolBase.Tool.FishHook, Tile(left, 7).toolData.toolType);
            Assert.Equal(1, left.playerData.perkDatas.Single(p => p.type == PerkBase.PerkType.Autorod).currentLevel);
            Assert.InRange(left.eventData.rainDuration, 3500f, 3600f);
            Assert.True(left.settingsData.musicMuted && left.settingsData.soundMuted);
            host.Run("return");

            // The autosave comes after five minutes of game time (run here in whole-second frames).
            File.Delete(saves.GetSaveFilePath("GameData"));
            Engine.TimeStep = 1f;
            Assert.Contains("log: Autosaved", host.Run("wait 301"));
            Engine.TimeStep = Engine.DefaultTimeStep;
            Assert.True(saves.DoesSaveExist("GameData"));

            Assert.Contains("log: Saved", host.Run("quit"));
            GameData quit = saves.Load("GameData");
            host = GameHost.Start(host.DataPath);
            host.Run("wait 3");

            // The game is back as it was left: counters, the tool, the perk, rain and mute.
            Assert.InRange(Game.GetFishCollected() - quit.fish, 0m, 20m);
            Assert.Equal(190, Game.GoldFish);
            GridSlot slot = GameHost.Slots()[7];
            Assert.Equal(ToolBase.Tool.FishHook, slot.tool.toolType);
            Assert.Equal(1, Globals.Instance.Player.Autorods.Single().CurrentLevel);
            Assert.True(Globals.Instance.EventManager.rainEvent.IsActivated());
            Assert.True(Globals.Instance.AudioManager.MusicMuted && Globals.Instance.AudioManager.SoundMuted);
            Assert.Equal(0f, Cam.musicSource.volume);
            Assert.Equal(0f, Cam.ambianceSource.volume);

            // Saved again, every part is what the last run saved.
            host.Run("quit");
            GameData again = saves.Load("GameData");
            var differences = new List<string>();
            Compare("data", quit, again, differences);
            var timeDriven = new[] { "data.eventData.rainDuration", "data.eventData.tappingEventProgress", "data.fish", "data.timeAtAppExit" };
            Assert.Empty(differences.Except(timeDriven));
        }

        /// <summary>The paths of the values that differ between two saves.</summary>
        static void Compare(string path, object a, object b, List<string> differences)
        {
            if (a == null || b == null)
            {
                if ((a == null) != (b == null))
                {
                    differences.Add(path);
                }
                return;
            }
            Type type = a.GetType();
            if (type.IsPrimitive || type.IsEnum || a is string || a is decimal || a is DateTime)
            {
                if (!a.Equals(b))
                {
                    differences.Add(path);
                }
                return;
            }
            if (a is IList list)
            {
                var other = (IList)b;
                if (list.Count != other.Count)
                {
                    differences.Add(path + ".Count");
                }
                for (int i = 0; i < Math.Min(list.Count, other.Count); i++)
                {
                    Compare(path + "[" + i + "]", list[i], other[i], differences);
                }
                return;
            }
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                Compare(path + "." + field.Name, field.GetValue(a), field.GetValue(b), differences);
            }
        }

        /// <summary>
        /// F2: a save left three hours ago pays the first hour in full and the rest damped, in the
        /// away popup; the ad doubles it; leave and return pay the time away too, rain included; the
        /// focus gained at launch pays nothing more.
        /// </summary>
        [Fact]
        public void FishEarnedWhileAwayArePaidShownAndDoubledByAnAd()
        {
            // One fish a second from an autorod (level 2: effect 1 x 1 fish per tap).
            GameHost host = TestGame.StartFinished(data =>
            {
                data.playerData.perkDatas.First(p => p.type == PerkBase.PerkType.Autorod).currentLevel = 2;
                data.timeAtAppExit = DateTime.Now.AddHours(-3);
                data.goldFish = 100;
            });
            FishGainedAfkPanel popup = UIManager.Instance.fishGainedWhileAwayPopup;
            Assert.True(popup.gameObject.activeSelf);
            // A device gives the game focus as it starts.
            host.Run("return");
            decimal gained = Game.GetFishCollected();
            // 3600 + 7200 x 3^-0.75
            Assert.InRange(gained, 6750m, 6770m);
            string look = host.Run("look");
            Assert.Contains("\"While you were away you caught\" | \"[fish02]6.75K\"", look);
            Assert.Contains("WatchAdButton", look);

            // The stand-in's video is requested, becomes available, plays and pays the same again.
            host.Run("wait 4");
            decimal beforeAd = Game.GetFishCollected();
            Assert.Contains("Ad: playing rewarded video", host.Run("click WatchAdButton"));
            Assert.Contains("CLOSE_FINISHED", host.Run("wait 4"));
            Assert.InRange(Game.GetFishCollected() - beforeAd, gained, gained + 5m);
            look = host.Run("look");
            Assert.Contains("\"[fish02]13.51K\"", look);
            Assert.DoesNotContain("WatchAdButton", look);
            host.Run("click OkButton");
            Assert.False(popup.gameObject.activeSelf);

            // Leave and return half an hour later (the game reads the wall clock: the moment it
            // was left is moved back).
            host.Run("leave");
            BackgroundManager background = UnityEngine.Object.FindObjectOfType<BackgroundManager>();
            SceneKit.Set(background, "_dateTimeWhenPaused", SceneKit.Get<DateTime>(background, "_dateTimeWhenPaused").AddMinutes(-30));
            decimal beforeReturn = Game.GetFishCollected();
            host.Run("return");
            host.Run("wait 1");
            Assert.True(popup.gameObject.activeSelf);
            Assert.Contains("\"[fish02]1.80K\"", host.Run("look"));
            Assert.InRange(Game.GetFishCollected() - beforeReturn, 1800m, 1803m);

            // Two hours of rain bought, then three hours away: the first hour rains (x2), then
            // an hour of rain (x2) and an hour without, damped: 7200 + (7200 + 3600) x 3^-0.75.
            host.Run("click OkButton");
            host.Run("click RainButton");
            host.Run("click RainBuff1Button");
            host.Run("click RainBuff1Button");
            host.Run("leave");
            SceneKit.Set(background, "_dateTimeWhenPaused", SceneKit.Get<DateTime>(background, "_dateTimeWhenPaused").AddHours(-3));
            beforeReturn = Game.GetFishCollected();
            host.Run("return");
            host.Run("wait 1");
            Assert.InRange(Game.GetFishCollected() - beforeReturn, 11920m, 11960m);
        }

        /// <summary>
        /// F3: leaving with rain and a gold timer running schedules both reminders in the current
        /// language; with nothing running, none; a time skip cancels them.
        /// </summary>
        [Fact]
        public void RemindersAreScheduledOnLeavingInTheCurrentLanguage()
        {
            GameHost host = TestGame.StartFinished(data =>
            {
                data.goldFish = 100;
                data.goldSlotsTransformed = 2;
                Tile(data, 7).type = GridManager.SlotType.GoldenLand;
            });
            host.Run("leave");
            Assert.Empty(LocalNotification.Scheduled);
            host.Run("return");

            host.Run("click RainButton");
            host.Run("click RainBuff1Button");
            host.Run("click LakeViewButton");
            host.Run("wait 1.5");
            host.Run("tap slot 7");
            host.Run("click PurchaseButton");
            host.Run("leave");
            LocalNotification.Notification rain = LocalNotification.Scheduled[2];
            Assert.Equal("The rain has stopped", rain.Title);
            Assert.Equal("Your rain is over. Come back and make it rain again!", rain.Message);
            Assert.InRange(rain.Delay, 3590, 3600);
            LocalNotification.Notification gold = LocalNotification.Scheduled[1];
            Assert.Equal("Golden tile ready!", gold.Title);
            Assert.InRange(gold.Delay, 595, 600);
            host.Run("return");

            host.Run("click SettingsButton");
            host.Run("click LanguageButton");
            host.Run("click LanguageButton_ES");
            host.Run("click LanguagePanel/CloseButton");
            host.Run("click SettingsPanel/CloseButton");
            host.Run("leave");
            Assert.Equal("Ha dejado de llover", LocalNotification.Scheduled[2].Title);
            Assert.Equal("¡Casilla dorada lista!", LocalNotification.Scheduled[1].Title);
            host.Run("return");

            host.Run("click LakeViewButton");
            host.Run("wait 1.5");
            host.Run("click TimeSkipButton");
            host.Run("click TimeSkip2Button");
            Assert.Empty(LocalNotification.Scheduled);
        }

        /// <summary>F4: mute music and mute sound silence their sources, switch the icons, and are restored on the next start.</summary>
        [Fact]
        public void MuteMusicAndSoundAreKeptAndRestored()
        {
            GameHost host = TestGame.StartFinished();
            host.Run("click SettingsButton");
            host.Run("click MuteMusicButton");
            host.Run("click MuteSoundButton");
            Assert.Equal(0f, Cam.musicSource.volume);
            Assert.Equal(0f, Cam.ambianceSource.volume);
            Assert.Equal(0f, Cam.rainSource.volume);
            Assert.True(Settings.iconMusicOff.activeSelf && !Settings.iconMusicOn.activeSelf);
            Assert.True(Settings.iconAudioOff.activeSelf && !Settings.iconAudioOn.activeSelf);

            host = Restart(host);
            Assert.True(Globals.Instance.AudioManager.MusicMuted && Globals.Instance.AudioManager.SoundMuted);
            Assert.Equal(0f, Cam.musicSource.volume);
            Assert.Equal(0f, Cam.ambianceSource.volume);
            host.Run("tap");
            Assert.False(Globals.Instance.Player.FishingRod.GetComponent<AudioSource>().isPlaying);
            host.Run("click SettingsButton");
            Assert.True(Settings.iconMusicOff.activeSelf && Settings.iconAudioOff.activeSelf);

            host.Run("click MuteMusicButton");
            host.Run("click MuteSoundButton");
            Assert.Equal(0.5f, Cam.musicSource.volume);
            Assert.Equal(0.5f, Cam.ambianceSource.volume);
            Assert.True(Settings.iconMusicOn.activeSelf && Settings.iconAudioOn.activeSelf);
            host = Restart(host);
            Assert.False(Globals.Instance.AudioManager.MusicMuted || Globals.Instance.AudioManager.SoundMuted);
            Assert.Equal(0.5f, Cam.musicSource.volume);
        }

        /// <summary>
        /// F5: switching to ES refreshes every shown label (also with the investing panel opened
        /// once and a water tile selected), and the choice is kept on the next start; EN switches
        /// back.
        /// </summary>
        [Fact]
        public void LanguageSwitchRefreshesEveryLabelAndIsKept()
        {
            GameHost host = TestGame.StartFinished(data =>
            {
                data.fish = 1000;
                data.playerData.perkDatas.First(p => p.type == PerkBase.PerkType.LowRiskFinvesting).currentLevel = 1;
                data.investingData.lowRiskTrackUnlocked = true;
                Tile(data, 7).type = GridManager.SlotType.Land;
            });
            host.Run("click InvestingButton");
            host.Run("click InvestingPanel/CloseButton");
            host.Run("click LakeViewButton");
            host.Run("wait 1.5");
            host.Run("tap slot 7");
            host.Run("click PurchaseButton");
            host.Run("tap slot 7");

            host.Run("click SettingsButton");
            host.Run("click LanguageButton");
            Assert.StartsWith("\"Language\"", PanelTexts(host.Run("look"), "SettingsPanel/LanguagePanel"));
            Assert.DoesNotContain("Exception", host.Run("click LanguageButton_ES"));
            string look = host.Run("look");
            Assert.Equal("\"Ajustes\" | \"Versión 1.0\"", PanelTexts(look, "SettingsPanel"));
            Assert.Equal("\"Idioma\" | \"English\" | \"Español\"", PanelTexts(look, "SettingsPanel/LanguagePanel"));
            Assert.Equal("\"Lago 1\"", PanelTexts(look, "ContraptionPanel"));
            Assert.Equal("\"Agua poco profunda\" | \"Agua poco profunda. Coloca aquí aparejos y artilugios.\"",
                PanelTexts(look, "ContraptionPanel/LandTileInfoWindow"));

            host.Run("click LanguagePanel/CloseButton");
            host.Run("click SettingsPanel/CloseButton");
            host.Run("click PerkViewButton");
            host.Run("wait 4");
            look = host.Run("look");
            Assert.Contains("\"Ventajas\" | \"Caña automática\"", look);
            host.Run("key Escape");
            host.Run("wait 2");
            host.Run("click InvestingButton");
            Assert.Contains("\"Depositar\"", host.Run("look"));

            host = Restart(host);
            host.Run("click SettingsButton");
            Assert.Contains("texts: \"Ajustes\"", host.Run("look"));
            host.Run("click LanguageButton");
            host.Run("click LanguageButton_EN");
            Assert.Contains("texts: \"Settings\"", host.Run("look"));
            host.Run("click LanguagePanel/CloseButton");
            host.Run("click SettingsPanel/CloseButton");
            host.Run("click LakeViewButton");
            host.Run("wait 1.5");
            Assert.Contains("texts: \"Lake 1\"", host.Run("look"));
        }

        /// <summary>The texts `look` lists for the panel Canvas/NAME.</summary>
        static string PanelTexts(string look, string name)
        {
            string[] lines = look.Split('\n');
            int i = Array.FindIndex(lines, l => l.TrimEnd('\r').EndsWith(" Canvas/" + name, StringComparison.Ordinal));
            Assert.True(i >= 0, name + " is not shown");
            string texts = lines[i + 1].TrimEnd('\r').Trim();
            return texts.StartsWith("texts: ", StringComparison.Ordinal) ? texts.Substring("texts: ".Length) : string.Empty;
        }

        /// <summary>F1: fish loaded from the save are saved again in full, also with no income and no tap since, and also while they are still being added.</summary>
        [Fact]
        public void LoadedFishAreSavedAgainInFull()
        {
            GameHost host = TestGame.StartFinished(data => data.fish = 100000);
            host.Run("quit");
            Assert.Equal(100000m, decimal.Round(new BinaryFormatterSaveLoad<GameData>().Load("GameData").fish));

            host = GameHost.Start(host.DataPath);
            host.Run("wait 2.1"); // scene 1 has just loaded
            host.Run("quit");
            Assert.Equal(100000m, decimal.Round(new BinaryFormatterSaveLoad<GameData>().Load("GameData").fish));
        }

        /// <summary>F5: the tutorial's speech bubble follows a language switch.</summary>
        [Fact]
        public void TutorialBubbleFollowsTheLanguage()
        {
            GameHost host = TestGame.StartNew();
            Assert.Contains("\"Tap the water to catch 10 fish!\"", host.Run("look"));
            host.Run("click SettingsButton");
            host.Run("click LanguageButton");
            host.Run("click LanguageButton_ES");
            host.Run("click LanguagePanel/CloseButton");
            host.Run("click SettingsPanel/CloseButton");
            Assert.Contains("\"¡Toca el agua para pescar 10 peces!\"", host.Run("look"));
        }

        /// <summary>F6: counters in the suffix form and times in d/h/m/s, in the current language.</summary>
        [Fact]
        public void CountersAndTimesUseTheSuffixAndTimeForms()
        {
            GameHost host = TestGame.StartFinished(data =>
            {
                data.fish = 1234567890;
                data.goldFish = 1234567;
            });
            host.Run("wait 1");
            host.Run("click RainButton");
            host.Run("click RainBuff1Button");
            host.Run("click RainButton");
            string look = host.Run("look");
            Assert.Contains("fishText=1.23B ", look);
            Assert.Contains("goldFishText=1.23M ", look);
            Assert.Contains("\"Rain ends in 59m 59s\"", look);

            host.Run("key Escape");
            host.Run("click SettingsButton");
            host.Run("click LanguageButton");
            host.Run("click LanguageButton_ES");
            host.Run("click LanguagePanel/CloseButton");
            host.Run("click SettingsPanel/CloseButton");
            host.Run("click RainButton");
            look = host.Run("look");
            Assert.Contains("fishText=1.23MM ", look);
            Assert.Contains("\"La lluvia termina en 59min 59s\"", look);
            Assert.Equal("1d 1h 1min", NumberFormatter.FormatTimeLeft(90061f));
            Assert.Equal("-", NumberFormatter.FormatTimeLeft(0.5f));
        }
    }
}
