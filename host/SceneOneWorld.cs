/*
 * Builds the game's non-UI scene objects in code. BuildWorld creates the managers, pools, events,
 * camera, player and lake grid, keeps each in a static field of the partial SceneOne class, and
 * ends by handing eight of them to Globals, naming each target field by string. The builders
 * depend on one another's results: BuildCamera reads audioManager and rain, and BuildBackground
 * reads perkManager. LinkWorld then connects world components to objects from the UI half, so it
 * can only run after both halves are built.
 */
using System;
using System.Collections.Generic;
using ClickerFishing.Audio;
using ClickerFishing.Pooling;
using ClickerFishing.Systems;
using ClickerFishing.Tutorial;
using Anima2D;
using UnityEngine;

namespace ClickerFishing.Host
{
    /// <summary>
    /// Scene 1, the world half: every non-UI object the game's code finds or is handed. Globals is
    /// made first so that it wakes first (its Init runs every manager). Prefabs are active
    /// templates under the inactive "WorldPrefabs" holder, so their copies come out active.
    /// </summary>
    public static partial class SceneOne
    {
        /// <summary>
        /// The shared world references are null until BuildWorld assigns them. LinkWorld and the
        /// builders below dereference them without checks, so they rely on that order.
        /// </summary>
        internal static Globals globals;
        internal static GameManager gameManager;
        internal static TutorialManager tutorialManager;
        internal static FingerSpriteMover fingerSprite;
        internal static EventManager eventManager;
        internal static Rain rain;
        internal static Rainbow rainbow;
        internal static BigFishEvent bigFishEvent;
        internal static Pools pools;
        internal static AudioManager audioManager;
        internal static Ascension ascension;
        internal static BackgroundManager backgroundManager;
        internal static Player player;
        internal static InputManager inputManager;
        internal static FishingRod fishingRod;
        internal static ToolManager toolManager;
        internal static Investing investing;
        internal static PerkManager perkManager;
        internal static GridManager gridManager;
        internal static CameraMovement cameraMovement;
        /// <summary>
        /// This is the Camera component that BuildCamera adds to the same object as cameraMovement,
        /// not a separate object.
        /// </summary>
        internal static Camera mainCamera;

        /// <summary>The promo flag's address: CLICKERFISHING_PROMO_URL, else a loopback default.</summary>
        internal static string PromoAddress =>
            Environment.GetEnvironmentVariable("CLICKERFISHING_PROMO_URL") is string url && url.Length > 0
                ? url
                : "http://127.0.0.1:8765/promo.txt";

        /// <summary>World fields that point at UI objects (SceneOneUI.cs builds them).</summary>
        static void LinkWorld()
        {
            // Four timers go into fields named by string, so a renamed field on the target
            // component is not caught here at compile time.
            SceneKit.Set(eventManager, "_tappingEventTimer", tapEventTimer);
            SceneKit.Set(rain, "_graphicTimer", rainTimer);
            SceneKit.Set(investing, "_graphicTimer", investingTimer);
            SceneKit.Set(gridManager, "_goldSlotGraphicTimer", goldSlotTimer);

            // The camera and the tutorial get the same two view buttons. The tutorial keeps only
            // their transforms.
            cameraMovement.lakeButton = lakeViewButton;
            cameraMovement.perkButton = perkViewButton;
            tutorialManager.lakeButton = lakeViewButton.transform;
            tutorialManager.perkButton = perkViewButton.transform;
            tutorialManager.speechBubble = speechBubblePrefab;
            tutorialManager.textPanel = textPanelPrefab;
            fingerSprite.helperText = fingerHelperText;

            toolManager.inventory = inventory;

            // The meter is a UI object, so its 0..50 range is set here rather than in BuildEvents.
            // The head start of 25 set there is the midpoint of this range.
            bigFishEvent.catchingMeter = bigFishMeter;
            bigFishEvent.catchingMeter.minValue = 0f;
            bigFishEvent.catchingMeter.maxValue = 50f;
            bigFishEvent.bigFishGainedText = bigFishGainedText;
            bigFishEvent.bigGoldFishGainedText = bigGoldFishGainedText;

            // PromoAddress is an expression-bodied property, so the environment variable is read
            // at this moment, when linking runs. An unset or empty variable falls back to the
            // loopback address.
            promoUrl.url = PromoAddress;
        }

        /// <summary>
        /// Runs every world builder. LinkWorld dereferences what this creates, so this must come
        /// first.
        /// </summary>
        static void BuildWorld() => WorldBuilder.BuildWorld();

        /// <summary>The world's builders and helpers, apart from the UI half's names.</summary>
        private static class WorldBuilder
        {
            // The three views, one camera height (2 x orthographicSize 5) apart: the lake grid is
            // above ("heaven"), the perks below ("underwater").
            private static readonly Vector3 MainView = new Vector3(0f, 0f, -10f);
            /// <summary>
            /// Each view is 10 units from the main view, which is exactly one camera height. The
            /// three views therefore never share visible space.
            /// </summary>
            private static readonly Vector3 UpgradeView = new Vector3(0f, -10f, -10f);
            private static readonly Vector3 ContraptionView = new Vector3(0f, 10f, -10f);
            /// <summary>
            /// SlotWidth sets both the grid spacing and each slot's collider size. At 0.9 apart,
            /// neighbouring colliders meet edge to edge.
            /// </summary>
            private const float SlotWidth = 0.9f;

            internal static void BuildWorld()
            {
                // Globals first: it must wake before anything that reads Globals.Instance.
                globals = SceneKit.Make<Globals>("Globals");
                // Every template is created under this holder, which is made inactive. It is
                // passed to BuildPools, BuildEvents, BuildPlayer and BuildGrid.
                var prefabs = SceneKit.Make("WorldPrefabs", null, false).transform;

                BuildPools(prefabs);
                BuildEvents(prefabs);
                BuildGameManager();
                BuildAudioManager();
                // Ascension, like the pools, events, game manager and audio manager, is parented
                // under the Globals object.
                ascension = SceneKit.Make<Ascension>("Ascension", globals.transform);
                ascension.lakeRequirement = 5;

                // Autosave every 5 minutes; saves and reminders when the focus goes.
                backgroundManager = SceneKit.Make<BackgroundManager>("BackgroundManager");
                backgroundManager.autoSaveIntervalInMinutes = 5f;

                // BuildCamera must follow BuildAudioManager and BuildEvents because it reads
                // audioManager and rain. BuildBackground must follow BuildPlayer because it reads
                // perkManager.
                BuildCamera();
                BuildPlayer(prefabs);
                BuildGrid(prefabs);
                BuildBackground();

                // These hand-offs come last because each of the eight references must already
                // exist when it is stored.
                SceneKit.Set(globals, "_pools", pools);
                SceneKit.Set(globals, "_eventManager", eventManager);
                SceneKit.Set(globals, "_gameManager", gameManager);
                SceneKit.Set(globals, "_audioManager", audioManager);
                SceneKit.Set(globals, "_player", player);
                SceneKit.Set(globals, "_gridManager", gridManager);
                SceneKit.Set(globals, "_ascension", ascension);
                SceneKit.Set(globals, "_cameraMovement", cameraMovement);
            }

            static void BuildPools(Transform prefabs)
            {
                // Each pool below gets a template, a parent for its copies, a starting count and
                // _shouldGrow set to true.
                pools = SceneKit.Make<Pools>("Pools", globals.transform);

                // "+N" texts: a CanvasGroup and a text on one object, shown on a world-space canvas.
                var floatingText = SceneKit.Make<FloatingText>("FloatingText", prefabs);
                // The text and its fade group sit on the template itself, so every pooled copy
                // carries both.
                floatingText.gameObject.AddComponent<CanvasGroup>();
                floatingText.gameObject.AddComponent<TMPro.TextMeshProUGUI>();
                var floatingTextPool = SceneKit.Make<FloatingTextPool>("FloatingTextPool", pools.transform);
                // The copies of the floating text are parented to this Canvas under the pool, not
                // to the pool itself, because they are UI text.
                var floatingTextParent = SceneKit.Make<Canvas>("FloatingTexts", floatingTextPool.transform);
                SceneKit.Set(floatingTextPool, "_objectPrefab", floatingText);
                SceneKit.Set(floatingTextPool, "_objectParent", floatingTextParent.transform);
                // 20 copies are prepared to start with. _shouldGrow is set to true.
                SceneKit.Set(floatingTextPool, "_objectAmount", 20);
                SceneKit.Set(floatingTextPool, "_shouldGrow", true);

                // The fish effect uses the Particles defaults: active, non-looping and 1 s long.
                var fishEffect = Particles("FishEffect", prefabs);
                fishEffect.gameObject.AddComponent<FishEffectDespawner>();
                var fishEffectPool = SceneKit.Make<FishEffectPool>("FishEffectPool", pools.transform);
                SceneKit.Set(fishEffectPool, "_objectPrefab", fishEffect);
                // The particle copies need no canvas, so they go straight under their pool object.
                SceneKit.Set(fishEffectPool, "_objectParent", fishEffectPool.transform);
                SceneKit.Set(fishEffectPool, "_objectAmount", 10);
                SceneKit.Set(fishEffectPool, "_shouldGrow", true);

                // The gold variant runs 1.5 s and starts with only 3 copies, against 10 for the
                // ordinary fish effect.
                var goldFishEffect = Particles("GoldFishEffect", prefabs, duration: 1.5f);
                goldFishEffect.gameObject.AddComponent<GoldFishEffectDespawner>();
                var goldFishEffectPool = SceneKit.Make<FishEffectPool>("GoldFishEffectPool", pools.transform);
                SceneKit.Set(goldFishEffectPool, "_objectPrefab", goldFishEffect);
                SceneKit.Set(goldFishEffectPool, "_objectParent", goldFishEffectPool.transform);
                SceneKit.Set(goldFishEffectPool, "_objectAmount", 3);
                SceneKit.Set(goldFishEffectPool, "_shouldGrow", true);

                // Range effects: the generic one is the vacuum's (the only tool asking for its own type
                // apart from amplifier and humidifier); up to eight neighbours each for the others.
                var toolEffectPool = SceneKit.Make<ToolEffectPool>("ToolEffectPool", pools.transform);
                // Each of the three templates is tagged with its own tool type by
                // ToolEffectPrefab. The generic _objectPrefab slot holds the vacuum's.
                SceneKit.Set(toolEffectPool, "_objectPrefab", ToolEffectPrefab("VacuumEffect", ToolBase.Tool.FishVacuum, prefabs));
                SceneKit.Set(toolEffectPool, "_amplifierEffectPrefab", ToolEffectPrefab("AmplifierEffect", ToolBase.Tool.Amplifier, prefabs));
                SceneKit.Set(toolEffectPool, "_humidifierEffectPrefab", ToolEffectPrefab("HumidifierEffect", ToolBase.Tool.Humidifier, prefabs));
                SceneKit.Set(toolEffectPool, "_objectParent", toolEffectPool.transform);
                // The amplifier and humidifier each get 8 copies, the number of neighbours a grid
                // slot can have.
                SceneKit.Set(toolEffectPool, "_amplifierEffectCount", 8);
                SceneKit.Set(toolEffectPool, "_humidifierEffectCount", 8);
                SceneKit.Set(toolEffectPool, "_shouldGrow", true);

                // Pools receives its four sub-pools only after each one is fully configured.
                SceneKit.Set(pools, "_floatingTextPool", floatingTextPool);
                SceneKit.Set(pools, "_fishEffectPool", fishEffectPool);
                SceneKit.Set(pools, "_goldFishEffectPool", goldFishEffectPool);
                SceneKit.Set(pools, "_toolEffectPool", toolEffectPool);
            }

            static void BuildEvents(Transform prefabs)
            {
                eventManager = SceneKit.Make<EventManager>("EventManager", globals.transform);
                // The tapping event's base wait is 60.
                eventManager.baseTimeUntilNextTappingEvent = 60f;

                // Rain: x2 idle fish for an hour (ads and the dev key use baseDuration).
                rain = SceneKit.Make<Rain>("Rain", eventManager.transform);
                // Rain is a Passive buff and Rainbow an Active one. Both are children of the
                // EventManager.
                rain.eventName = EventManager.EventName.Rain;
                rain.type = Buff.BuffType.Passive;
                rain.baseDuration = 3600f;
                rain.fishMultiplier = 1f;
                // Both rain particle systems are children of Rain, created inactive and set to
                // loop. Once started, they play until stopped.
                rain._particleSystems = new List<ParticleSystem>
                {
                    Particles("RainDrops", rain.transform, false, loop: true),
                    Particles("RainSplashes", rain.transform, false, loop: true),
                };

                // Rainbow: x2 fish per tap for 30 s, its background fading in over 5 s.
                rainbow = SceneKit.Make<Rainbow>("Rainbow", eventManager.transform);
                rainbow.eventName = EventManager.EventName.Rainbow;
                rainbow.type = Buff.BuffType.Active;
                rainbow.baseDuration = 30f;
                rainbow.fishMultiplier = 1f;
                rainbow.goldFishChancePerTap = 1f;
                rainbow.backgroundFadeDuration = 5f;
                rainbow._backGroundRenderer = SceneKit.Make<SpriteRenderer>("RainbowBackground", rainbow.transform);
                // The rainbow backdrop starts fully transparent (alpha 0), which is the starting
                // point for its 5 s fade.
                rainbow._backGroundRenderer.color = new Color(1f, 1f, 1f, 0f);
                rainbow.goldFishEffectSpawnPoint = SceneKit.Make("GoldFishEffectSpawnPoint", rainbow.transform).transform;
                // The position is set after parenting, so it is a world position. It is the same
                // point (1.5, -2, 0) used for the fishing rod's effect spawn point and the bobber.
                rainbow.goldFishEffectSpawnPoint.position = new Vector3(1.5f, -2f, 0f);

                // Big fish: the meter (0..50, set in LinkWorld) starts at 25 and drains.
                bigFishEvent = SceneKit.Make<BigFishEvent>("BigFishEvent", eventManager.transform);
                bigFishEvent.eventName = EventManager.EventName.BigFish;
                bigFishEvent.headStart = 25f;
                // The drain rate is three times the gain from one tap.
                bigFishEvent.baseDecreaseSpeed = 3f;
                bigFishEvent.increasePerTap = 1f;
                // The effects source is a public field. The creaking and catching sources go into
                // private fields named by string, each on its own child object.
                bigFishEvent.effectsAudioSource = SceneKit.Make<AudioSource>("BigFishEffects", bigFishEvent.transform);
                SceneKit.Set(bigFishEvent, "_creakingSource", SceneKit.Make<AudioSource>("Creaking", bigFishEvent.transform));
                SceneKit.Set(bigFishEvent, "_catchingSource", SceneKit.Make<AudioSource>("Catching", bigFishEvent.transform));
                // This template lives under the prefab holder, runs 2 s and carries its own
                // AudioSource.
                var bigFishParticles = Particles("BigFishEventParticles", prefabs, duration: 2f);
                bigFishParticles.gameObject.AddComponent<AudioSource>();
                bigFishEvent.bigFishEventParticles = bigFishParticles.transform;

                // EventManager keeps direct links to all three events, in addition to their being
                // its children.
                eventManager.rainEvent = rain;
                eventManager.rainbowEvent = rainbow;
                eventManager.bigFishEvent = bigFishEvent;
            }

            static void BuildGameManager()
            {
                gameManager = SceneKit.Make<GameManager>("GameManager", globals.transform);
                // A decimal 1 per tap. The fishing rod's _fishPerTap in BuildPlayer is given the
                // same value.
                SceneKit.Set(gameManager, "fishPerTap", 1m);

                // The tutorial: an active child; its finger is a sprite that starts hidden.
                tutorialManager = SceneKit.Make<TutorialManager>("TutorialManager", gameManager.transform);
                // The tutorial's AudioSource sits on its own object, not on a child.
                tutorialManager.aSource = tutorialManager.gameObject.AddComponent<AudioSource>();
                // The finger starts inactive with a bare SpriteRenderer. Its helper text is
                // attached later, in LinkWorld.
                fingerSprite = SceneKit.Make<FingerSpriteMover>("FingerSprite", tutorialManager.transform, false);
                fingerSprite.gameObject.AddComponent<SpriteRenderer>();
                tutorialManager.fingerSprite = fingerSprite;
            }

            static void BuildAudioManager()
            {
                audioManager = SceneKit.Make<AudioManager>("AudioManager", globals.transform);
                // Each Clips call makes new clip objects, so a name that appears in two lists,
                // such as ButtonOpen, gives two separate clips.
                audioManager.UIAudio = Clips("ButtonClose", "ButtonOpen", "GoldFishCollect02", "ShopPurchase");
                audioManager.soundEffects = Clips("BigFishCatch02", "BigFishEscape01", "ButtonOpen", "ContraptionSelect05",
                    "ContraptionSelect09", "GoldFishCollect02", "GoldRemove07", "GoldSelect07", "LandRemove09",
                    "LandSelect02", "PerkUpgrade", "PerkUpgradeMaxed", "PickupContraption07", "PickupContraption08",
                    "ReleaseContraption16", "SwitchingLakesFanfare",
                    audioManager.transition_mainToContraption, audioManager.transition_mainToUpgrade,
                    audioManager.transition_contraptionToMain, audioManager.transition_upgradeToMain);
                audioManager.music = Clips(audioManager.music_main, audioManager.music_upgrades, audioManager.music_contraptions);
                audioManager.ambiance = Clips(audioManager.ambiance_main, audioManager.ambiance_upgrades,
                    audioManager.ambiance_contraptions, "Raining", "RaindropsOnWaterSurface", "RainingUnderwater");
            }

            static void BuildCamera()
            {
                cameraMovement = SceneKit.Make<CameraMovement>("Main Camera");
                // The MainCamera tag is what Unity's Camera.main looks for.
                cameraMovement.gameObject.tag = "MainCamera";
                cameraMovement.transform.position = MainView;
                mainCamera = cameraMovement.gameObject.AddComponent<Camera>();
                mainCamera.orthographic = true;
                // An orthographic size of 5 shows 10 units of height, which matches the spacing
                // between the three views.
                mainCamera.orthographicSize = 5f;

                cameraMovement.mainViewPosition = MainView;
                cameraMovement.upgradeViewPosition = UpgradeView;
                cameraMovement.contraptionViewPosition = ContraptionView;
                cameraMovement.transitionSpeed = 5f;
                // The view flag starts at Main, matching the position set above. A mismatch would
                // leave the recorded view and the actual view out of step.
                cameraMovement.currentView = CameraMovement.View.Main;
                cameraMovement.transitionAudioSource = SceneKit.Make<AudioSource>("TransitionAudio", cameraMovement.transform);
                cameraMovement.musicSource = SceneKit.Make<AudioSource>("MusicAudio", cameraMovement.transform);
                cameraMovement.ambianceSource = SceneKit.Make<AudioSource>("AmbianceAudio", cameraMovement.transform);
                cameraMovement.rainSource = SceneKit.Make<AudioSource>("RainAudio", cameraMovement.transform);
                cameraMovement.rainSpecialSource = SceneKit.Make<AudioSource>("RainSpecialAudio", cameraMovement.transform);
                cameraMovement.transitionEffects = SceneKit.Make<TransitionEffects>("TransitionEffects", cameraMovement.transform);
                cameraMovement.transitionEffects.gameObject.AddComponent<Animator>();

                // The main view's music and ambiance play from the start, at the volume unmuting gives.
                cameraMovement.musicSource.volume = 0.5f;
                cameraMovement.ambianceSource.volume = 0.5f;
                cameraMovement.rainSource.volume = 0.5f;
                cameraMovement.rainSpecialSource.volume = 0.5f;
                // The clips are looked up by name and type from the lists that BuildAudioManager
                // has already filled, so that builder must run first.
                cameraMovement.musicSource.clip = audioManager.GetAudioClip(audioManager.music_main, AudioManager.AudioType.Music);
                cameraMovement.ambianceSource.clip = audioManager.GetAudioClip(audioManager.ambiance_main, AudioManager.AudioType.Ambiance);
                cameraMovement.musicSource.Play();
                cameraMovement.ambianceSource.Play();

                // Rain plays through the camera's rain sources.
                rain.rainAudioSource = cameraMovement.rainSource;
                rain.rainSpecialSource = cameraMovement.rainSpecialSource;
            }

            static void BuildPlayer(Transform prefabs)
            {
                // The angler: Player, its InputManager and its Animator on one object; rod, bobber,
                // state manager, tools, investing and perks below it.
                player = SceneKit.Make<Player>("Player");
                // The angler stands at (0, -1, 0), in the main view.
                player.transform.position = new Vector3(0f, -1f, 0f);
                inputManager = player.gameObject.AddComponent<InputManager>();
                // The mask matches the layer that GridSlotPrefab gives each slot. Renaming the
                // layer in one place and not the other stops slots from being picked up by input.
                inputManager.layerMask = LayerMask.GetMask("GridSlot");
                player.gameObject.AddComponent<Animator>();
                player.timeToFallAsleep = 3f;
                // The flicker chance is the integer 10. The time to fall asleep is 3.
                player.moustacheFlickerChance = 10;
                // The Z particles are created inactive and looping. The autorod holder is created
                // inactive and its list starts empty.
                player._zParticles = Particles("ZParticles", player.transform, false, loop: true);
                player.autorodTransform = SceneKit.Make("Autorod", player.transform, false).transform;
                player.shirtSprite = SceneKit.Make<SpriteMeshInstance>("Shirt", player.transform);
                player.pantsLeftSprite = SceneKit.Make<SpriteMeshInstance>("PantsLeft", player.transform);
                player.pantsRightSprite = SceneKit.Make<SpriteMeshInstance>("PantsRight", player.transform);
                player.hatSprite = SceneKit.Make<SpriteMeshInstance>("Hat", player.transform);
                player.moustacheLeftSprite = SceneKit.Make<SpriteMeshInstance>("MoustacheLeft", player.transform);
                player.moustacheRightSprite = SceneKit.Make<SpriteMeshInstance>("MoustacheRight", player.transform);
                // These private fields are set by name string. _inputManager points at the
                // InputManager on the player's own object.
                SceneKit.Set(player, "_autorods", new List<Autorod>());
                SceneKit.Set(player, "_inputManager", inputManager);

                var stateManager = SceneKit.Make<PlayerStateManager>("PlayerStateManager", player.transform);
                // The only state object is an IdleState child. The state type and the state object
                // are both set to idle, so they agree from the start.
                var idle = SceneKit.Make<IdleState>("State", stateManager.transform);
                SceneKit.Set(stateManager, "_currentStateType", PlayerStateManager.StateType.Idle);
                SceneKit.Set(stateManager, "_stateObject", idle.gameObject);

                fishingRod = SceneKit.Make<FishingRod>("FishingRod", player.transform);
                // The reel clip is identified only by its name.
                fishingRod.gameObject.AddComponent<AudioSource>().clip = new AudioClip { name = "FishingRodReel" };
                fishingRod.fishEffectSpawnPoint = SceneKit.Make("FishEffectSpawnPoint", fishingRod.transform).transform;
                // This is the same world point as the rainbow's spawn point and the bobber's
                // position.
                fishingRod.fishEffectSpawnPoint.position = new Vector3(1.5f, -2f, 0f);
                var fishSense = Particles("FishSenseEffect", prefabs);
                fishSense.gameObject.AddComponent<AudioSource>();
                fishSense.gameObject.AddComponent<FishSenseEffect>();
                // This field name has no leading underscore, unlike _fishPerTap on the next line.
                SceneKit.Set(fishingRod, "fishSenseEffect", fishSense.transform);
                SceneKit.Set(fishingRod, "_fishPerTap", 1m);
                var bobber = SceneKit.Make<Bobber>("Bobber", fishingRod.transform);
                bobber.gameObject.AddComponent<Animator>();
                bobber.transform.position = new Vector3(1.5f, -2f, 0f);

                toolManager = SceneKit.Make<ToolManager>("ToolManager", player.transform);
                // Resources.Load returns null when no asset of that name and type exists. The
                // ToolList, PerkList and LakeConfig loads all depend on those assets being
                // present.
                toolManager.toolList = Resources.Load<ToolList>("ToolList");
                toolManager.player = player;

                investing = SceneKit.Make<Investing>("Investing", player.transform);
                investing.baseCycleDuration = 60f;

                perkManager = SceneKit.Make<PerkManager>("PerkManager", player.transform);
                perkManager.perkList = Resources.Load<PerkList>("PerkList");
                // Both perk lists start empty.
                perkManager.perkButtons = new List<UI.UpgradeButton>();
                perkManager.playerPerks = new List<PerkBase>();
                // The player holds a back reference to its own PerkManager.
                player._perkManager = perkManager;
            }

            static void BuildGrid(Transform prefabs)
            {
                // The lake grid sits in the Contraptions view: 6 x 6 slots, SlotWidth apart, laid out
                // from the top-left slot rightwards and downwards.
                var contraptionView = SceneKit.Make("ContraptionView").transform;
                // The view object sits at the contraption view's x and y but at z 0. The camera
                // sits at z -10 and the slots at z -1.
                contraptionView.position = new Vector3(ContraptionView.x, ContraptionView.y, 0f);
                gridManager = SceneKit.Make<GridManager>("GridManager", contraptionView);
                gridManager.gameObject.AddComponent<AudioSource>();
                gridManager.ContraptionViewTransform = contraptionView;
                // The value 0.5625 is 9/16.
                gridManager.ogAspect = 0.5625f;
                gridManager.gridWidth = 6;
                gridManager.gridHeight = 6;
                gridManager.slotWidth = SlotWidth;
                // The start is (0 - 2.5 × 0.9, 10 + 2.5 × 0.9, -1) = (-2.25, 12.25, -1). Six slots
                // 0.9 apart then reach x = 2.25 and y = 7.75, centring the grid on (0, 10). The
                // factor 2.5 is (6 - 1) / 2.
                gridManager.gridStartingPosition = new Vector3(ContraptionView.x - 2.5f * SlotWidth, ContraptionView.y + 2.5f * SlotWidth, -1f);
                gridManager.secondSlotPrice = 100;
                gridManager.slotClearPriceMultiplier = 4f;
                gridManager.levelConfig = Resources.Load<LakeConfig>("LakeConfig");
                gridManager.shallowWaterSprite = MakeSprite("ShallowWater");
                gridManager.deepWaterSprite = MakeSprite("DeepWater");
                gridManager.rockSprite = MakeSprite("Rock");
                gridManager.landSprite = MakeSprite("Land");
                gridManager.goldSprite = MakeSprite("GoldenLand");
                // Both explosion templates live under the prefab holder and are handed over as
                // GameObjects, not as ParticleSystems.
                gridManager.goldTileExplosion = Particles("GoldTileExplosion", prefabs).gameObject;
                gridManager.landTileExplosion = Particles("LandTileExplosion", prefabs).gameObject;

                // The selection frame: hidden until a slot is selected; it pulses while shown.
                gridManager.selectionRectangle = SceneKit.Make<SelectionRectangle>("SelectionRectangle", contraptionView, false);
                gridManager.selectionRectangle.gameObject.AddComponent<SpriteRenderer>();
                var pulse = gridManager.selectionRectangle.gameObject.AddComponent<SimplePulse>();
                pulse.type = SimplePulse.PulseType.Endless;
                pulse.speed = 0.25f;

                // The builder returns the GridSlot, but GridManager stores only its transform.
                gridManager.gridSlotPrefab = GridSlotPrefab(prefabs).transform;
            }

            /// <summary>
            /// One tile: its object sprite, a box collider the size of the spacing on layer GridSlot,
            /// the water and deep-water sprites, the whirlpool, the vacuum bubble, the level-up icon and
            /// a small canvas with the level and gold-timer texts.
            /// </summary>
            static GridSlot GridSlotPrefab(Transform prefabs)
            {
                // Slots start typed "Empty". The deep-water renderer, whirlpool, vacuum bubble and
                // level-up icon start inactive.
                var slot = SceneKit.Make<GridSlot>("GridSlot", prefabs);
                // This layer must match the InputManager's layer mask set in BuildPlayer.
                slot.gameObject.layer = LayerMask.NameToLayer("GridSlot");
                slot.gameObject.AddComponent<SpriteRenderer>();
                slot.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(SlotWidth, SlotWidth);
                slot.slotTypeName = "Empty";
                slot.waterSpriteRenderer = SceneKit.Make<SpriteRenderer>("Water", slot.transform);
                slot.deepWaterRenderer = SceneKit.Make<SpriteRenderer>("DeepWater", slot.transform, false);
                slot.whirlpool = SceneKit.Make("Whirlpool", slot.transform, false).transform;
                slot.vacuumEffect = SceneKit.Make("VacuumBubble", slot.transform, false).transform;
                slot.levelUpIcon = SceneKit.Make("LevelUpIcon", slot.transform, false).transform;
                slot.normalLevelTextColor = Color.white;
                slot.boostedLevelTextColor = new Color(0.4627451f, 0.9764706f, 0.7803922f, 1f);
                slot.deactivatedLevelTextColor = new Color(0.5f, 0.5f, 0.5f, 1f);
                // The level canvas is active, but both of its texts start inactive.
                slot.levelTextCanvas = SceneKit.Make<Canvas>("LevelCanvas", slot.transform);
                slot.levelText = SceneKit.Make<TMPro.TextMeshProUGUI>("LevelText", slot.levelTextCanvas.transform, false);
                slot.goldSlotTimerText = SceneKit.Make<TMPro.TextMeshProUGUI>("GoldSlotTimerText", slot.levelTextCanvas.transform, false);
                return slot;
            }

            static void BuildBackground()
            {
                // The lake backdrop; the Fishpocalypse perk swaps it for its own.
                var background = SceneKit.Make<FishpocalypseEffect>("Background");
                var regular = SceneKit.Make<SpriteRenderer>("RegularBackground", background.transform);
                // The Fishpocalypse backdrop starts inactive and the regular one active. Both are
                // handed over as transforms through fields named by string.
                var fishpocalypse = SceneKit.Make<SpriteRenderer>("FishpocalypseBackground", background.transform, false);
                SceneKit.Set(background, "regularBackground", regular.transform);
                SceneKit.Set(background, "fishpocalypseBackground", fishpocalypse.transform);
                SceneKit.Set(perkManager, "_fishpocalypseEffect", background);
            }

            /// <summary>A particle effect: plays when enabled, for duration seconds or, looping, until stopped.</summary>
            static ParticleSystem Particles(string name, Transform parent, bool active = true, bool loop = false, float duration = 1f)
            {
                // The defaults give an active, non-looping effect that lasts 1 s.
                var particles = SceneKit.Make<ParticleSystem>(name, parent, active);
                particles.loop = loop;
                particles.duration = duration;
                return particles;
            }

            static ToolEffect ToolEffectPrefab(string name, ToolBase.Tool type, Transform prefabs)
            {
                // Each tool template lives under the prefab holder with a SpriteRenderer, and its
                // type tells the effects apart.
                var effect = SceneKit.Make<ToolEffect>(name, prefabs);
                effect.gameObject.AddComponent<SpriteRenderer>();
                effect.type = type;
                return effect;
            }

            static List<AudioClip> Clips(params string[] names)
            {
                // One new clip is made per name, in the order given. With no names, the list is
                // empty.
                var clips = new List<AudioClip>();
                foreach (var name in names)
                    clips.Add(new AudioClip { name = name });
                return clips;
            }

            static Sprite MakeSprite(string name)
            {
                // The sprite carries only its name; no texture is assigned here.
                return new Sprite { name = name };
            }
        }
    }
}
