using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ClickerFishing.Data;
using ClickerFishing.Host;
using ClickerFishing.Systems;
using ClickerFishing.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using EventType = ClickerFishing.EventManager.TappingEventType;
using ShopState = ClickerFishing.Shop.Shop;

namespace ClickerFishing.Tests
{
    /// <summary>
    /// Jobs D1-D12: the tap events, rain and time skips, the shop over the store stand-in (which pays
    /// only when the test says so), the bowl, the prompts, consent, cross promotion and the remote
    /// promo flag, each run through the host's scenes.
    /// </summary>
    public class EventsAndShopTests
    {
        private static GameManager Game => Globals.Instance.GameManager;
        private static EventManager Events => Globals.Instance.EventManager;
        private static GameData Data => Global.Instance.CurrentGameData;

        /// <summary>D1: the progress fills until the event is ready; its type is rolled, saved and shown.</summary>
        [Fact]
        public void TapEventTimerFillsUntilTheEventIsReady()
        {
            GameHost host = TestGame.StartFinished(data => data.eventData.tappingEventProgress = 50);
            host.Run("click TapEventButton");
            Assert.Contains("LaunchEventButton (not interactable)", host.Run("look"));
            Assert.False(Events.TappingEventReady);
            Assert.Equal((int)(60 - Data.eventData.tappingEventProgress), Events.TappingEventCooldownLeft()); // the first wait is 60 s

            host.Run("wait 10");
            string look = host.Run("look");
            Assert.True(Events.TappingEventReady);
            Assert.Contains("\"Ready!\"", look);
            Assert.Contains("buttons: LaunchEventButton, CloseButton", look);
            EventType type = Data.eventData.nextEventType;
            Assert.NotEqual(EventType.Null, type);
            TapEventButton button = UIManager.Instance.mainPanel.tapEventButton;
            Assert.Equal(type == EventType.BigFish ? "_bigFishSprite" : "_rainbowSprite", SceneKit.Get<Image>(button, "_icon").sprite.name);
            Assert.True(button.notification.gameObject.activeSelf);
        }

        /// <summary>D1: with FishSense, about one tap in 100 moves the progress on by the perk's seconds.</summary>
        [Fact]
        public void FishSenseTapsShortenTheWait()
        {
            GameHost host = TestGame.StartFinished(data => data.playerData.perkDatas.First(p => p.type == PerkBase.PerkType.FishSense).currentLevel = 5);
            float progress = Data.eventData.tappingEventProgress;
            float start = Time.time;
            for (int i = 0; i < 200; i++)
            {
                host.Run("tap");
            }
            float gained = Data.eventData.tappingEventProgress - progress - (Time.time - start);
            Assert.True(gained > 4.9f, "gained " + gained);
            Assert.Equal(5f * MathF.Round(gained / 5f), gained, 1);
            Assert.Equal("-5", SceneKit.Get<TextMeshProUGUI>(UIManager.Instance.mainPanel.tapEventButton, "_fishSenseText").text);
        }

        /// <summary>D2: a rainbow doubles the fish per tap for 30 s; a lucky tap gives a gold fish, into the bowl too.</summary>
        [Fact]
        public void RainbowDoublesTapsAndGivesGoldFish()
        {
            GameHost host = ReadyEvent(EventType.Rainbow);
            host.Run("click TapEventButton");
            Assert.True(Events.rainbowEvent.IsActivated());
            Assert.Contains("fishPerTapText=2  fishPerTapMultiplierText=x2.0", host.Run("look"));

            Events.rainbowEvent.goldFishChancePerTap = 100f; // every tap is lucky
            decimal fish = Game.GetFishCollected();
            for (int i = 0; i < 5; i++)
            {
                host.Run("tap");
            }
            host.Run("wait 1");
            Assert.Equal(fish + 10, Game.GetFishCollected());
            Assert.Equal(5, Game.GoldFish);
            Assert.Equal(25, ShopState.GoldFishInBowl);
            Assert.Contains("goldFishInBowlText=28", host.Run("look"));

            host.Run("wait 30");
            Assert.False(Events.rainbowEvent.IsActivated());
            Assert.Equal(1f, Game.CurrentActiveFishMultiplier);
            Assert.Contains("fishPerTapMultiplierText=x1.0", host.Run("look"));
            Assert.True(UIManager.Instance.mainPanel.tapEventButton.GetComponent<Button>().interactable);
        }

        /// <summary>D3: taps push the meter up to a catch: gold fish at once, the fish after the delay, texts shown.</summary>
        [Fact]
        public void BigFishIsCaughtByTappingTheMeterUp()
        {
            GameHost host = ReadyEvent(EventType.BigFish);
            host.Run("click TapEventButton");
            Assert.Contains("meter BigFishMeter 25 of 0..50", host.Run("look"));
            decimal fish = Game.GetFishCollected();
            host.Run("tap");
            host.Run("tap");
            Assert.Equal(fish, Game.GetFishCollected()); // taps pull the line, they catch nothing
            for (int i = 0; i < 40 && Events.BigFishEventActive(); i++)
            {
                host.Run("tap");
            }
            Assert.False(Events.BigFishEventActive());
            Assert.Equal(1, Game.GoldFish); // the first big fish is size 1
            Assert.Equal(21, ShopState.GoldFishInBowl);

            host.Run("wait 1.6");
            string look = host.Run("look");
            Assert.Contains("text BigFishGainedText \"[fish02]1.00K\"", look);
            Assert.Contains("text BigGoldFishGainedText \"[goldfish01]1\"", look);
            host.Run("wait 13");
            Assert.Equal(fish + 1000, Game.GetFishCollected()); // at least 1000 fish
            Assert.Equal(1, Data.eventData.biggestBigFish);
        }

        /// <summary>D3: without taps the meter drains and the fish escapes: nothing gained, "Fish Escaped!" shown, then faded.</summary>
        [Fact]
        public void BigFishEscapesWithoutTaps()
        {
            GameHost host = ReadyEvent(EventType.BigFish);
            decimal fish = Game.GetFishCollected();
            CanvasGroup result = Events.bigFishEvent.bigFishGainedText.GetComponentInParent<CanvasGroup>();
            result.alpha = 0f; // as a caught fish's fade leaves it
            host.Run("click TapEventButton");
            for (int i = 0; i < 40 && Events.BigFishEventActive(); i++)
            {
                host.Run("wait 0.5");
            }
            Assert.False(Events.BigFishEventActive());
            string look = host.Run("look");
            Assert.DoesNotContain("meter BigFishMeter", look);
            Assert.Contains("text BigFishGainedText \"Fish Escaped!\"", look);
            Assert.DoesNotContain("text BigGoldFishGainedText", look);
            Assert.Equal(1f, result.alpha);
            host.Run("wait 5");
            Assert.DoesNotContain("text Big", host.Run("look"));
            Assert.Equal(1f, result.alpha);
            Assert.Equal(fish, Game.GetFishCollected());
            Assert.Equal(0, Game.GoldFish);
            Assert.Equal(20, ShopState.GoldFishInBowl);
        }

        /// <summary>D4: rain for gold fish: price paid, idle fish doubled for the hour, the timer on the rain button.</summary>
        [Fact]
        public void RainIsBoughtWithGoldFish()
        {
            GameHost host = TestGame.StartFinished(data => data.goldFish = 15);
            host.Run("click RainButton");
            host.Run("click RainBuff1Button");
            Assert.Equal(5, Game.GoldFish);
            Assert.True(Events.rainEvent.IsActivated());
            Assert.Equal(3600f, Events.rainEvent.GetDurationLeft(), 0);
            Assert.Equal(2f, Game.CurrentIdleFishMultiplier);
            string look = host.Run("look");
            Assert.Contains("fishPerSecMultiplierText=x2.0", look);
            Assert.Contains("\"Rain ends in 59m 59s\"", look);
            Assert.Contains("texts: \"59m\"", look);
        }

        /// <summary>D4/D6: short of gold fish a boost opens the bowl when the bowl could pay, else the shop.</summary>
        [Fact]
        public void BoostShortOfGoldFishOpensBowlOrShop()
        {
            GameHost host = TestGame.StartFinished(data => data.goldFish = 5);
            host.Run("click RainButton");
            host.Run("click RainBuff1Button"); // 10: the bowl's 20 would pay
            Assert.Contains("panel Canvas/BowlPanel", host.Run("look"));
            host.Run("click BowlPanel/CloseButton");
            host.Run("click TimeSkipButton");
            host.Run("click TimeSkip2Button"); // 35: more than the bowl holds
            string look = host.Run("look");
            Assert.Contains("panel Canvas/ShopPanel", look);
            Assert.Equal(5, Game.GoldFish);
            Assert.False(Events.rainEvent.IsActivated());
            Assert.False(ShopState.timeSkipActive);
        }

        /// <summary>
        /// D5: a rewarded video (the stand-in plays it) brings an hour of rain once it has finished; the fifth
        /// video of the day brings the long rain and the button goes away.
        /// </summary>
        [Fact]
        public void RainForRewardedVideos()
        {
            GameHost host = TestGame.StartFinished(data => data.rainAdsWatched = 3);
            int started = 0;
            Events.rainEvent.EventStartedEvent += () => started++;
            host.Run("click RainButton");
            host.Run("wait 0.2"); // the video is loaded; the panel stops waiting for it at once
            Assert.Contains("playing rewarded video", host.Run("click WatchAdButton"));
            host.Run("click WatchAdButton"); // pressed again while it plays: still one video
            Assert.False(Events.rainEvent.IsActivated());
            host.Run("wait 3.5");
            Assert.True(Events.rainEvent.IsActivated());
            Assert.Equal(1, started); // one rain, one start
            Assert.Equal(4, Data.rainAdsWatched);
            float rain = Events.rainEvent.GetDurationLeft();
            Assert.InRange(rain, 3590f, 3600f);

            host.Run("click WatchAdButton"); // no video loaded: the time skip's video below brings no rain
            host.Run("click BoostShopPanel/CloseButton");
            host.Run("click TimeSkipButton");
            host.Run("wait 3.5");
            host.Run("click TimeSkipAdButton");
            host.Run("wait 3.5");
            Assert.Equal(4, Data.rainAdsWatched);
            rain = Events.rainEvent.GetDurationLeft();
            host.Run("click RainButton");
            host.Run("wait 0.2");
            host.Run("click WatchAdButton");
            host.Run("wait 3.5");
            Assert.Equal(5, Data.rainAdsWatched);
            Assert.InRange(Events.rainEvent.GetDurationLeft(), rain + 72000f - 10f, rain + 72000f);
            Assert.DoesNotContain("WatchAdButton", host.Run("look"));
        }

        /// <summary>
        /// D6: a time skip for gold fish scrolls in FPS x duration, moves the tap event and the gold timer on,
        /// cancels the reminders and locks input while its effect plays; the ad skip does the same after its video.
        /// </summary>
        [Fact]
        public void TimeSkipsForGoldFishAndForAnAd()
        {
            GameHost host = TestGame.StartFinished(data =>
            {
                data.goldFish = 50;
                PlaceHook(data);
            });
            Assert.Equal(1m, Game.FishPerSecond);
            decimal fish = Game.GetFishCollected();
            float goldTimer = Globals.Instance.GridManager.GoldSlotTimer;
            host.Run("click TimeSkipButton");
            string click = host.Run("click TimeSkip2Button");
            Assert.Contains("Notification 1 cancelled", click);
            Assert.InRange(Data.fish - fish, 14400m, 14400m + 10m); // saved in full while it still scrolls in
            Assert.Equal(15, Game.GoldFish);
            Assert.Contains("input locked", host.Run("look"));
            GameObject effect = UIManager.Instance.hud.timeSkip.timeSkipEffect.gameObject;
            Assert.True(effect.activeSelf);
            host.Run("wait 1.5");
            Assert.Contains("input locked", host.Run("look"));
            host.Run("wait 2");
            Assert.DoesNotContain("input locked", host.Run("look"));
            Assert.False(effect.activeSelf);
            Assert.InRange(Game.GetFishCollected() - fish, 14400m, 14400m + 10m);
            Assert.True(Events.TappingEventReady);
            Assert.Equal(goldTimer - 14400f, Globals.Instance.GridManager.GoldSlotTimer);

            fish = Game.GetFishCollected();
            host.Run("click TimeSkipButton");
            host.Run("wait 3.5"); // the panel asks for a video after 3 s
            Assert.Contains("playing rewarded video", host.Run("click TimeSkipAdButton"));
            Assert.Equal(15, Game.GoldFish);
            host.Run("wait 3.5");
            Assert.Equal(1, Data.timeSkipAdsWatched);
            Assert.Contains("input locked", host.Run("look"));
            host.Run("wait 2.5");
            Assert.InRange(Game.GetFishCollected() - fish, 3600m, 3600m + 20m);
        }

        /// <summary>
        /// D7: the gold-fish packs: unpaid, nothing is granted and the shop stays usable; paid (the test's own
        /// call), the pack's gold fish follow, once.
        /// </summary>
        [Fact]
        public void GoldFishPacksAreGrantedOnlyWhenPaid()
        {
            GameHost host = TestGame.StartFinished();
            host.Run("click ShopButton");
            host.Run("click Tier1Button");
            host.Run("wait 0.2");
            Assert.Contains("Store: purchase of clickerfishing.goldfish.tier1 refused (unpaid)", host.Log);
            host.Run("click Tier4Button");
            host.Run("wait 0.2");
            Assert.Equal(0, Game.GoldFish);
            Assert.Contains("buttons: Tier1Button, Tier2Button, Tier3Button, Tier4Button, CloseButton", host.Run("look"));

            StoreStandIn.PayNextPurchase();
            host.Run("click Tier2Button");
            host.Run("wait 0.2");
            Assert.Contains("Store: purchase of clickerfishing.goldfish.tier2 paid", host.Log);
            Assert.Equal(150, Game.GoldFish);
            Assert.Equal(1, Data.shopData.inAppPurchases);
            host.Run("click Tier2Button");
            host.Run("wait 0.2");
            Assert.Equal(150, Game.GoldFish);
        }

        /// <summary>
        /// D7/D9: the starter bundle offered at FPS 50: unpaid it stays open and grants nothing; paid it grants
        /// its gold fish, rain and time skip and closes.
        /// </summary>
        [Fact]
        public void StarterBundleIsOfferedAndGrantedOnlyWhenPaid()
        {
            GameHost host = TestGame.StartFinished(data =>
            {
                PlaceHook(data);
                data.ascensionMultiplier = 60f;
            });
            Assert.Contains("panel Canvas/BundlePanel", host.Run("look"));
            Assert.Equal(1, Data.starterBundleStep);
            host.Run("click BundlePanel/BuyButton");
            host.Run("wait 0.2");
            Assert.Equal(0, Game.GoldFish);
            Assert.False(Events.rainEvent.IsActivated());
            Assert.False(Data.starterBundleBought);
            Assert.Contains("panel Canvas/BundlePanel", host.Run("look"));

            decimal fish = Game.GetFishCollected();
            StoreStandIn.PayNextPurchase();
            host.Run("click BundlePanel/BuyButton");
            host.Run("wait 2.5");
            Assert.Equal(200, Game.GoldFish);
            Assert.True(Events.rainEvent.IsActivated());
            Assert.True(Data.starterBundleBought);
            Assert.DoesNotContain("BundlePanel", host.Run("look"));
            Assert.True(Game.GetFishCollected() - fish > 60m * 3600m); // the skip's fish, at FPS 60 or more
        }

        /// <summary>
        /// D8: the bowl shows its count times the bonus (a new game: 20 + 10% = 22); unpaid nothing happens;
        /// paid, its gold fish are granted, the bonus rises by 10% and the bowl refills to 20, also after a restart.
        /// </summary>
        [Fact]
        public void BowlIsBoughtOnlyWhenPaid()
        {
            GameHost host = TestGame.StartFinished(data => data.shopData.goldFishInBowl = 30);
            Assert.Contains("goldFishInBowlText=33", host.Run("look"));
            host.Run("click BowlButton");
            Assert.Contains("\"30 + 10%\" | \"[goldfish01]33\"", host.Run("look"));
            host.Run("click BuyButton");
            host.Run("wait 0.2");
            Assert.Equal(0, Game.GoldFish);
            Assert.Equal(30, ShopState.GoldFishInBowl);

            StoreStandIn.PayNextPurchase();
            host.Run("click BuyButton");
            host.Run("wait 0.2");
            Assert.Equal(33, Game.GoldFish);
            Assert.Equal(20, ShopState.GoldFishInBowl);
            Assert.Equal(1.2f, ShopState.GoldFishBowlMultiplier, 3);
            Assert.Contains("goldFishInBowlText=24", host.Run("look"));

            host.Run("quit");
            host = GameHost.Start(host.DataPath);
            host.Run("wait 3");
            Assert.Contains("goldFishInBowlText=24", host.Run("look"));
        }

        /// <summary>D9: past a million fish the rate-me prompt opens; rating opens the store page and marks it rated.</summary>
        [Fact]
        public void RateMePromptOpensPastAMillionFish()
        {
            GameHost host = TestGame.StartFinished(data => data.fish = 999999);
            host.Run("wait 1");
            Assert.DoesNotContain("RateMePanel", host.Run("look"));
            host.Run("tap");
            host.Run("tap");
            host.Run("wait 0.5");
            Assert.Contains("panel Canvas/RateMePanel", host.Run("look"));
            Assert.Equal(1, Data.gameRatedStep);
            Assert.Contains("OpenURL: market://details?id=", host.Run("click RateButton"));
            Assert.True(Data.gameRated);
            Assert.DoesNotContain("RateMePanel", host.Run("look"));
        }

        /// <summary>D10: the consent panel on the first start; its links; accepting is saved with the ad consent.</summary>
        [Fact]
        public void ConsentIsAskedUntilAccepted()
        {
            GameHost host = GameHost.Start(TestGame.NewDataDir());
            host.Run("wait 3");
            Assert.Contains("panel ConsentCanvas/ConsentPanel", host.Run("look"));

            // The panel covers the screen: taps and the buttons outside it reach nothing.
            for (int i = 0; i < 10; i++)
            {
                host.Run("tap");
            }
            host.Run("tap 540 1500");
            host.Run("wait 1");
            Assert.Equal(0m, Game.GetFishCollected());
            Assert.Equal(Tutorial.TutorialManager.TutorialStateType.Tap10x, Game.TutorialManager.currentStateType);
            Assert.Contains("ShopButton is covered: the click lands on ConsentCanvas/ConsentPanel", host.Run("click ShopButton"));
            string look = host.Run("look");
            Assert.DoesNotContain("ShopPanel", look);
            Assert.Contains("ShopButton (covered)", look);

            Assert.Contains("OpenURL: https://legal.example/terms-of-use", host.Run("click TermsOfUseButton"));
            Assert.Contains("OpenURL: https://legal.example/privacy-policy", host.Run("click PrivacyPolicyButton"));
            Assert.Contains("Ad: user consent given", host.Run("click AcceptButton"));
            Assert.True(Data.termsAccepted);
            Assert.DoesNotContain("ConsentPanel", host.Run("look"));
            host.Run("tap");
            host.Run("wait 1");
            Assert.Equal(1m, Game.GetFishCollected());

            host.Run("quit");
            host = GameHost.Start(host.DataPath);
            host.Run("wait 3");
            Assert.DoesNotContain("ConsentPanel", host.Run("look"));
        }

        /// <summary>D11: a link inside a text opens its address.</summary>
        [Fact]
        public void LinkInsideATextOpensItsUrl()
        {
            GameHost host = GameHost.Start(TestGame.NewDataDir());
            host.Run("wait 3");
            Assert.Contains("OpenURL: https://legal.example/terms-of-use", host.Run("click ConsentPanel/DescriptionText"));
        }

        /// <summary>
        /// D11: with no other app on the device the promo button falls back to the popup; the store visit opens
        /// the store page and gives 10 gold fish once.
        /// </summary>
        [Fact]
        public void CrossPromotionFallsBackToThePopup()
        {
            using (var server = new PromoServer("showPromoButton=true"))
            {
                GameHost host = TestGame.StartFinished();
                host.Run("click PromoButton");
                Assert.Contains("popup Canvas/CrossPromotionPopup", host.Run("look"));
                Assert.Contains("OpenURL: market://details?id=com.example.promoted", host.Run("click StoreButton"));
                Assert.Equal(10, Game.GoldFish);
                Assert.True(Data.crossPromoRewarded);
                host.Run("click PromoButton");
                host.Run("click StoreButton");
                Assert.Equal(10, Game.GoldFish);
            }
        }

        /// <summary>D12: the promo button follows the reply of the configured address; an error hides it.</summary>
        [Fact]
        public void PromoButtonFollowsTheRemoteFlag()
        {
            foreach (var (reply, shown) in new[] { ("showPromoButton=true", true), ("showPromoButton=false", false), (null, false) })
            {
                using (var server = new PromoServer(reply))
                {
                    GameHost host = GameHost.Start(TestGame.NewDataDir());
                    host.Run("wait 3");
                    Assert.Equal(shown, host.Run("look").Contains("PromoButton"));
                    Assert.Equal(reply == null, host.Log.Any(line => line.StartsWith("Warning: FetchDataFromURL: 500")));
                }
            }
        }

        // ------------------------------------------------------------------ helpers

        /// <summary>A finished game, last left yesterday, whose next tap event (of the given type) is ready after 60 s.</summary>
        private static GameHost ReadyEvent(EventType type)
        {
            GameHost host = TestGame.StartFinished(data =>
            {
                data.timeAtAppExit = DateTime.Now.AddDays(-1);
                data.eventData.nextEventType = type;
            });
            host.Run("wait 60");
            Assert.True(Events.TappingEventReady);
            return host;
        }

        /// <summary>Turns the save's first land tile into water with a level-1 fish hook (1 fish a second).</summary>
        private static void PlaceHook(GameData data)
        {
            GridSlotData slot = data.lakeData.gridSlotDatas.First(s => s.type == GridManager.SlotType.Land);
            slot.type = GridManager.SlotType.ShallowWater;
            slot.slotTypeName = "Shallow";
            slot.hasContraption = true;
            slot.toolData = new ToolData { toolType = ToolBase.Tool.FishHook, currentLevel = 1, lastUpgradeCost = 10, contraptionName = "Fish Hook" };
            data.lakeData.waterSlots = 1;
        }

        /// <summary>
        /// A loopback server the scene's promo address points at (CLICKERFISHING_PROMO_URL) while it lives:
        /// it answers the reply, or 500 when the reply is null.
        /// </summary>
        private sealed class PromoServer : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            private readonly Thread _thread;

            public PromoServer(string reply)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                string prefix = "http://127.0.0.1:" + port + "/";
                _listener.Prefixes.Add(prefix);
                _listener.Start();
                _thread = new Thread(() =>
                {
                    try
                    {
                        while (_listener.IsListening)
                        {
                            HttpListenerContext context = _listener.GetContext();
                            byte[] body = Encoding.UTF8.GetBytes(reply ?? "error");
                            context.Response.StatusCode = reply == null ? 500 : 200;
                            context.Response.OutputStream.Write(body, 0, body.Length);
                            context.Response.Close();
                        }
                    }
                    catch (Exception)
                    {
                        // The listener was stopped.
                    }
                }) { IsBackground = true };
                _thread.Start();
                Environment.SetEnvironmentVariable("CLICKERFISHING_PROMO_URL", prefix + "promo.txt");
            }

            public void Dispose()
            {
                Environment.SetEnvironmentVariable("CLICKERFISHING_PROMO_URL", null);
                _listener.Stop();
                _listener.Close();
            }
        }
    }
}
