/*
 * Builds the user-interface half of the first scene in code. BuildUI creates the canvas with
 * UIManager, the HUD, the main, upgrade and contraption views, every popup, a separate consent
 * canvas and the tutorial's text templates, and keeps the objects the world half needs in internal
 * static fields. Popups are built first and inactive, so buttons made later can take their
 * transforms. The HUD and main view follow, and UIManager's references are filled last. LinkUI
 * copies the world half's cameraMovement, gridManager, toolManager and perkManager fields into
 * UIManager and the action checkers, so those fields must be set before it runs. Small makers give
 * every UI object a RectTransform on the UI layer and the tags used for tap blocking.
 */
using System.Collections.Generic;
using System.Linq;
using ClickerFishing.Shop;
using ClickerFishing.Tutorial;
using ClickerFishing.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using StateType = ClickerFishing.Tutorial.TutorialManager.TutorialStateType;

namespace ClickerFishing.Host
{
    /// <summary>
    /// The UI half of scene 1: the canvas with UIManager, HUD, the three view panels and every popup,
    /// the consent canvas, and the UI prefabs the tutorial instantiates.
    /// </summary>
    public static partial class SceneOne
    {
        // UI objects the world half points at (LinkWorld); see /tmp/spec/HOST_NOTES.md.
        internal static Canvas canvas;
        internal static UIManager uiManager;
        internal static HUD hud;
        /// <summary>
        /// The four timers are assigned inside BuildMainPanel by chained assignment, so they stay
        /// null until BuildUI has run.
        /// </summary>
        internal static GraphicTimer tapEventTimer;
        internal static GraphicTimer rainTimer;
        internal static GraphicTimer investingTimer;
        internal static GraphicTimer goldSlotTimer;
        internal static ViewButton lakeViewButton;
        internal static ViewButton perkViewButton;
        internal static Inventory inventory;
        internal static Slider bigFishMeter;
        internal static TextMeshProUGUI bigFishGainedText;
        internal static TextMeshProUGUI bigGoldFishGainedText;
        internal static TextMeshProUGUI fingerHelperText;
        /// <summary>
        /// Both templates live under the inactive UIPrefabs holder built by BuildTutorialPrefabs.
        /// </summary>
        internal static Transform speechBubblePrefab;
        internal static Transform textPanelPrefab;
        internal static GameObject promoButton;
        internal static FetchDataFromURL promoUrl;

        /// <summary>
        /// Private. BuildUI creates these and LinkUI hands them the world managers; nothing else in
        /// this code touches them.
        /// </summary>
        private static LakeActionChecker lakeActionChecker;
        private static PerkActionChecker perkActionChecker;
        private static ActionIndicators actionIndicators;

        /// <summary>
        /// Order matters here. Popups and views are built before anything that opens them, because
        /// Opener and the HUD fields take their transforms. The HUD is built before BuildMainPanel,
        /// because the fish-sense text is parented to hud.transform.
        /// </summary>
        static void BuildUI()
        {
            // The canvas root is active and unparented. Canvas, GraphicRaycaster, UIManager and
            // the investing closer all share this one object.
            var root = Node("Canvas", null);
            canvas = root.AddComponent<Canvas>();
            var raycaster = root.AddComponent<GraphicRaycaster>();
            uiManager = root.AddComponent<UIManager>();
            // The closer sits on the canvas root so that its Awake runs as the canvas wakes. Its
            // panel field is filled as soon as the investing panel exists.
            var closer = root.AddComponent<InvestingPanelCloser>();
            Node<EventSystem>("EventSystem", root.transform);
            var ui = root.transform;

            // Popups and windows (inactive), first, so the buttons below can name them.
            var investing = BuildInvestingPanel(ui);
            closer.panel = investing.gameObject;
            var boostShop = BuildBoostShopPanel(ui);
            // Built active with its own AudioSource and handed straight to the time-skip panel as
            // its effect.
            var timeSkipEffect = Node<TimeSkipEffect>("TimeSkipEffect", ui, false);
            timeSkipEffect.gameObject.AddComponent<AudioSource>();
            var timeSkip = BuildTimeSkipPanel(ui, timeSkipEffect);
            var tappingEvents = BuildTappingEventsPanel(ui);
            var lakeConfirmation = BuildLakeConfirmationPanel(ui);
            var ascension = BuildAscensionPanel(ui);
            var shop = BuildShopPanel(ui);
            var bowl = BuildBowlPanel(ui);
            var settings = BuildSettingsPanel(ui);
            var afk = BuildFishGainedAfkPanel(ui);
            var rateMe = BuildRateMePanel(ui);
            var bundle = BuildBundlePanel(ui);
            var promoPopup = BuildCrossPromotionPopup(ui);

            // The two other views (inactive: the camera starts on the main view).
            var upgrade = BuildUpgradePanel(ui);
            var contraption = BuildContraptionPanel(ui);

            // HUD: counters and the buttons seen in every view.
            hud = Node<HUD>("HUD", ui);
            // The HUD's audio source is the one added to its own object.
            hud.audioSource = hud.gameObject.AddComponent<AudioSource>();
            // ActionIndicators also sits on the HUD object and reads the upgrade view through
            // perkPanel. Its gridManager arrives later, in LinkUI.
            actionIndicators = hud.gameObject.AddComponent<ActionIndicators>();
            actionIndicators.perkPanel = upgrade;
            var fishCounter = Node("FishCounter", hud.transform);
            hud.fishText = Tmp("FishText", fishCounter.transform);
            var goldFishCounter = Node("GoldFishCounter", hud.transform);
            hud.goldFishText = Tmp("GoldFishText", goldFishCounter.transform);
            var perSecond = Node("FishPerSecond", hud.transform);
            // Each plain value text and each multiplier text gets a SimplePulse that starts
            // disabled: Single on the value texts, TimeLimited on the multiplier texts beside
            // them.
            hud.fishPerSecText = Pulsing(Tmp("FishPerSecondText", perSecond.transform), SimplePulse.PulseType.Single);
            hud.fishPerSecMultiplierText = Pulsing(Tmp("FishPerSecondMultiplierText", perSecond.transform), SimplePulse.PulseType.TimeLimited);
            var perTap = Node("FishPerTap", hud.transform);
            hud.fishPerTapText = Pulsing(Tmp("FishPerTapText", perTap.transform), SimplePulse.PulseType.Single);
            hud.fishPerTapMultiplierText = Pulsing(Tmp("FishPerTapMultiplierText", perTap.transform), SimplePulse.PulseType.TimeLimited);
            // The bowl button carries the gold-fish-in-bowl count as a child text. Its transform
            // also goes into the HUD's bowlButtonTransform field, set by name.
            var bowlButton = Opener<PopupButton>("BowlButton", hud.transform, bowl);
            hud.goldFishInBowlText = Tmp("GoldFishInBowlText", bowlButton.transform);
            SceneKit.Set(hud, "bowlButtonTransform", bowlButton.transform);
            Opener<PopupButton>("ShopButton", hud.transform, shop);
            Opener<PopupButton>("SettingsButton", hud.transform, settings);
            // The promo button calls the promotion popup's CheckForApp instead of opening the
            // popup through Opener. The FetchDataFromURL on the same object is exposed as
            // promoUrl.
            var promo = Btn("PromoButton", hud.transform, promoPopup.CheckForApp);
            promoButton = promo.gameObject;
            promoUrl = promoButton.AddComponent<FetchDataFromURL>();

            // The lake view button moves the camera to the Contraptions view. Its notification
            // badge belongs to LakeActionChecker, and the button stays under tutorial control
            // until MoveToTools1.
            lakeViewButton = ViewBtn<LakeViewButton>("LakeViewButton", hud.transform, CameraMovement.View.Contraptions);
            lakeActionChecker = lakeViewButton.gameObject.AddComponent<LakeActionChecker>();
            lakeActionChecker.notification = Notification(lakeViewButton.transform);
            Reveal(lakeViewButton, StateType.MoveToTools1);
            // The perk button is a plain ViewButton with PerkViewButton added as a second
            // component. The lake button, by contrast, is the LakeViewButton subclass itself.
            perkViewButton = ViewBtn<ViewButton>("PerkViewButton", hud.transform, CameraMovement.View.Upgrades);
            perkViewButton.gameObject.AddComponent<PerkViewButton>();
            perkActionChecker = perkViewButton.gameObject.AddComponent<PerkActionChecker>();
            perkActionChecker.notification = Notification(perkViewButton.transform);
            Reveal(perkViewButton, StateType.MoveToPerk1);

            // Called after the HUD exists, because the fish-sense text is parented there, and
            // after the popups its buttons open.
            var main = BuildMainPanel(ui, investing, boostShop, tappingEvents, lakeConfirmation, timeSkip, ascension);

            hud.ascension = ascension;
            hud.shop = shop;
            hud.lakeConfirmation = lakeConfirmation;
            hud.tappingEvents = tappingEvents;
            hud.investingPanel = investing;
            hud.boostShop = boostShop;
            hud.timeSkip = timeSkip;
            hud.bowl = bowl;
            hud.settings = settings;
            // The salvage panel is nested inside the contraption view, so the HUD reaches it
            // through the returned panel.
            hud.salvage = contraption.salvagePanel;

            // Big-fish meter and result texts, the finger's helper text, transitions.
            bigFishMeter = Node<Slider>("BigFishMeter", ui, false);
            // The result holder stays active, while its two texts start inactive.
            var bigFishResult = Node<CanvasGroup>("BigFishResult", ui);
            bigFishGainedText = Tmp("BigFishGainedText", bigFishResult.transform, false);
            bigGoldFishGainedText = Tmp("BigGoldFishGainedText", bigFishResult.transform, false);
            fingerHelperText = Tmp("FingerHelperText", ui, false);
            var clouds = Node<Animator>("TransitionClouds", ui, false);
            var cutScene = Node<AudioSource>("AscensionCutScene", ui, false);
            // The cut-scene caption is a TextMesh localized by the key Retire_Title. The inactive
            // cut-scene object itself goes to UIManager as ascensionCutScene.
            Node<TextMesh>("CaptionText", cutScene.transform).gameObject.AddComponent<LocalizedTextMesh>().keyValue = "Retire_Title";

            // The consent screen has a canvas of its own, inactive until ConsentPanel.Open.
            var consentRoot = Node("ConsentCanvas", null, false);
            var consentCanvas = consentRoot.AddComponent<Canvas>();
            var consentRaycaster = consentRoot.AddComponent<GraphicRaycaster>();
            // Its own canvas lets the consent screen be switched on and off without touching the
            // main canvas. The panel receives that canvas as parentCanvas.
            var consent = BuildConsentPanel(consentRoot.transform, consentCanvas);

            uiManager.fishCollectedText = hud.fishText;
            uiManager.goldFishCollectedText = hud.goldFishText;
            uiManager.fishPerSecondText = hud.fishPerSecText;
            uiManager.fishPerTapText = hud.fishPerTapText;
            uiManager.mainPanel = main;
            uiManager.upgradePanel = upgrade;
            uiManager.contraptionPanel = contraption;
            uiManager.investingPanel = investing;
            uiManager.fishGainedWhileAwayPopup = afk;
            uiManager.lakeConfirmationPopup = lakeConfirmation;
            uiManager.rateMePopup = rateMe;
            uiManager.bundlePopup = bundle;
            uiManager.consentPanel = consent;
            uiManager.idleAnimalsPopup = promoPopup;
            uiManager.hud = hud;
            uiManager.ascensionCutScene = cutScene.gameObject;
            // Both canvases' raycasters are listed, including the consent one, which starts
            // inactive.
            uiManager.gRaycasters = new[] { raycaster, consentRaycaster };
            uiManager.transitionClouds = clouds.transform;
            uiManager.transitionTime = 1f;

            // The templates are built last and outside the canvas, so they never sit in the live
            // UI tree.
            BuildTutorialPrefabs();
        }

        /// <summary>
        /// Wires references from UI components to world objects held in the world half's static
        /// fields. If those fields are still unset, these components keep null managers.
        /// </summary>
        static void LinkUI()
        {
            uiManager.camMovement = cameraMovement;
            lakeActionChecker.gridManager = gridManager;
            lakeActionChecker.toolManager = toolManager;
            perkActionChecker.perkManager = perkManager;
            actionIndicators.gridManager = gridManager;
        }

        // ---- views ----

        static MainViewPanel BuildMainPanel(Transform ui, InvestingPanel investing, BoostShopPanel boostShop,
            TappingEventsPanel tappingEvents, LakeConfirmationPanel lakeConfirmation, TimeSkipPanel timeSkip, AscensionPanel ascension)
        {
            // Every main-view button is a child of this panel. The four timed buttons (investing,
            // golden land, rain, tap event) each get an inactive badge and an inactive timer, and
            // each timer is stored in its static field in the same statement.
            var main = Node<MainViewPanel>("MainPanel", ui);

            var investingButton = Opener<InvestingButton>("InvestingButton", main.transform, investing);
            investingButton.notification = Notification(investingButton.transform);
            investingButton.timer = investingTimer = Timer(investingButton.transform);
            // The investing and golden-land buttons start inactive. The other main-view buttons
            // stay active but carry a TutorialObjectEnabler through Reveal.
            investingButton.gameObject.SetActive(false);
            main.investingButton = investingButton;

            var goldenButton = Btn("GoldenLandButton", main.transform);
            var golden = goldenButton.gameObject.AddComponent<GoldenLandButton>();
            // GoldenLandButton is not built through Opener, so its click is wired by hand to its
            // own OnButtonPressed.
            SceneKit.OnClick(goldenButton, golden.OnButtonPressed);
            golden.notification = Notification(golden.transform);
            golden.timer = goldSlotTimer = Timer(golden.transform);
            golden.gameObject.SetActive(false);
            main.goldenLandButton = golden;

            var rainButton = Opener<RainButton>("RainButton", main.transform, boostShop);
            rainButton.notification = Notification(rainButton.transform);
            rainButton.timer = rainTimer = Timer(rainButton.transform);
            Reveal(rainButton, StateType.ShowRainButton);
            main.rainButton = rainButton;

            var tapEvent = Opener<TapEventButton>("TapEventButton", main.transform, tappingEvents);
            tapEvent.notification = Notification(tapEvent.transform);
            tapEvent.timer = tapEventTimer = Timer(tapEvent.transform);
            // Only the tap-event timer text gets a CanvasGroup; the other timers' texts have none.
            tapEventTimer.timerText.gameObject.AddComponent<CanvasGroup>();
            // These underscore fields are set by name. _buttonImage reuses the Image that Btn
            // already added to the button.
            SceneKit.Set(tapEvent, "_icon", Img("Icon", tapEvent.transform));
            SceneKit.Set(tapEvent, "_buttonImage", tapEvent.GetComponent<Image>());
            // In the HUD, not under the main panel: TapEventButton.OnDisable (the main panel closing) looks
            // the text's CanvasGroup up with GetComponentInChildren, which skips inactive objects.
            var fishSense = Tmp("FishSenseText", hud.transform);
            // Alpha 0 hides the text while its object stays active, so GetComponentInChildren
            // still finds the CanvasGroup, as the note above requires.
            fishSense.gameObject.AddComponent<CanvasGroup>().alpha = 0f;
            SceneKit.Set(tapEvent, "_fishSenseText", fishSense);
            // The same 0.6 grey that ViewBtn uses as its pressed colour.
            SceneKit.Set(tapEvent, "_pressedColor", new Color(0.6f, 0.6f, 0.6f, 1f));
            Reveal(tapEvent, StateType.ActivateTapEvent);
            main.tapEventButton = tapEvent;

            var lakeButton = Btn("LakeButton", main.transform);
            var lake = lakeButton.gameObject.AddComponent<LakeButton>();
            SceneKit.OnClick(lakeButton, lake.OnButtonPressed);
            var progress = Node("Progress", lake.transform);
            SceneKit.Set(lake, "timerImage", Img("ProgressImage", progress.transform));
            SceneKit.Set(lake, "_info", Tmp("SlotsText", progress.transform));
            SceneKit.Set(lake, "notification", Notification(lake.transform));
            // The lake button holds the confirmation popup's transform in a field, but its click
            // goes to its own OnButtonPressed, not through Opener.
            SceneKit.Set(lake, "_popupTransform", lakeConfirmation.transform);
            Reveal(lake, StateType.ShowNextLakeButton);
            main.lakeButton = lake;

            // The time-skip and ascension buttons are plain PopupButtons, each revealed at its own
            // tutorial state.
            main.timeSkipButton = Opener<PopupButton>("TimeSkipButton", main.transform, timeSkip);
            Reveal(main.timeSkipButton, StateType.ShowTimeSkipButton);
            main.ascensionButton = Opener<PopupButton>("AscensionButton", main.transform, ascension);
            Reveal(main.ascensionButton, StateType.ShowRetireButton);
            return main;
        }

        static UpgradeViewPanel BuildUpgradePanel(Transform ui)
        {
            // A null tag leaves the view panel without the BlockRayCast tag that popups carry. It
            // starts inactive, like every Panel.
            var panel = Panel<UpgradeViewPanel>("UpgradePanel", ui, null);
            panel.gameObject.AddComponent<AudioSource>();
            panel.title = Label("Title", panel.transform, "Perk_Title");
            panel.backgroundGradient = Img("BackgroundGradient", panel.transform);
            var holder = Node("ButtonHolder", panel.transform);
            holder.AddComponent<GestureLock>();
            // The holder is a fixed 1000 by 6000 rect carrying GestureLock, and each PerkList
            // entry adds one row to it.
            panel.buttonHolder = Rect(holder);
            panel.buttonHolder.sizeDelta = new Vector2(1000f, 6000f);
            panel.upgradeButtons = new List<UpgradeButton>();
            // PerkList is read from a Resources asset of that name. If it is missing, the cast
            // yields null and the loop below throws NullReferenceException.
            var perkList = (PerkList)Resources.Load("PerkList");
            foreach (var perk in perkList.perkList)
                PerkRow(perk, holder.transform);
            // The event popup is nested inside the upgrade view and starts inactive. Its accept
            // button calls AcceptEvent.
            var eventPopup = Panel<EventPopup>("EventPopup", panel.transform);
            Btn("AcceptButton", eventPopup.transform, eventPopup.AcceptEvent);
            panel.eventActivatedPopup = eventPopup;
            return panel;
        }

        /// <summary>One perk row; rows within 3 water tiles of a new lake start shown, the rest appear as tiles clear.</summary>
        static void PerkRow(PerkBase perk, Transform holder)
        {
            // The row is named Perk_ followed by the enum name. The third Node argument is the
            // active flag, so a waterRequirement of 3 starts the row active and 3.5 starts it
            // inactive.
            var type = perk.type.ToString();
            var row = Node<UpgradeButton>("Perk_" + type, holder, perk.waterRequirement <= 3f);
            row.perkType = perk.type;
            row.icon = Img("Icon", row.transform);
            row.nameText = Tmp("NameText", row.transform);
            row.descriptionText = Tmp("DescriptionText", row.transform);
            row.levelText = Tmp("LevelText", row.transform);
            row.progressBar = Img("ProgressBar", row.transform);
            // The purchase button is assigned directly. Its click calls UpgradeButtonClicked, and
            // the price and buying-multiplier texts are its children.
            row._purchaseButton = Btn("UpgradeButton_" + type, row.transform, row.UpgradeButtonClicked);
            row.priceText = Tmp("PriceText", row._purchaseButton.transform);
            row.buyingMultiplier = Tmp("BuyingMultiplierText", row._purchaseButton.transform);
            // The locked overlay starts inactive. Its requirement texts and unlock button are its
            // children, so they hide and show with it.
            var overlay = Node("LockedOverlay", row.transform, false);
            EventSystem.Pointer.Covers(overlay, row.gameObject);
            row.perkLockedOverlay = overlay;
            row.unlockRequirementText = Tmp("RequirementText", overlay.transform);
            row.orText = Tmp("OrText", overlay.transform);
            var unlock = Btn("UnlockButton_" + type, overlay.transform, row.UnlockClicked);
            row.unlockButtonText = Tmp("UnlockButtonText", unlock.transform);
            row.unlockButtonPriceText = Tmp("UnlockPriceText", unlock.transform);
        }

        static ContraptionViewPanel BuildContraptionPanel(Transform ui)
        {
            var panel = Panel<ContraptionViewPanel>("ContraptionPanel", ui, null);
            panel.gameObject.AddComponent<AudioSource>();
            panel.title = Tmp("Title", panel.transform);
            // The inventory toggle calls the view's own ToggleInventory. The view is tagged null,
            // like the upgrade view.
            Btn("InventoryButton", panel.transform, panel.ToggleInventory);

            inventory = Node<Inventory>("Inventory", panel.transform);
            SceneKit.Set(inventory, "tackleTitle", Label("TackleTitle", inventory.transform, "Grid_Tackles"));
            SceneKit.Set(inventory, "contraptionTitle", Label("ContraptionTitle", inventory.transform, "Grid_Contraptions"));
            var toolList = (ToolList)Resources.Load("ToolList");
            // Tackles and contraptions are merged with one tool per toolType. GroupBy keeps the
            // last tool of each type, so a contraption sharing a type with a tackle wins, and the
            // result is sorted by type: tackles [A, B] with contraptions [B', C] give A, B', C.
            var tools = toolList.fishingTackleList.Cast<ToolBase>().Concat(toolList.contraptionList)
                .GroupBy(t => t.toolType).Select(g => g.Last()).OrderBy(t => t.toolType);
            inventory.items = new List<InventoryItem>();
            foreach (var tool in tools)
            {
                var image = Img("InventoryItem_" + tool.toolType, inventory.transform);
                // Tagged Button so it is treated like a button for tap blocking, though it carries
                // no Button component.
                image.gameObject.tag = "Button";
                var item = image.gameObject.AddComponent<InventoryItem>();
                item.toolType = tool.toolType;
                item.itemName = tool.toolName;
                item.icon = tool.icon;
                // CostText is parented to the item but not assigned to any field here.
                Tmp("CostText", item.transform);
                inventory.items.Add(item);
            }
            panel.inventory = inventory;

            // The upgrade, info, land and salvage windows are Panels nested in the contraption
            // view: each starts inactive and is tagged BlockRayCast.
            var upgrade = Panel<ContraptionUpgradePanel>("ContraptionUpgradePanel", panel.transform);
            upgrade.contraptionName = Tmp("NameText", upgrade.transform);
            upgrade.contraptionLevel = Tmp("LevelText", upgrade.transform);
            upgrade.contraptionMainStat = Tmp("MainStatText", upgrade.transform);
            upgrade.contraptionDescription = Tmp("DescriptionText", upgrade.transform);
            upgrade.contraptionIcon = Img("Icon", upgrade.transform);
            upgrade.progressBar = Img("TierProgressBar", upgrade.transform);
            upgrade.currentTierMultiplierText = Tmp("CurrentTierMultiplierText", upgrade.transform);
            upgrade.nextTierMultiplierText = Tmp("NextTierMultiplierText", upgrade.transform);
            upgrade.purchaseButton = Btn("UpgradeButton", upgrade.transform, upgrade.UpgradeClicked);
            Label("UpgradeButtonText", upgrade.purchaseButton.transform, "Grid_Upgrade");
            upgrade.contraptionPrice = Tmp("PriceText", upgrade.purchaseButton.transform);
            upgrade.rotateButton = Btn("RotateButton", upgrade.transform, upgrade.RotateClicked);
            Label("RotateButtonText", upgrade.rotateButton.transform, "Label_Rotate");
            // White marks a normal level and the green 0.25, 1, 0.65 marks a boosted one.
            upgrade.normalLevelColor = Color.white;
            upgrade.boostedLevelColor = new Color(0.25f, 1f, 0.65f, 1f);
            Btn("CloseButton", upgrade.transform, upgrade.Close);
            panel.contraptionUpgradePanel = upgrade;

            var info = Panel<ContraptionInfoPanel>("ContraptionInfoPanel", panel.transform);
            info.toolName = Tmp("NameText", info.transform);
            info.toolIcon = Img("Icon", info.transform);
            info.toolLevel = Tmp("LevelText", info.transform);
            info.contraptionMainStat = Tmp("MainStatText", info.transform);
            info.toolDescription = Tmp("DescriptionText", info.transform);
            info.costText = Tmp("CostLabel", info.transform);
            info.toolCost = Tmp("CostText", info.transform);
            Btn("CloseButton", info.transform, info.Close);
            panel.contraptionInfoPanel = info;

            var land = Panel<LandTileInfoWindow>("LandTileInfoWindow", panel.transform);
            // String-table keys give one title and description pair for each tile kind: land,
            // gold, shallow, sparkling shallow, deep and sparkling deep.
            land.landNameKey = "Grid_Land_Title";
            land.landDescriptionKey = "Grid_Land_Description";
            land.goldNameKey = "Grid_Gold_Title";
            land.goldDescriptionKey = "Grid_Gold_Description";
            land.shallowNameKey = "Grid_Shallow_Title";
            land.shallowDescriptionKey = "Grid_Shallow_Description";
            land.sparklingShallowNameKey = "Grid_SparklingShallow_Title";
            land.sparklingShallowDescriptionKey = "Grid_SparklingShallow_Description";
            land.deepNameKey = "Grid_Deep_Title";
            land.deepDescriptionKey = "Grid_Deep_Description";
            land.sparklingDeepNameKey = "Grid_SparklingDeep_Title";
            land.sparklingDeepDescriptionKey = "Grid_SparklingDeep_Description";
            land.title = Tmp("Title", land.transform);
            land.icon = Img("Icon", land.transform);
            land.description = Tmp("DescriptionText", land.transform);
            land.goldTileTimer = Tmp("GoldTileTimerText", land.transform);
            land.purchaseButton = Btn("PurchaseButton", land.transform, land.PurchasePressed);
            // The purchase button's title comes from the key Grid_Remove, and its price text sits
            // beside it.
            land.buttonTitleText = Label("ButtonTitleText", land.purchaseButton.transform, "Grid_Remove");
            land.price = Tmp("PriceText", land.purchaseButton.transform);
            land.closeButton = Btn("CloseButton", land.transform, land.Close);
            panel.landTileInfoWindow = land;

            var salvage = Panel<SalvagePanel>("SalvagePanel", panel.transform);
            salvage.title = Tmp("Title", salvage.transform);
            salvage.description1 = Tmp("Description1Text", salvage.transform);
            salvage.description2 = Tmp("Description2Text", salvage.transform);
            salvage.refundText = Tmp("RefundText", salvage.transform);
            var salvageButton = Btn("SalvageButton", salvage.transform, salvage.OnSalvagePressed);
            Label("SalvageButtonText", salvageButton.transform, "Label_Salvage");
            Btn("CloseButton", salvage.transform, salvage.Close);
            panel.salvagePanel = salvage;
            return panel;
        }

        // ---- popups ----

        static InvestingPanel BuildInvestingPanel(Transform ui)
        {
            // Active while the scene wakes, so that InvestingPanel.Init (run by Globals) finds its graph;
            // InvestingPanelCloser closes it right after, before the panel's own Awake.
            var panel = Panel<InvestingPanel>("InvestingPanel", ui);
            // Panel always builds inactive, so this reactivates the investing panel. It should be
            // the only popup left active here; BuildUI hands this object to
            // InvestingPanelCloser.panel right after this method returns.
            panel.gameObject.SetActive(true);
            panel.title = Label("Title", panel.transform, "Label_Investing");
            SceneKit.Set(panel, "_timerText", Tmp("TimerText", panel.transform));
            var graph = Node<InvestingGraph>("InvestingGraph", panel.transform);
            var area = Node("GraphArea", graph.transform);
            // A 600 by 300 rect is the graph's baseTransform. PointZero and the three
            // LineRenderers, one per risk track, are siblings of it.
            Rect(area).sizeDelta = new Vector2(600f, 300f);
            SceneKit.Set(graph, "baseTransform", Rect(area));
            graph.pointZero = Node("PointZero", graph.transform).transform;
            graph.lowTrackLine = Node<LineRenderer>("LowTrackLine", graph.transform);
            graph.mediumTrackLine = Node<LineRenderer>("MediumTrackLine", graph.transform);
            graph.highTrackLine = Node<LineRenderer>("HighTrackLine", graph.transform);
            SceneKit.Set(panel, "_graph", graph);
            // Each risk level gets a translated label, a value text, a change text and a locked
            // marker transform.
            panel.lowText = Label("LowRiskLabel", panel.transform, "Label_LowRisk");
            panel.lowRiskValueText = Tmp("LowRiskValueText", panel.transform);
            panel.lowRiskChangeText = Tmp("LowRiskChangeText", panel.transform);
            panel.lowRiskLocked = Node("LowRiskLocked", panel.transform).transform;
            panel.mediumText = Label("MediumRiskLabel", panel.transform, "Label_MediumRisk");
            panel.mediumRiskValueText = Tmp("MediumRiskValueText", panel.transform);
            panel.mediumRiskChangeText = Tmp("MediumRiskChangeText", panel.transform);
            panel.mediumRiskLocked = Node("MediumRiskLocked", panel.transform).transform;
            panel.highText = Label("HighRiskLabel", panel.transform, "Label_HighRisk");
            panel.highRiskValueText = Tmp("HighRiskValueText", panel.transform);
            panel.highRiskChangeText = Tmp("HighRiskChangeText", panel.transform);
            panel.highRiskLocked = Node("HighRiskLocked", panel.transform).transform;
            panel.totalValueText = Tmp("TotalValueText", panel.transform);
            panel.totalChangeText = Tmp("TotalChangeText", panel.transform);
            panel.deposit = Btn("DepositButton", panel.transform, panel.InvestPressed);
            // The deposit text has no translation key, unlike the withdraw text, so it stays blank
            // until code writes it.
            Tmp("DepositButtonText", panel.deposit.transform);
            panel.withdraw = Btn("WithdrawButton", panel.transform, panel.WithdrawPressed);
            Label("WithdrawButtonText", panel.withdraw.transform, "Invest_Withdraw");
            // Each colour appears twice: as a Color and as a hex code. They roughly match, since
            // 0x40 is 64, about 0.25 × 255, and 0x68 is 104, about 0.41 × 255.
            panel.positiveColor = new Color(0.25f, 1f, 0.65f, 1f);
            panel.negativeColor = new Color(1f, 0.41f, 0.13f, 1f);
            panel.positiveColorCode = "#40FFA7";
            panel.negativeColorCode = "#FF6821";
            Btn("CloseButton", panel.transform, panel.Close);
            return panel;
        }

        static BoostShopPanel BuildBoostShopPanel(Transform ui)
        {
            // SceneKit.Set throws MissingFieldException while the scene is built if any name below
            // is not declared on the panel or a base class.
            var panel = Panel<BoostShopPanel>("BoostShopPanel", ui);
            SceneKit.Set(panel, "title", Tmp("Title", panel.transform));
            SceneKit.Set(panel, "multiplierTextField", Tmp("DescriptionText", panel.transform));
            SceneKit.Set(panel, "rainDurationText", Tmp("RainDurationText", panel.transform));
            var container = Node("AdButtonContainer", panel.transform);
            // The ad container is an 800 by 247.7 rect holding the watch-ad button and its text.
            Rect(container).sizeDelta = new Vector2(800f, 247.7f);
            SceneKit.Set(panel, "adButtonContainer", Rect(container));
            var adButton = Btn("WatchAdButton", container.transform, panel.WatchAdPressed);
            Label("WatchAdButtonText", adButton.transform, "Label_WatchAd");
            SceneKit.Set(panel, "adButton", adButton.gameObject);
            SceneKit.Set(panel, "adIcon", Img("AdIcon", adButton.transform));
            SceneKit.Set(panel, "loadingIcon", Node("LoadingIcon", adButton.transform, false).transform);
            SceneKit.Set(panel, "watchAdsText", Tmp("WatchAdsText", container.transform));
            // Two string keys: one for several ads remaining and one for a single ad.
            SceneKit.Set(panel, "watchAdsMultipleString", "Rain_Time_Adds2");
            SceneKit.Set(panel, "watchAdsOneString", "Rain_Time_Adds3");
            // One button per BoostType from RainBuff1 through RainBuff4 inclusive, stepping the
            // enum by one. Any value declared between them gets a button too. Each button is named
            // after its value, for example RainBuff2Button.
            for (var type = Shop.Shop.BoostType.RainBuff1; type <= Shop.Shop.BoostType.RainBuff4; type++)
            {
                var button = Btn(type + "Button", panel.transform);
                var boost = button.gameObject.AddComponent<BoostShopButton>();
                // The enum value already has the field's type, so Set stores it without
                // conversion.
                SceneKit.Set(boost, "type", type);
                SceneKit.Set(boost, "description", Tmp("DescriptionText", button.transform));
                SceneKit.Set(boost, "priceText", Tmp("PriceText", button.transform));
                SceneKit.Set(boost, "boostShopPanel", panel);
                SceneKit.OnClick(button, boost.PurchasePressed);
                // Only the first boost button is kept, as rain1hButton.
                if (type == Shop.Shop.BoostType.RainBuff1)
                    panel.rain1hButton = button.transform;
            }
            panel.closeButton = Btn("CloseButton", panel.transform, panel.OnClosePressed).transform;
            return panel;
        }

        static TimeSkipPanel BuildTimeSkipPanel(Transform ui, TimeSkipEffect effect)
        {
            var panel = Panel<TimeSkipPanel>("TimeSkipPanel", ui);
            SceneKit.Set(panel, "titleText", Tmp("Title", panel.transform));
            panel.timeSkipEffect = effect;
            // The same stepped-enum loop, from TimeSkip1 through TimeSkipAd. The first button is
            // also kept as skip01Normal and the last as skip01Ad, and only the last gets an ad
            // icon and an inactive loading icon.
            for (var type = Shop.Shop.BoostType.TimeSkip1; type <= Shop.Shop.BoostType.TimeSkipAd; type++)
            {
                var button = Btn(type + "Button", panel.transform);
                var skip = button.gameObject.AddComponent<TimeSkipButton>();
                SceneKit.Set(skip, "type", type);
                SceneKit.Set(skip, "timeSkipText", Tmp("TimeSkipText", button.transform));
                SceneKit.Set(skip, "fishGainText", Tmp("FishGainText", button.transform));
                SceneKit.Set(skip, "priceText", Tmp("PriceText", button.transform));
                SceneKit.Set(skip, "timeSkipPanel", panel);
                SceneKit.OnClick(button, skip.PurchasePressed);
                if (type == Shop.Shop.BoostType.TimeSkip1)
                    panel.skip01Normal = button.gameObject;
                if (type == Shop.Shop.BoostType.TimeSkipAd)
                {
                    panel.skip01Ad = button.gameObject;
                    panel.adIcon = Img("AdIcon", button.transform);
                    panel.loadingIcon = Node("LoadingIcon", button.transform, false).transform;
                }
            }
            Btn("CloseButton", panel.transform, panel.Close);
            return panel;
        }

        static TappingEventsPanel BuildTappingEventsPanel(Transform ui)
        {
            var panel = Panel<TappingEventsPanel>("TappingEventsPanel", ui);
            panel.title = Tmp("Title", panel.transform);
            panel.description1 = Tmp("Description1Text", panel.transform);
            panel.timerText = Tmp("TimerText", panel.transform);
            panel.progressBar = Img("ProgressBar", panel.transform);
            panel.description3 = Tmp("Description3Text", panel.transform);
            panel.launchEventButton = Btn("LaunchEventButton", panel.transform, panel.LaunchEventPressed);
            // The launch button starts non-interactable and stays that way until something enables
            // it.
            panel.launchEventButton.interactable = false;
            panel.buttonText = Tmp("LaunchEventButtonText", panel.launchEventButton.transform);
            Btn("CloseButton", panel.transform, panel.Close);
            return panel;
        }

        static LakeConfirmationPanel BuildLakeConfirmationPanel(Transform ui)
        {
            var panel = Panel<LakeConfirmationPanel>("LakeConfirmationPanel", ui);
            panel.gameObject.AddComponent<Animator>();
            panel.titleText = Tmp("Title", panel.transform);
            panel.availableDescription = Tmp("DescriptionText", panel.transform);
            panel.multiplierTextOpenDescription = Tmp("MultiplierDescriptionText", panel.transform);
            panel.multiplierTextOpen = Tmp("MultiplierText", panel.transform);
            // Yes calls OnYesPressed. Cancel, the locked overlay's OK and Close all call
            // OnCancelPressed, so every dismissal goes through one handler.
            var yes = Btn("YesButton", panel.transform, panel.OnYesPressed);
            panel.moveNextButtonText = Tmp("YesButtonText", yes.transform);
            panel.moveButton = yes.transform;
            var cancel = Btn("CancelButton", panel.transform, panel.OnCancelPressed);
            panel.buttonText = Tmp("CancelButtonText", cancel.transform);
            var locked = Node("LockedOverlay", panel.transform, false);
            panel.lockedOverlay = locked.transform;
            panel.requirementText = Tmp("RequirementText", locked.transform);
            panel.multiplierTextClosedDescription = Tmp("MultiplierDescriptionText", locked.transform);
            panel.multiplierTextClosed = Tmp("MultiplierText", locked.transform);
            var ok = Btn("OkButton", locked.transform, panel.OnCancelPressed);
            Label("OkButtonText", ok.transform, "Label_OK");
            Btn("CloseButton", panel.transform, panel.OnCancelPressed);
            return panel;
        }

        static AscensionPanel BuildAscensionPanel(Transform ui)
        {
            var panel = Panel<AscensionPanel>("AscensionPanel", ui);
            panel.titleText = Tmp("Title", panel.transform);
            panel.canAscendDescription1Text = Tmp("DescriptionText", panel.transform);
            panel.canAscendDescription2Text = Tmp("MultiplierDescriptionText", panel.transform);
            panel.multiplierText = Tmp("NewMultiplierText", panel.transform);
            panel.currentMultiplierTextOpen = Tmp("CurrentMultiplierText", panel.transform);
            // Retire opens the inner confirmation popup, and only its Yes calls AscensionPressed.
            // No, OK and Close all call Close.
            var retire = Btn("RetireButton", panel.transform, panel.OpenConfirmation);
            panel.canAscendButtonText = Tmp("RetireButtonText", retire.transform);
            var confirmation = Node("ConfirmationPopup", panel.transform, false);
            panel.confirmationPopup = confirmation.transform;
            var yes = Btn("YesButton", confirmation.transform, panel.AscensionPressed);
            Label("YesButtonText", yes.transform, "Label_Yes");
            var no = Btn("NoButton", confirmation.transform, panel.Close);
            Label("NoButtonText", no.transform, "Label_No");
            var locked = Node("LockedOverlay", panel.transform, false);
            panel.lockedOverlay = locked.transform;
            panel.requirementText = Tmp("RequirementText", locked.transform);
            panel.cantAscendDescription1Text = Tmp("DescriptionText", locked.transform);
            panel.cantAscendDescription2Text = Tmp("MultiplierDescriptionText", locked.transform);
            panel.currentMultiplierTextClosed = Tmp("CurrentMultiplierText", locked.transform);
            var ok = Btn("OkButton", locked.transform, panel.Close);
            panel.cantAscendButtonText = Tmp("OkButtonText", ok.transform);
            Btn("CloseButton", panel.transform, panel.Close);
            return panel;
        }

        static ShopPanel BuildShopPanel(Transform ui)
        {
            var panel = Panel<ShopPanel>("ShopPanel", ui);
            panel.gameObject.AddComponent<AudioSource>();
            panel.amountText = Tmp("Title", panel.transform);
            // One button for each PurchaseType from Tier1 through Tier4. Unlike the boost buttons,
            // these fields are assigned directly.
            for (var type = Shop.Shop.PurchaseType.Tier1; type <= Shop.Shop.PurchaseType.Tier4; type++)
            {
                var button = Btn(type + "Button", panel.transform);
                var pack = button.gameObject.AddComponent<ShopButton>();
                pack.type = type;
                pack.titleText = Tmp("TitleText", button.transform);
                pack.amountText = Tmp("AmountText", button.transform);
                pack.priceText = Tmp("PriceText", button.transform);
                pack.shopPanel = panel;
                SceneKit.OnClick(button, pack.PurchasePressed);
            }
            Btn("CloseButton", panel.transform, panel.OnClosePressed);
            return panel;
        }

        static BowlPanel BuildBowlPanel(Transform ui)
        {
            var panel = Panel<BowlPanel>("BowlPanel", ui);
            panel.gameObject.AddComponent<AudioSource>();
            var bowl = panel.gameObject.AddComponent<GoldFishBowl>();
            panel.bowl = bowl;
            // Three ascending thresholds (50, 100, 200) sit beside four tier sprites and four
            // glows, numbered 0 to 3. All sprites and glows start inactive.
            bowl.tier1threshold = 50;
            bowl.tier2threshold = 100;
            bowl.tier3threshold = 200;
            bowl.whiteColor = "#FFFFFF";
            bowl.greenColor = "#40FFA7";
            bowl.titleText = Tmp("Title", panel.transform);
            bowl.subTitleText = Tmp("SubTitleText", panel.transform);
            bowl.descriptionText = Tmp("DescriptionText", panel.transform);
            bowl.goldFishMultiplierText = Tmp("GoldFishMultiplierText", panel.transform);
            bowl.totalGoldFishText = Tmp("TotalGoldFishText", panel.transform);
            bowl.tier1sprite = Node("Tier1Sprite", panel.transform, false);
            bowl.tier2sprite = Node("Tier2Sprite", panel.transform, false);
            bowl.tier3sprite = Node("Tier3Sprite", panel.transform, false);
            bowl.tier4sprite = Node("Tier4Sprite", panel.transform, false);
            bowl.tier0Glow = Node("Tier0Glow", panel.transform, false);
            bowl.tier1Glow = Node("Tier1Glow", panel.transform, false);
            bowl.tier2Glow = Node("Tier2Glow", panel.transform, false);
            bowl.tier3Glow = Node("Tier3Glow", panel.transform, false);
            var buy = Btn("BuyButton", panel.transform);
            var buyPack = buy.gameObject.AddComponent<BowlShopButton>();
            bowl.purchaseButton = buy;
            bowl.buyButtonText = Tmp("BuyButtonText", buy.transform);
            bowl.priceText = Tmp("PriceText", buy.transform);
            // BowlShopButton shares the bowl's priceText, so both write to the same text object.
            SceneKit.Set(buyPack, "type", Shop.Shop.PurchaseType.FishBowl);
            SceneKit.Set(buyPack, "priceText", bowl.priceText);
            SceneKit.Set(buyPack, "bowlPanel", panel);
            SceneKit.OnClick(buy, buyPack.PurchasePressed);
            Btn("CloseButton", panel.transform, panel.Close);
            return panel;
        }

        static SettingsPanel BuildSettingsPanel(Transform ui)
        {
            var panel = Panel<SettingsPanel>("SettingsPanel", ui);
            panel.titleSettings = Tmp("Title", panel.transform);
            // The title's TMPLabelTranslate sits on the panel object, not on the text, and points
            // at the text through its label field.
            var translate = panel.gameObject.AddComponent<TMPLabelTranslate>();
            translate.key = "Settings_Title";
            translate.label = panel.titleSettings;
            panel.textVersion = Tmp("VersionText", panel.transform);
            var music = Btn("MuteMusicButton", panel.transform, panel.MuteMusicPressed);
            // The music and sound buttons start with the on icon active and the off icon inactive.
            panel.iconMusicOn = Node("IconMusicOn", music.transform);
            panel.iconMusicOff = Node("IconMusicOff", music.transform, false);
            var sound = Btn("MuteSoundButton", panel.transform, panel.MuteSoundPressed);
            panel.iconAudioOn = Node("IconAudioOn", sound.transform);
            panel.iconAudioOff = Node("IconAudioOff", sound.transform, false);
            Btn("LanguageButton", panel.transform, panel.LanguagePressed);
            Btn("CloseButton", panel.transform, panel.Close);

            var languages = Panel<LanguagePanel>("LanguagePanel", panel.transform);
            languages.titleText = Label("Title", languages.transform, "Settings_Language_Title");
            // Only two languages get buttons: EN and ES.
            LanguageBtn(languages.transform, LanguageCode.EN, "Label_English");
            LanguageBtn(languages.transform, LanguageCode.ES, "Label_Spanish");
            Btn("CloseButton", languages.transform, languages.Close);
            return panel;
        }

        static void LanguageBtn(Transform panel, LanguageCode code, string labelKey)
        {
            // Named LanguageButton_ followed by the code, for example LanguageButton_EN. Set
            // stores the enum as it is.
            var button = Btn("LanguageButton_" + code, panel);
            var language = button.gameObject.AddComponent<LanguageButton>();
            SceneKit.Set(language, "languageCode", code);
            SceneKit.OnClick(button, language.OnButtonPressed);
            Label("LanguageLabel", button.transform, labelKey);
        }

        static FishGainedAfkPanel BuildFishGainedAfkPanel(Transform ui)
        {
            var panel = Panel<FishGainedAfkPanel>("FishGainedAfkPanel", ui);
            var container = Node("Container", panel.transform);
            // An 800 by 538.6 container holds all the popup's content, and the panel reads it
            // through its container field.
            Rect(container).sizeDelta = new Vector2(800f, 538.6f);
            SceneKit.Set(panel, "container", Rect(container));
            var box = container.transform;
            SceneKit.Set(panel, "titleText", Tmp("Title", box));
            SceneKit.Set(panel, "caughtText", Tmp("CaughtText", box));
            SceneKit.Set(panel, "fishesText", Tmp("FishText", box));
            SceneKit.Set(panel, "adDescriptionText", Tmp("AdDescriptionText", box));
            var ok = Btn("OkButton", box, panel.OkPressed);
            SceneKit.Set(panel, "okButton", ok.gameObject);
            SceneKit.Set(panel, "buttonText", Tmp("OkButtonText", ok.transform));
            var ad = Btn("WatchAdButton", box, panel.WatchAdPressed);
            SceneKit.Set(panel, "adButton", ad.gameObject);
            SceneKit.Set(panel, "adIcon", Img("AdIcon", ad.transform));
            var multiplier = Tmp("MultiplierText", ad.transform);
            // The ad button's text is fixed as x2 here, with no translation key.
            multiplier.text = "x2";
            SceneKit.Set(panel, "multiplierText", multiplier);
            SceneKit.Set(panel, "loadingIcon", Node("LoadingIcon", ad.transform, false).transform);
            return panel;
        }

        static RateMePanel BuildRateMePanel(Transform ui)
        {
            var panel = Panel<RateMePanel>("RateMePanel", ui);
            panel.title = Tmp("Title", panel.transform);
            panel.description = Tmp("DescriptionText", panel.transform);
            var rate = Btn("RateButton", panel.transform, panel.RateNowPressed);
            panel.buttonText = Tmp("RateButtonText", rate.transform);
            Btn("CloseButton", panel.transform, panel.Close);
            return panel;
        }

        static BundlePanel BuildBundlePanel(Transform ui)
        {
            var panel = Panel<BundlePanel>("BundlePanel", ui);
            // The bundle popup sells StarterBundle.
            panel.product = Shop.Shop.PurchaseType.StarterBundle;
            panel.title = Tmp("Title", panel.transform);
            panel.description = Tmp("DescriptionText", panel.transform);
            panel.rainDescription = Tmp("RainText", panel.transform);
            panel.skipDescription = Tmp("SkipText", panel.transform);
            panel.goldFishDescription = Tmp("GoldFishText", panel.transform);
            var buy = Btn("BuyButton", panel.transform, panel.BuyButtonPressed);
            panel.priceText = Tmp("PriceText", buy.transform);
            Btn("CloseButton", panel.transform, panel.Close);
            return panel;
        }

        static CrossPromotionPopup BuildCrossPromotionPopup(Transform ui)
        {
            var panel = Panel<CrossPromotionPopup>("CrossPromotionPopup", ui);
            // Store identifiers for the promoted app: a bundle id and one store link per platform.
            panel.bundleId = "com.example.promoted";
            panel.playStoreURL = "market://details?id=com.example.promoted";
            panel.iosURL = "itms-apps://apps.example/promoted";
            panel.title = Tmp("Title", panel.transform);
            panel.note = Node("RewardNote", panel.transform);
            panel.rewardText = Tmp("RewardText", panel.note.transform);
            var store = Btn("StoreButton", panel.transform, panel.OpenStoreURL);
            panel.buttonText = Tmp("StoreButtonText", store.transform);
            panel.buttonTransform = Rect(store.gameObject);
            var play = Btn("PlayButton", panel.transform);
            // The play button's click goes to a separate CrossPromotionButton on the button
            // itself, not to the popup.
            SceneKit.OnClick(play, play.gameObject.AddComponent<CrossPromotionButton>().OnPlayClicked);
            Btn("CloseButton", panel.transform, panel.Close);
            return panel;
        }

        static ConsentPanel BuildConsentPanel(Transform parent, Canvas parentCanvas)
        {
            // Built with Node, not Panel, so the panel object itself is active; the consent canvas
            // root above it starts inactive instead.
            var panel = Node<ConsentPanel>("ConsentPanel", parent);
            panel.gameObject.tag = "BlockRayCast";
            EventSystem.Pointer.Covers(panel.gameObject, null);
            panel.gameObject.AddComponent<Image>();
            SceneKit.Set(panel, "termsOfUseURL", "https://legal.example/terms-of-use");
            SceneKit.Set(panel, "privacyPolicyURL", "https://legal.example/privacy-policy");
            SceneKit.Set(panel, "parentCanvas", parentCanvas);
            var description = Tmp("DescriptionText", panel.transform);
            // The description is tagged BlockRayCast like the panel, and the OpenHyperlink on it
            // receives the same text through its text field.
            description.gameObject.tag = "BlockRayCast";
            SceneKit.Set(description.gameObject.AddComponent<OpenHyperlink>(), "text", description);
            SceneKit.Set(panel, "descriptionText", description);
            var accept = Btn("AcceptButton", panel.transform, panel.AcceptPressed);
            Label("AcceptButtonText", accept.transform, "Label_Accept");
            var terms = Btn("TermsOfUseButton", panel.transform, panel.TermsOfUsePressed);
            Label("TermsOfUseButtonText", terms.transform, "Label_TermsOfUse");
            // Wired to PrivayPolicyPressed, the handler's name as declared.
            var privacy = Btn("PrivacyPolicyButton", panel.transform, panel.PrivayPolicyPressed);
            Label("PrivacyPolicyButtonText", privacy.transform, "Label_PrivacyPolicy");
            return panel;
        }

        /// <summary>
        /// The tutorial's speech bubble and text box: active templates under an inactive holder, so they
        /// sleep here and their copies (instantiated under the canvas) wake.
        /// </summary>
        static void BuildTutorialPrefabs()
        {
            var holder = Node("UIPrefabs", null, false);
            var bubble = Node<TutorialSpeechBubble>("SpeechBubble", holder.transform);
            // Both templates close after a delay of 1. Only the text box is tagged BlockRayCast.
            bubble.closeDelay = 1f;
            bubble.title = Tmp("Title", bubble.transform);
            bubble.message = Tmp("Message", bubble.transform);
            speechBubblePrefab = bubble.transform;
            var box = Node<TutorialTextBox>("TextPanel", holder.transform);
            box.gameObject.tag = "BlockRayCast";
            box.closeDelay = 1f;
            box.title = Tmp("Title", box.transform);
            box.message = Tmp("Message", box.transform);
            textPanelPrefab = box.transform;
        }

        // ---- small makers ----

        /// <summary>A UI object: its transform is a RectTransform.</summary>
        static GameObject Node(string name, Transform parent, bool active = true)
        {
            // Passing typeof(RectTransform) gives the object a RectTransform in place of a plain
            // Transform. SetParent with false keeps the local values instead of compensating for
            // the parent.
            var go = new GameObject(name, typeof(RectTransform));
            go.layer = LayerMask.NameToLayer("UI");
            if (parent != null)
                go.transform.SetParent(parent, false);
            if (!active)
                go.SetActive(false);
            return go;
        }

        static T Node<T>(string name, Transform parent, bool active = true) where T : Component
        {
            return Node(name, parent, active).AddComponent<T>();
        }

        static RectTransform Rect(GameObject go)
        {
            return go.GetComponent<RectTransform>();
        }

        static TextMeshProUGUI Tmp(string name, Transform parent, bool active = true)
        {
            return Node<TextMeshProUGUI>(name, parent, active);
        }

        /// <summary>A static label that TMPLabelTranslate fills from the string table.</summary>
        static TextMeshProUGUI Label(string name, Transform parent, string key)
        {
            var text = Tmp(name, parent);
            var translate = text.gameObject.AddComponent<TMPLabelTranslate>();
            translate.key = key;
            translate.label = text;
            return text;
        }

        static Image Img(string name, Transform parent, bool active = true)
        {
            return Node<Image>(name, parent, active);
        }

        /// <summary>A button (Image + Button, tagged so that UIManager.TapBlockedByUI sees it).</summary>
        static Button Btn(string name, Transform parent, UnityAction handler = null)
        {
            var go = Node(name, parent);
            // The tag is set before the components are added. The Image gives the raycaster a
            // graphic to hit.
            go.tag = "Button";
            go.AddComponent<Image>();
            var button = go.AddComponent<Button>();
            if (handler != null)
                SceneKit.OnClick(button, handler);
            return button;
        }

        /// <summary>A button that opens the IPanel of its popupTransform.</summary>
        static T Opener<T>(string name, Transform parent, Component panel) where T : PopupButton
        {
            var button = Btn(name, parent);
            var opener = button.gameObject.AddComponent<T>();
            // Works for any PopupButton subclass, for example InvestingButton and RainButton. The
            // click goes to the opener's OnButtonPressed.
            opener.popupTransform = panel.transform;
            SceneKit.OnClick(button, opener.OnButtonPressed);
            return opener;
        }

        static T ViewBtn<T>(string name, Transform parent, CameraMovement.View view) where T : ViewButton
        {
            var button = Btn(name, parent);
            var viewButton = button.gameObject.AddComponent<T>();
            // The button's own Image is the one that takes pressedColor.
            viewButton.image = button.GetComponent<Image>();
            viewButton.pressedColor = new Color(0.6f, 0.6f, 0.6f, 1f);
            viewButton.targetView = view;
            SceneKit.OnClick(button, viewButton.OnButtonPressed);
            return viewButton;
        }

        /// <summary>A popup or window: inactive, with a background that blocks taps (unless tag is null).</summary>
        static T Panel<T>(string name, Transform parent, string tag = "BlockRayCast") where T : Component
        {
            // The object is made inactive first, then tagged and given its background Image, then
            // T, so T's Awake waits until the panel is first shown.
            var go = Node(name, parent, false);
            if (tag != null)
                go.tag = tag;
            go.AddComponent<Image>();
            return go.AddComponent<T>();
        }

        /// <summary>A button's timer (pie image and text), hidden until its system starts it.</summary>
        static GraphicTimer Timer(Transform button)
        {
            var timer = Node<GraphicTimer>("Timer", button, false);
            // The timer's transform field points at its own object, with the pie image and text as
            // its children.
            timer.timerTransform = timer.transform;
            timer.timerImage = Img("TimerImage", timer.transform);
            timer.timerText = Tmp("TimerText", timer.transform);
            return timer;
        }

        /// <summary>A button's badge, with the count text the action checkers write.</summary>
        static Transform Notification(Transform button)
        {
            // The badge starts inactive. Its count text is a child and is not stored in any field.
            var badge = Node("Notification", button, false);
            Tmp("NotificationText", badge.transform);
            return badge.transform;
        }

        static TextMeshProUGUI Pulsing(TextMeshProUGUI text, SimplePulse.PulseType type)
        {
            var pulse = text.gameObject.AddComponent<SimplePulse>();
            pulse.type = type;
            // The pulse is added disabled, so it does nothing until something enables it.
            pulse.enabled = false;
            return text;
        }

        /// <summary>The tutorial shows this HUD object when the step before `state` is done.</summary>
        static void Reveal(Component target, StateType state)
        {
            // Each call adds another enabler and leaves the object's current active state
            // unchanged.
            target.gameObject.AddComponent<TutorialObjectEnabler>().enablingState = state;
        }
    }

    /// <summary>
    /// Host only, on the canvas root: closes the investing panel as the scene wakes, after Globals ran
    /// InvestingPanel.Init (which finds the graph with GetComponentInChildren, i.e. only while the panel
    /// is active) and before the panel's own Awake, so the panel starts closed like the other popups.
    /// </summary>
    internal sealed class InvestingPanelCloser : MonoBehaviour
    {
        /// <summary>
        /// BuildUI assigns this right after the investing panel is built, while this component
        /// already sits on the canvas root.
        /// </summary>
        public GameObject panel;

        private void Awake()
        {
            panel.SetActive(false);
        }
    }
}
