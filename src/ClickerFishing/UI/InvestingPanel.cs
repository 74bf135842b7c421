/*
 * Shows the investing screen, driven entirely by the scene's Investing component. It labels the
 * deposit button, shows a lock overlay for each risk tier that is not unlocked, prints per-tier
 * and total values coloured by the sign of their change, and feeds each tier's change to an
 * InvestingGraph. Init must run before Update, UpdateTextFields, Open or UpdateValues, because
 * each of them dereferences the Investing reference that Init fills in. Open toggles the panel,
 * UpdateValues redraws the numbers and graph, and a language change relabels the button and totals
 * through the settings panel's event.
 */
using ClickerFishing.Audio;
using ClickerFishing.Systems;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ClickerFishing.UI
{
    public class InvestingPanel : MonoBehaviour, IPanel
    {
        /// <summary>
        /// Shows the clock sprite and remaining cycle time while invested; Update blanks it
        /// otherwise.
        /// </summary>
        [SerializeField] private TextMeshProUGUI _timerText;

        /// <summary>
        /// Serialized, but Init replaces it with the first InvestingGraph found among this object's
        /// children.
        /// </summary>
        [SerializeField] private InvestingGraph _graph;
        /// <summary>
        /// Lock overlays, one per risk tier; Open hides each one once its tier is unlocked.
        /// </summary>
        public Transform lowRiskLocked;
        public Transform mediumRiskLocked;
        public Transform highRiskLocked;
        public TextMeshProUGUI title;
        public TextMeshProUGUI lowText;
        public TextMeshProUGUI mediumText;
        public TextMeshProUGUI highText;
        public TextMeshProUGUI lowRiskValueText;
        public TextMeshProUGUI lowRiskChangeText;
        public TextMeshProUGUI mediumRiskValueText;
        public TextMeshProUGUI mediumRiskChangeText;
        public TextMeshProUGUI highRiskValueText;
        public TextMeshProUGUI highRiskChangeText;
        public TextMeshProUGUI totalValueText;
        public TextMeshProUGUI totalChangeText;
        public Button deposit;
        public Button withdraw;

        /// <summary>
        /// Applied to the per-tier texts; a change of exactly zero counts as positive.
        /// </summary>
        public Color positiveColor;
        public Color negativeColor;
        /// <summary>
        /// Passed as the first format argument to the localized total strings, chosen by the sign
        /// of the total change.
        /// </summary>
        public string positiveColorCode;
        public string negativeColorCode;

        private Investing _investing;
        public InvestingGraph InvestingGraph { get { return _graph; } }

        /// <summary>
        /// Caches the first active Investing in the scene and the child graph. It is called from
        /// outside rather than from Awake, so it must happen before the first Update reads the
        /// cached reference.
        /// </summary>
        public void Init()
        {
            _investing = FindObjectOfType<Investing>();
            _graph = GetComponentInChildren<InvestingGraph>();
        }

        private void Awake()
        {
            // Subscribes in Awake, so the HUD's settings panel must already exist when this panel
            // wakes.
            UIManager.Instance.hud.settings.LanguageChangedEvent += UpdateTextFields;
        }

        /// <summary>
        /// Runs on each language change. The deposit label is found including inactive children,
        /// and the totals are then rebuilt exactly as UpdateValues builds them.
        /// </summary>
        private void UpdateTextFields()
        {
            if (_investing.Invested) deposit.GetComponentInChildren<TextMeshProUGUI>(true).text = Language.Get("Invest_Withdraw");
            else deposit.GetComponentInChildren<TextMeshProUGUI>(true).text = Language.Get("Invest_Deposit");

            // The value format takes {0} colour code and {1} formatted value; the change format
            // takes colour, sign and number. A change of 3.456 gives "+" and "3.46" (N2); a
            // negative change already carries its minus, so the sign argument is empty.
            totalValueText.text = string.Format(Language.Get("Invest_TotalValue"), _investing.GetTotalChange() >= 0 ? positiveColorCode : negativeColorCode, NumberFormatter.FormatNumber(_investing.GetTotalValue()));
            totalChangeText.text = string.Format(Language.Get("Invest_TotalChange"), _investing.GetTotalChange() >= 0 ? positiveColorCode : negativeColorCode, _investing.GetTotalChange() >= 0 ? "+" : string.Empty, _investing.GetTotalChange().ToString("N2"));
        }

        private void Update()
        {
            // Runs every frame; N0 rounds the timer, so 12.6 shows as 13.
            if (_investing.Invested)
            {
                _timerText.text = string.Format("{0}{1}", "<sprite=\"iconsUI\" name=\"clock\">", _investing.CycleTimer.ToString("N0"));
            }
            else
            {
                _timerText.text = string.Empty;
            }
        }

        public void Close()
        {
            // Returns early so that closing an already hidden panel plays no sound.
            if (!gameObject.activeInHierarchy)
                return;

            gameObject.SetActive(false);
            Globals.Instance.AudioManager.PlayAudio(UIManager.Instance.hud.audioSource, "ButtonClose",
                AudioManager.AudioType.UI);
        }

        public void InvestPressed()
        {

            // Investing needs at least 100 collected fish and no running investment. Any other
            // press, including one below that threshold while not invested, takes the withdraw
            // branch, which also clears the graph.
            if (!_investing.Invested && Globals.Instance.GameManager.GetFishCollected() >= 100)
            {
                _investing.Invest();
                deposit.GetComponentInChildren<TextMeshProUGUI>().text = Language.Get("Invest_Withdraw");
            }
            else
            {
                _investing.Withdraw();
                _graph.Reset();
                deposit.GetComponentInChildren<TextMeshProUGUI>().text = Language.Get("Invest_Deposit");
            }

            Globals.Instance.AudioManager.PlayAudio(UIManager.Instance.hud.audioSource, "ButtonOpen",
                AudioManager.AudioType.UI);
        }

        /// <summary>
        /// Withdraws and clears the graph without changing the deposit button's label.
        /// </summary>
        public void WithdrawPressed()
        {
            _investing.Withdraw();
            _graph.Reset();
        }

        /// <summary>
        /// Closes other popups, then toggles the panel. The button and lock state below is
        /// refreshed on both paths, including when this call closes the panel.
        /// </summary>
        public void Open()
        {
            if (UIManager.Instance.hud.ArePopupsOpen())
                UIManager.Instance.hud.ClosePopups();

            if (gameObject.activeInHierarchy)
            {
                Close();
            }
            else if (!gameObject.activeInHierarchy)
            {
                gameObject.SetActive(true);
                Globals.Instance.AudioManager.PlayAudio(UIManager.Instance.hud.audioSource, "ButtonOpen",
                    AudioManager.AudioType.UI);

            }

            // While invested, the button reads as withdraw and keeps its current interactable
            // state. Otherwise it is disabled until at least one tier is unlocked.
            if (_investing.Invested)
            {
                deposit.GetComponentInChildren<TextMeshProUGUI>().text = Language.Get("Invest_Withdraw");
            }
            else
            {
                if (!_investing.lowRiskUnlocked && !_investing.mediumRiskUnlocked && !_investing.highRiskUnlocked) deposit.interactable = false;
                else deposit.interactable = true;
                deposit.GetComponentInChildren<TextMeshProUGUI>().text = Language.Get("Invest_Deposit");
            }

            // Each overlay is shown exactly when its tier is locked.
            if (_investing.lowRiskUnlocked) lowRiskLocked.gameObject.SetActive(false);
            else lowRiskLocked.gameObject.SetActive(true);

            if (_investing.mediumRiskUnlocked) mediumRiskLocked.gameObject.SetActive(false);
            else mediumRiskLocked.gameObject.SetActive(true);

            if (_investing.highRiskUnlocked) highRiskLocked.gameObject.SetActive(false);
            else highRiskLocked.gameObject.SetActive(true);
        }

        /// <summary>
        /// Passes the maximums straight to the graph, in the same low, medium, high order that
        /// UpdateValues uses.
        /// </summary>
        public void InitializeGraph(params float[] maxValues)
        {
            _graph.Initialize(maxValues);
        }

        /// <summary>
        /// Redraws every tier, the totals and the graph from Investing's current state. A null
        /// track shows "0" and "0%" in the positive colour.
        /// </summary>
        public void UpdateValues()
        {
            if(_investing.lowRiskTrack != null)
            {
                lowRiskValueText.text = NumberFormatter.FormatNumber(_investing.lowRiskTrack.GetCurrentValue());
                // Same sign rule as the totals: 1.5 becomes "+1.50%" and -0.25 becomes "-0.25%".
                lowRiskChangeText.text = string.Format("{0}{1}%", _investing.lowRiskTrack.GetCurrentChange() >= 0 ? "+" : string.Empty, _investing.lowRiskTrack.GetCurrentChange().ToString("N2"));
                lowRiskChangeText.color = GetColor(_investing.lowRiskTrack.GetCurrentChange());
                // The value text copies the change text's colour, so both read as gain or loss
                // together.
                lowRiskValueText.color = lowRiskChangeText.color;
            }
            else
            {
                lowRiskValueText.text = "0";
                lowRiskChangeText.text = "0%";
                lowRiskChangeText.color = positiveColor;
                lowRiskValueText.color = positiveColor;


            }

            if (_investing.mediumRiskTrack != null)
            {
                mediumRiskValueText.text = NumberFormatter.FormatNumber(_investing.mediumRiskTrack.GetCurrentValue());
                mediumRiskChangeText.text = string.Format("{0}{1}%", _investing.mediumRiskTrack.GetCurrentChange() >= 0 ? "+" : string.Empty, _investing.mediumRiskTrack.GetCurrentChange().ToString("N2"));
                mediumRiskChangeText.color = GetColor(_investing.mediumRiskTrack.GetCurrentChange());
                mediumRiskValueText.color = mediumRiskChangeText.color;


            }
            else
            {
                mediumRiskValueText.text = "0";
                mediumRiskChangeText.text = "0%";
                mediumRiskChangeText.color = positiveColor;
                mediumRiskValueText.color = positiveColor;
            }

            if (_investing.highRiskTrack != null)
            {
                highRiskValueText.text = NumberFormatter.FormatNumber(_investing.highRiskTrack.GetCurrentValue());
                highRiskChangeText.text = string.Format("{0}{1}%", _investing.highRiskTrack.GetCurrentChange() >= 0 ? "+" : string.Empty, _investing.highRiskTrack.GetCurrentChange().ToString("N2"));
                highRiskChangeText.color = GetColor(_investing.highRiskTrack.GetCurrentChange());
                highRiskValueText.color = highRiskChangeText.color;


            }
            else
            {
                highRiskValueText.text = "0";
                highRiskChangeText.text = "0%";
                highRiskChangeText.color = positiveColor;
                highRiskValueText.color = positiveColor;
            }

            totalValueText.text = string.Format(Language.Get("Invest_TotalValue"), _investing.GetTotalChange() >= 0? positiveColorCode : negativeColorCode, NumberFormatter.FormatNumber(_investing.GetTotalValue()));
            totalChangeText.text = string.Format(Language.Get("Invest_TotalChange"), _investing.GetTotalChange() >= 0? positiveColorCode : negativeColorCode, _investing.GetTotalChange() >= 0? "+" : string.Empty, _investing.GetTotalChange().ToString("N2"));

            // Skipped when no graph was found; each tier contributes its current change, or 0 when
            // its track is null.
            if(_graph != null)
            {
                _graph.UpdateGraph(_investing.lowRiskTrack != null ? _investing.lowRiskTrack.GetCurrentChange() : 0,
                    _investing.mediumRiskTrack != null? _investing.mediumRiskTrack.GetCurrentChange() : 0,
                    _investing.highRiskTrack != null? _investing.highRiskTrack.GetCurrentChange() : 0);
            }
        }

        /// <summary>
        /// Zero maps to the positive colour, matching the &gt;= 0 sign tests above.
        /// </summary>
        private Color GetColor(float change)
        {
            return change >= 0 ? positiveColor : negativeColor;
        }
    }
}
