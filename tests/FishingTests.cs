using System.Collections.Generic;
using System.Linq;
using ClickerFishing.Data;
using ClickerFishing.Host;
using ClickerFishing.Systems;
using ClickerFishing.UI;
using TMPro;
using UnityEngine;
using Xunit;

namespace ClickerFishing.Tests
{
    /// <summary>
    /// Jobs A2-A5: catching fish by tapping, idle income, switching views and the sleeping angler,
    /// played through the host's scene 1.
    /// </summary>
    public class FishingTests
    {
        static GameManager Game => Globals.Instance.GameManager;
        static Player Angler => Globals.Instance.Player;
        static CameraMovement Cam => UIManager.Instance.camMovement;
        static HUD Hud => UIManager.Instance.hud;

        static List<FloatingText> FloatingTexts() => Engine.AllObjects
            .Select(go => go.GetComponent<FloatingText>()).Where(t => t != null).ToList();

        static PlayerStateManager.StateType AnglerState => Angler.GetComponentInChildren<PlayerStateManager>().CurrentState;

        static bool ZShown => Angler._zParticles.gameObject.activeInHierarchy;

        /// <summary>A2: a tap catches fish-per-tap fish with a pooled "+N", both animations and the rod sound.</summary>
        [Fact]
        public void TapCatchesFishWithFloatingTextAnimationsAndRodSound()
        {
            GameHost host = TestGame.StartNew();
            int pooled = FloatingTexts().Count;
            AudioSource rod = Angler.FishingRod.GetComponent<AudioSource>();
            Assert.False(rod.isPlaying);

            host.Run("tap");

            Assert.Equal(1m, Game.GetFishCollected());
            Assert.Contains("fishText=1 ", host.Run("look"));
            FloatingText shown = Assert.Single(FloatingTexts(), t => t.gameObject.activeInHierarchy);
            Assert.Equal("+1", shown.GetComponent<TextMeshProUGUI>().text);
            Assert.Equal("player_catchFish", Angler.GetAnimator().CurrentState);
            Assert.Equal("bobber_jump", Angler.FishingRod.GetComponentInChildren<Bobber>().GetComponent<Animator>().CurrentState);
            Assert.True(rod.isPlaying);
            Assert.NotNull(rod.clip);
            Assert.Contains("animation player_catchFish; bobber bobber_jump; floating \"+1\"", host.Run("look"));

            // The text floats for its frames and goes back to the pool; the next tap takes it again.
            host.Run("wait 3.5");
            Assert.DoesNotContain(FloatingTexts(), t => t.gameObject.activeInHierarchy);
            host.Run("tap");
            Assert.Equal(2m, Game.GetFishCollected());
            Assert.Equal(pooled, FloatingTexts().Count);
        }

        /// <summary>A3: placed tools and autorods add fish every second; FPS and FPT on the HUD, pulsed on a rise.</summary>
        [Fact]
        public void ToolsAndAutorodsAddFishEverySecond()
        {
            // Autorod level 2 taps once a second for its effect (1.0) times fish per tap.
            GameHost host = TestGame.StartFinished(data =>
            {
                data.fish = 1000;
                data.playerData.perkDatas.First(p => p.type == PerkBase.PerkType.Autorod).currentLevel = 2;
                data.lakeData.gridSlotDatas.Single(s => s.xIndex == 1 && s.yIndex == 1).type = GridManager.SlotType.Land;
            });
            Assert.Contains("fishPerSecText=1 ", host.Run("look"));
            decimal before = Game.GetFishCollected();
            host.Run("wait 3");
            Assert.InRange(Game.GetFishCollected() - before, 2m, 3m);

            // A hook: FPT 1 + 1 = 2, so the autorod gives 2 a second and the hook 1 more.
            host.Run("click LakeViewButton");
            host.Run("wait 1.5");
            host.Run("tap slot 7");
            host.Run("click PurchaseButton");
            Assert.Equal(Color.white, Hud.fishPerSecText.color);
            host.Run("drag InventoryItem_FishHook slot 7");
            // The rise pulses FPS green.
            Assert.Equal(new Color(0.4627451f, 0.9764706f, 0.7803922f, 1f), Hud.fishPerSecText.color);
            Assert.True(Hud.fishPerSecText.GetComponent<SimplePulse>().enabled);
            host.Run("wait 0.5");
            string look = host.Run("look");
            Assert.Contains("fishPerTapText=2 ", look);
            Assert.Contains("fishPerSecText=3 ", look);

            before = Game.GetFishCollected();
            host.Run("wait 3");
            Assert.InRange(Game.GetFishCollected() - before, 6m, 9m);
        }

        /// <summary>A4: the view buttons and Escape move the camera, swap the panels, the music and the ambiance.</summary>
        [Fact]
        public void ViewButtonsAndEscapeSwitchViews()
        {
            GameHost host = TestGame.StartFinished();

            host.Run("click LakeViewButton");
            host.Run("wait 2.5");
            AssertView(CameraMovement.View.Contraptions, Cam.contraptionViewPosition, UIManager.Instance.contraptionPanel.gameObject,
                "FishingBackgroundHeaven", "LakeAmbianceHeaven");
            Assert.False(UIManager.Instance.mainPanel.gameObject.activeSelf);

            host.Run("key Escape");
            host.Run("wait 2.5");
            AssertView(CameraMovement.View.Main, Cam.mainViewPosition, UIManager.Instance.mainPanel.gameObject,
                "FishingBackgroundMain", "LakeAmbiance");
            Assert.False(UIManager.Instance.contraptionPanel.gameObject.activeSelf);

            host.Run("click PerkViewButton");
            host.Run("wait 2.5");
            AssertView(CameraMovement.View.Upgrades, Cam.upgradeViewPosition, UIManager.Instance.upgradePanel.gameObject,
                "FishingBackgroundUnderwater", "LakeAmbianceUnderwater");

            // The pressed view's button leads back to Main.
            host.Run("click PerkViewButton");
            host.Run("wait 2.5");
            AssertView(CameraMovement.View.Main, Cam.mainViewPosition, UIManager.Instance.mainPanel.gameObject,
                "FishingBackgroundMain", "LakeAmbiance");
            Assert.False(UIManager.Instance.upgradePanel.gameObject.activeSelf);

            // In Main, Escape closes popups and stays.
            host.Run("click SettingsButton");
            Assert.True(Hud.settings.gameObject.activeSelf);
            host.Run("key Escape");
            host.Run("wait 0.5");
            Assert.False(Hud.settings.gameObject.activeSelf);
            Assert.Equal(CameraMovement.View.Main, Cam.currentView);
        }

        static void AssertView(CameraMovement.View view, Vector3 position, GameObject panel, string music, string ambiance)
        {
            Assert.Equal(view, Cam.currentView);
            Assert.False(Cam.isMoving);
            Assert.Equal(position, Cam.transform.position);
            Assert.True(panel.activeSelf);
            Assert.Equal(music, Cam.musicSource.clip.name);
            Assert.Equal(ambiance, Cam.ambianceSource.clip.name);
            Assert.True(Cam.musicSource.isPlaying && Cam.ambianceSource.isPlaying);
        }

        /// <summary>A5: 3 s without a tap put the angler to sleep (not during Tap10x); a tap wakes him.</summary>
        [Fact]
        public void AnglerSleepsWhenIdleAndWakesOnTap()
        {
            GameHost host = TestGame.StartNew();
            host.Run("wait 4");
            Assert.Equal(PlayerStateManager.StateType.Idle, AnglerState);
            Assert.False(ZShown);

            for (int i = 0; i < 10; i++)
            {
                host.Run("tap");
            }
            host.Run("wait 3.5");
            Assert.Equal(PlayerStateManager.StateType.Sleeping, AnglerState);
            Assert.True(ZShown);
            Assert.Contains("angler Sleeping (Z)", host.Run("look"));

            host.Run("tap");
            Assert.Equal(PlayerStateManager.StateType.Idle, AnglerState);
            Assert.False(ZShown);
            Assert.Equal(11m, Game.GetFishCollected());
            host.Run("wait 2");
            Assert.Equal(PlayerStateManager.StateType.Idle, AnglerState);
        }
    }
}
