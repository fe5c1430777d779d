/*
 * Drives one selectable train entry in a train list UI, switching between a buy view, a collapsed
 * "use" view and an expanded details view that shows carriages, fuel and repair. Populate must be
 * called first; it stores the train type and the optional owned-train save record, and every
 * populate* helper reads those two properties. Update then polls the owned train each frame to
 * show free-refuel and free-repair countdowns and to flip the Animator's NeedRefuel/NeedRepair
 * flags. Buy, add-carriage, refuel and repair actions spend money from CLsaveData, save,
 * repopulate the affected sections and notify the train screen, while ad buttons grant refuel or
 * repair only from the ad-finished callback.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class TrainPanel : MonoBehaviour
{
    /// <summary>
    /// Unset is the default value of the state field, so the first SetState call with any other
    /// value always applies its layout.
    /// </summary>
    public enum State
    {
        Unset,
        Collapsed_NotOwned,
        Collapsed_Owned_NotActive,
        Expanded
    }

    [Header("Header")]
    public Text trainTypeText;
    public Image headerFuelIcon;
    public Image headerRepairIcon;
    public Text maxPassengersText;

    [Header("Train")]
    public GameObject trainContainer;

    [Header("Details Container")]
    public GameObject detailsContainer;
    public Text carriagesText;
    public GameObject addCarriageButton;
    public Text addCarriageButtonText;
    public Text fuelLevelText;
    public Text fuelLevelText2;
    public GameObject refuelAdButton;
    public GameObject refuelButton;
    public Text refuelButtonText;
    public Text repairLevelText;
    public Text repairLevelText2;
    public GameObject repairAdButton;
    public GameObject repairButton;
    public Text repairButtonText;

    [Header("Buy Container")]
    public GameObject buyContainer;
    public GameObject buyButton;
    public Text buyButtonText;

    [Header("Use Container")]
    public GameObject useContainer;

    [Header("Prefabs")]
    public GameObject prefab_train_track;

    [Header("Sprites")]
    public Sprite trafficLightRed;
    public Sprite trafficLightYellow;
    public Sprite trafficLightGreen;
    public Sprite fuelRed;
    public Sprite fuelYellow;
    public Sprite repairRed;
    public Sprite repairYellow;

    [Header("Audio")]
    public AudioClip addCarriageSound;

    /// <summary>
    /// Null ownedTrain means the train is not owned; the header, train, fuel and repair sections
    /// then show type defaults instead of save data.
    /// </summary>
    public TrainTypes.TrainType trainType { get; private set; }
    public CLsaveData.OwnedTrain ownedTrain { get; private set; }
    private RectTransform rectTransform;
    private State state;
    private Vector2 collapsedSize;
    private Vector2 expandedSize;
    /// <summary>
    /// Previous frame's percentages, used by Update to detect crossings of zero for the Animator
    /// flags.
    /// </summary>
    private int lastFuelPercentage;
    private int lastRepairPercentage;

    /// <summary>
    /// The panel's authored size is the expanded size; the collapsed size is that height minus the
    /// details container's height, e.g. 300 minus 180 gives 120.
    /// </summary>
    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        expandedSize = rectTransform.sizeDelta;
        collapsedSize = expandedSize;
        collapsedSize.y -= detailsContainer.GetComponent<RectTransform>().sizeDelta.y;
        // 999 counts as "had fuel/repair", so a train that is already empty on its first Update
        // still sets NeedRefuel or NeedRepair to true.
        lastFuelPercentage = 999;
        lastRepairPercentage = 999;
    }

    /// <summary>
    /// Does nothing until Populate has supplied an owned train, and reads fuel and repair once per
    /// frame so the countdown text stays live.
    /// </summary>
    public void Update()
    {
        if (ownedTrain != null)
        {
            // When out of fuel, show the time left until the free refuel.
            // Refresh the fuel interface once the train has fuel again
            int fuelPercentage = ownedTrain.GetFuelPercentage();
            if (fuelPercentage <= 0)
            {
                string format = LanguageManager.Instance.GetTextValue("TrainPanel.FreeRefuelTimeTextFormat");
                fuelLevelText2.text = string.Format(format, CLutil.Format_HHMMSS(ownedTrain.GetTimeToFreeRefuel()));
                // The countdown is shown only when refuelling would cost something; if the cost is
                // zero the text stays hidden.
                fuelLevelText2.enabled = ownedTrain.trainType.GetRefuelCost(fuelPercentage) > 0;
            }
            else if (fuelLevelText2.enabled == true)
            {
                // Remove the free refuel timer if the train is refuelled
                populateHeader();
                populateFuelSection();
            }

            // Flag that new fuel has been added (for refuel animation)
            if (lastFuelPercentage <= 0 && fuelPercentage > 0)
            {
                GetComponent<Animator>().SetBool("NeedRefuel", false);
            }
            else if (lastFuelPercentage > 0 && fuelPercentage <= 0)
            {
                GetComponent<Animator>().SetBool("NeedRefuel", true);
            }
            lastFuelPercentage = fuelPercentage;

            // When in need of repair, show the time left until the free repair.
            // Refresh the repair interface once the train is repaired
            int repairPercentage = ownedTrain.GetRepairPercentage();
            if (repairPercentage <= 0)
            {
                string format = LanguageManager.Instance.GetTextValue("TrainPanel.FreeRepairTimeTextFormat");
                repairLevelText2.text = string.Format(format, CLutil.Format_HHMMSS(ownedTrain.GetTimeToFreeRepair()));
                // Same rule as fuel: the repair countdown is shown only when a repair has a
                // positive cost.
                repairLevelText2.enabled = ownedTrain.trainType.GetRepairCost(repairPercentage) > 0;
            }
            else if (repairLevelText2.enabled == true)
            {
                // Remove the free repair timer if the train is repaired
                populateHeader();
                populateRepairSection();
            }

            // Flag that new repair has been added (for repair animation)
            if (lastRepairPercentage <= 0 && repairPercentage > 0)
            {
                GetComponent<Animator>().SetBool("NeedRepair", false);
            }
            else if (lastRepairPercentage > 0 && repairPercentage <= 0)
            {
                GetComponent<Animator>().SetBool("NeedRepair", true);
            }
            lastRepairPercentage = repairPercentage;
        }
    }

    /// <summary>
    /// Repeating the current state does nothing, so the container toggles and size change run only
    /// on real changes.
    /// </summary>
    public void SetState(State newState)
    {
        if (newState != state)
        {
            state = newState;
            // State.Unset has no case, so setting it only records the value and leaves the layout
            // as it was.
            switch (state)
            {
                case State.Collapsed_NotOwned:
                    rectTransform.sizeDelta = collapsedSize;
                    buyContainer.SetActive(true);
                    useContainer.SetActive(false);
                    detailsContainer.SetActive(false);
                    break;
                case State.Collapsed_Owned_NotActive:
                    rectTransform.sizeDelta = collapsedSize;
                    buyContainer.SetActive(false);
                    useContainer.SetActive(true);
                    detailsContainer.SetActive(false);
                    // The collapsed owned view hides the warning icons; the collapsed unowned view
                    // leaves them as they were.
                    headerFuelIcon.enabled = false;
                    headerRepairIcon.enabled = false;
                    break;
                case State.Expanded:
                    rectTransform.sizeDelta = expandedSize;
                    buyContainer.SetActive(false);
                    useContainer.SetActive(false);
                    detailsContainer.SetActive(true);
                    // Set the header warning icons (fuel/repair)
                    RepopulateHeader();
                    break;
            }
        }
    }

    /// <summary>
    /// Picks the collapsed layout from ownership; owned trains get Collapsed_Owned_NotActive
    /// whether or not they are the current train.
    /// </summary>
    public void Collapse()
    {
        if (ownedTrain == null)
        {
            SetState(State.Collapsed_NotOwned);
        }
        else if (CLsaveData.GetInstance().currentTrain != ownedTrain)
        {
            SetState(State.Collapsed_Owned_NotActive);
        }
        else
        {
            SetState(State.Collapsed_Owned_NotActive);
        }
    }

    public void Expand()
    {
        SetState(State.Expanded);
    }

    /// <summary>
    /// Icons use two thresholds per stat: 0 or below gives the red sprite, 1 to 20 gives yellow,
    /// above 20 gives none; e.g. fuel 15 shows fuelYellow. An unowned train gets no icons.
    /// </summary>
    private void populateHeader()
    {
        Sprite fuelIconSprite = null;
        Sprite repairIconSprite = null;
        if (ownedTrain != null)
        {
            if (ownedTrain.GetFuelPercentage() <= 0)
            {
                fuelIconSprite = fuelRed;
            }
            else if (ownedTrain.GetFuelPercentage() <= 20)
            {
                fuelIconSprite = fuelYellow;
            }

            if (ownedTrain.GetRepairPercentage() <= 0)
            {
                repairIconSprite = repairRed;
            }
            else if (ownedTrain.GetRepairPercentage() <= 20)
            {
                repairIconSprite = repairYellow;
            }
        }

        // Unity's Object bool conversion is false for a null sprite, so a missing sprite hides the
        // icon.
        if (fuelIconSprite)
        {
            headerFuelIcon.enabled = true;
            headerFuelIcon.sprite = fuelIconSprite;
        }
        else
        {
            headerFuelIcon.enabled = false;
        }

        if (repairIconSprite)
        {
            headerRepairIcon.enabled = true;
            headerRepairIcon.sprite = repairIconSprite;
        }
        else
        {
            headerRepairIcon.enabled = false;
        }

        trainTypeText.text = LanguageManager.Instance.GetTextValue(trainType.trainNameKey);
        // Owned trains show current against type maximum passengers; unowned trains show the
        // type's minimum to maximum range.
        if (ownedTrain != null)
        {
            string format = LanguageManager.Instance.GetTextValue("TrainPanel.MaximumPassengersTextFormat_Owned");
            maxPassengersText.text = string.Format(format, ownedTrain.GetCurrentMaxPassengers(), trainType.GetMaxPassengers());
        }
        else
        {
            string format = LanguageManager.Instance.GetTextValue("TrainPanel.MaximumPassengersTextFormat_NotOwned");
            maxPassengersText.text = string.Format(format, trainType.GetMinPassengers(), trainType.GetMaxPassengers());
        }
    }

    /// <summary>
    /// Rebuilds the train picture from prefabs each call, so it can run again after a carriage is
    /// added.
    /// </summary>
    private void populateTrainSection()
    {
        RectTransform rt = trainContainer.GetComponent<RectTransform>();
        // destroy all the children
        for (int i = rt.childCount - 1; i >= 0; i--)
        {
            Transform child = rt.GetChild(i);
            // Every existing child of the container is destroyed before the new sprites are added.
            Destroy(child.gameObject);
        }

        int coalCars = trainType.startCoalCars;
        // Coal cars always come from the type; only passenger carriages include the owned train's
        // extra carriages.
        int carriages = trainType.startCarriages + (ownedTrain != null ? ownedTrain.extraCarriages : 0);

        // instantiate new ones
        float carriageWidth = rt.sizeDelta.y;
        float scaling = 1.1f;
        float scaledWidth = carriageWidth * scaling;

        // Placement runs right to left: carriages, then coal cars, then the engine at x = 20. With
        // slot 44, 1 coal car and 2 carriages, x starts at 152; carriages sit at 152 and 108, the
        // coal car at 64 and the engine at 20.
        float x = scaledWidth * (coalCars + carriages) + 20f;
        float y = 0f;
        for (int i = 0; i < carriages; i++)
        {
            GameObject newCarriage = GameObject.Instantiate(trainType.prefab_sprite_carriage);
            RectTransform newCarriageRT = newCarriage.GetComponent<RectTransform>();
            newCarriageRT.anchoredPosition = new Vector2(x, y);
            // SetParent with false keeps the anchoredPosition set above relative to the new parent
            // instead of keeping world space.
            newCarriageRT.transform.SetParent(trainContainer.transform, false);
            x -= scaledWidth;
        }

        for (int i = 0; i < coalCars; i++)
        {
            GameObject newCarriage = GameObject.Instantiate(trainType.prefab_sprite_coal_car);
            RectTransform newCarriageRT = newCarriage.GetComponent<RectTransform>();
            newCarriageRT.anchoredPosition = new Vector2(x, y);
            newCarriageRT.transform.SetParent(trainContainer.transform, false);
            x -= scaledWidth;
        }

        GameObject newEngine = GameObject.Instantiate(trainType.prefab_sprite_engine);
        RectTransform newEngineRT = newEngine.GetComponent<RectTransform>();
        newEngineRT.anchoredPosition = new Vector2(x, y);
        newEngineRT.transform.SetParent(trainContainer.transform, false);
    }

    private void populateBuySection()
    {
        string key = "TrainPanel.BuyButtonTextFormat";
        string format = LanguageManager.Instance.GetTextValue(key);
        buyButtonText.text = string.Format(format, CLutil.FormatCost(trainType.trainCost));
    }

    /// <summary>
    /// Shown count is type start carriages plus owned extras; the add button appears only for owned
    /// trains that CanAddCarriage allows.
    /// </summary>
    private void populateCarriageSection()
    {
        int carriages = trainType.startCarriages;
        if (ownedTrain != null)
        {
            carriages += ownedTrain.extraCarriages;
        }
        string key = "TrainPanel.CarriagesTextFormat";
        string format = LanguageManager.Instance.GetTextValue(key);
        carriagesText.text = string.Format(format, carriages);
        if (ownedTrain != null)
        {
            key = "TrainPanel.AddCarriageButtonTextFormat";
            format = LanguageManager.Instance.GetTextValue(key);
            addCarriageButtonText.text = string.Format(format, CLutil.FormatCost(trainType.extraCarriageCost));
            addCarriageButton.SetActive(ownedTrain.CanAddCarriage());
        }
        else
        {
            addCarriageButton.SetActive(false);
        }
    }

    private void populateFuelSection()
    {
        // Unowned trains count as full (100), so they show a level and no refuel buttons.
        int fuelPercentage = ownedTrain != null ? ownedTrain.GetFuelPercentage() : 100;
        if (fuelPercentage > 0)
        {
            string format = LanguageManager.Instance.GetTextValue("TrainPanel.FuelLevelTextFormat");
            fuelLevelText.text = string.Format(format, fuelPercentage);
        }
        else
        {
            fuelLevelText.text = LanguageManager.Instance.GetTextValue("TrainPanel.FuelEmptyText");
        }

        // hide the refuel timer once there is fuel
        if (fuelPercentage > 0)
        {
            fuelLevelText2.enabled = false;
        }

        // At or below 20 the coin refuel button always shows, and the ad button only when the
        // refuel cost is positive; e.g. fuel 10 with cost 50 shows both.
        if (fuelPercentage <= 20)
        {
            int cost = trainType.GetRefuelCost(fuelPercentage);
            refuelAdButton.SetActive(cost > 0);
            refuelButtonText.text = CLutil.FormatCost(cost);
            refuelButton.SetActive(true);
        }
        else
        {
            refuelAdButton.SetActive(false);
            refuelButton.SetActive(false);
        }
    }

    private void populateRepairSection()
    {
        // Mirrors populateFuelSection: unowned trains count as fully repaired.
        int repairPercentage = ownedTrain != null ? ownedTrain.GetRepairPercentage() : 100;
        if (repairPercentage > 0)
        {
            string format = LanguageManager.Instance.GetTextValue("TrainPanel.RepairLevelTextFormat");
            repairLevelText.text = string.Format(format, repairPercentage);
        }
        else
        {
            repairLevelText.text = LanguageManager.Instance.GetTextValue("TrainPanel.NeedsRepairText");
        }

        // hide the repair timer once repaired
        if (repairPercentage > 0)
        {
            repairLevelText2.enabled = false;
        }

        if (repairPercentage <= 20)
        {
            int cost = trainType.GetRepairCost(repairPercentage);
            repairAdButton.SetActive(cost > 0);
            repairButtonText.text = CLutil.FormatCost(cost);
            repairButton.SetActive(true);
        }
        else
        {
            repairAdButton.SetActive(false);
            repairButton.SetActive(false);
        }
    }

    /// <summary>
    /// Must be called before the panel is used; stores both inputs and then fills every section,
    /// since each helper reads the stored trainType and ownedTrain.
    /// </summary>
    public void Populate(TrainTypes.TrainType trainType, CLsaveData.OwnedTrain ownedTrain)
    {
        this.trainType = trainType;
        this.ownedTrain = ownedTrain;
        populateHeader();
        populateTrainSection();
        populateBuySection();
        populateCarriageSection();
        populateFuelSection();
        populateRepairSection();
    }

    public void RepopulateHeader()
    {
        populateHeader();
    }

    /// <summary>
    /// With enough money, the spend is recorded with the running total after this purchase
    /// (totalMoneyRemoved plus cost) before RemoveMoney changes it.
    /// </summary>
    public void OnBuyButtonPressed()
    {
        Game.GetInstance().PlayDefaultButtonSound();
        CLsaveData saveData = CLsaveData.GetInstance();
        Debug.Log("BUY");
        int trainCost = trainType.trainCost;
        if (saveData.money >= trainCost)
        {
            GameManager.GetInstance().GetComponent<CLanalytics>().RecordSpend(trainCost, "Buy Train", "Buy " + trainType.editorLabel, CLsaveData.GetInstance().totalMoneyRemoved + trainCost);
            saveData.RemoveMoney(trainCost);
            // The train is unlocked, added to the owned list and made current before a single
            // Save, then the panel is repopulated with the new owned record and expanded.
            saveData.Unlock(trainType.unlockID);
            ownedTrain = saveData.AddOwnedTrain(trainType);
            saveData.SetCurrentTrain(ownedTrain);
            saveData.Save();
            Populate(trainType, ownedTrain);
            Expand();

            Game.GetInstance().gameUI_trainScreen.OnTrainPanelDidBuy(this);
        }
        else {
            // With too little money nothing is spent and the coin store opens for the missing
            // purchase's cost.
            Game.GetInstance().gameUI_coinStore.Show(trainCost);
        }
    }

    /// <summary>
    /// Makes this panel's owned train the current one and saves before expanding and telling the
    /// train screen.
    /// </summary>
    public void OnUseButtonPressed()
    {
        Game.GetInstance().PlayDefaultButtonSound();
        Debug.Log("USE");
        CLsaveData.GetInstance().SetCurrentTrain(ownedTrain);
        CLsaveData.GetInstance().Save();
        Expand();
        Game.GetInstance().gameUI_trainScreen.OnTrainPanelDidSelect(this);
    }

    /// <summary>
    /// Returns silently, with no sound, for an unowned train or one that CanAddCarriage rejects.
    /// </summary>
    public void OnAddCarriageButtonPressed()
    {
        CLsaveData saveData = CLsaveData.GetInstance();
        Debug.Log("ADD CARRIAGE");
        if (ownedTrain == null)
        {
            return;
        }
        if (!ownedTrain.CanAddCarriage())
        {
            return;
        }
        int addCarriageCost = trainType.extraCarriageCost;
        if (saveData.money >= addCarriageCost)
        {
            GameManager.GetInstance().GetComponent<CLanalytics>().RecordSpend(addCarriageCost, "Add Carriage", "Add Carriage " + ownedTrain.trainType.editorLabel, CLsaveData.GetInstance().totalMoneyRemoved + addCarriageCost);
			// A successful purchase plays the carriage sound in place of the default button sound.
			Game.GetInstance().uiAudioSource.PlayOneShot(addCarriageSound);
            saveData.RemoveMoney(addCarriageCost);
            saveData.AddCarriage(ownedTrain);
            saveData.Save();
            // Header, train picture and carriage count are refreshed because the passenger limit,
            // sprite row and add button can all change.
            populateHeader();
            populateTrainSection();
            populateCarriageSection();
        }
        else {
            Game.GetInstance().PlayDefaultButtonSound();
            Game.GetInstance().gameUI_coinStore.Show(addCarriageCost);
        }
    }

    public void OnRefuelButtonPressed()
    {
        Game.GetInstance().PlayDefaultButtonSound();
        CLsaveData saveData = CLsaveData.GetInstance();
        Debug.Log("REFUEL");
        if (ownedTrain == null)
        {
            return;
        }
        // The cost is worked out from the current fuel level at the moment of pressing.
        int refuelCost = trainType.GetRefuelCost(ownedTrain.GetFuelPercentage());
        if (saveData.money >= refuelCost)
        {
            GameManager.GetInstance().GetComponent<CLanalytics>().RecordSpend(refuelCost, "Refuel", "Refuel " + ownedTrain.trainType.editorLabel, CLsaveData.GetInstance().totalMoneyRemoved + refuelCost);
            saveData.RemoveMoney(refuelCost);
            doRefuel();
        }
        else {
            Game.GetInstance().gameUI_coinStore.Show(refuelCost);
        }
    }

    /// <summary>
    /// Shared by the coin path and the ad-finished callback; the train screen is notified before
    /// the refuel is saved and the header and fuel section are refreshed.
    /// </summary>
    private void doRefuel()
    {
        Game.GetInstance().gameUI_trainScreen.OnTrainPanelDidRefuel(this);
        CLsaveData saveData = CLsaveData.GetInstance();
        saveData.Refuel(ownedTrain);
        saveData.Save();
        populateHeader();
        populateFuelSection();
    }

    /// <summary>
    /// A press while an ad is already playing is ignored so a second ad cannot start.
    /// </summary>
    public void OnRefuelAdButtonPressed()
    {
        if (GameManager.GetInstance().GetComponent<CLadManager>().IsAdInProgress())
        {
            return;
        }
        Game.GetInstance().PlayDefaultButtonSound();
        Debug.Log("REFUEL (AD)");
        // ShowAd returning true means the ad started; the refuel happens later in OnRefuelAdShown,
        // not here.
        if (GameManager.GetInstance().GetComponent<CLadManager>().ShowAd(CLadManager.e_adLocation.Refuel, OnRefuelAdShown, OnRefuelAdSkipped, OnRefuelAdFailed))
        {
            GameManager.GetInstance().GetComponent<CLanalytics>().RecordAdView(CLanalytics.AdViewReason.Refuel);
            CLsaveData.GetInstance().RecordAdShown();
        }
        else
        {
            // When no ad can be shown the failure is recorded and a dialog is shown; no fuel is
            // given.
            GameManager.GetInstance().GetComponent<CLanalytics>().RecordAdNotAvailable(CLanalytics.AdViewReason.Refuel);
            Game.GetInstance().gameUI_dialogManager.ShowStandardDialog(LanguageManager.Instance.GetTextValue("Dialog.NoVideosAvailable"), LanguageManager.Instance.GetTextValue("Dialog.OK"), OnRefuelAdNoAdsDialogDismissed, false);
        }
    }

    private void OnRefuelAdNoAdsDialogDismissed()
    {
        Game.GetInstance().PlayDefaultButtonSound();
    }

    private void OnRefuelAdErrorDialogDismissed()
    {
        Game.GetInstance().PlayDefaultButtonSound();
    }

    private void OnRefuelAdShown()
    {
        Debug.Log("The ad was successfully shown.");
        doRefuel();
    }

    /// <summary>
    /// A skipped ad gives no refuel and only shows the did-not-complete dialog.
    /// </summary>
    private void OnRefuelAdSkipped()
    {
        Debug.Log("The ad was skipped before reaching the end.");
        Game.GetInstance().gameUI_dialogManager.ShowStandardDialog(LanguageManager.Instance.GetTextValue("Dialog.VideoDidNotComplete"), LanguageManager.Instance.GetTextValue("Dialog.OK"), OnRefuelAdErrorDialogDismissed, false);
    }

    /// <summary>
    /// Failure is handled like a skip, but logged as an error.
    /// </summary>
    private void OnRefuelAdFailed()
    {
        Debug.LogError("The ad failed to be shown.");
        Game.GetInstance().gameUI_dialogManager.ShowStandardDialog(LanguageManager.Instance.GetTextValue("Dialog.VideoDidNotComplete"), LanguageManager.Instance.GetTextValue("Dialog.OK"), OnRefuelAdErrorDialogDismissed, false);
    }

    /// <summary>
    /// Same flow as refuelling: the cost comes from the current repair level and the coin store
    /// opens when money is short.
    /// </summary>
    public void OnRepairButtonPressed()
    {
        Game.GetInstance().PlayDefaultButtonSound();
        CLsaveData saveData = CLsaveData.GetInstance();
        Debug.Log("REPAIR (COINS)");
        if (ownedTrain == null)
        {
            return;
        }
        int repairCost = trainType.GetRepairCost(ownedTrain.GetRepairPercentage());
        if (saveData.money >= repairCost)
        {
            GameManager.GetInstance().GetComponent<CLanalytics>().RecordSpend(repairCost, "Repair", "Repair " + ownedTrain.trainType.editorLabel, CLsaveData.GetInstance().totalMoneyRemoved + repairCost);
            saveData.RemoveMoney(repairCost);
            doRepair();
        }
        else {
            Game.GetInstance().gameUI_coinStore.Show(repairCost);
        }
    }

    /// <summary>
    /// Shared by the coin and ad paths; saves the repair and refreshes the header icons and the
    /// repair section.
    /// </summary>
    private void doRepair()
    {
        CLsaveData saveData = CLsaveData.GetInstance();
        saveData.Repair(ownedTrain);
        saveData.Save();
        populateHeader();
        populateRepairSection();
    }

    public void OnRepairAdButtonPressed()
    {
        if (GameManager.GetInstance().GetComponent<CLadManager>().IsAdInProgress())
        {
            return;
        }
        Game.GetInstance().PlayDefaultButtonSound();
        Debug.Log("REPAIR (AD)");
        // Repair is given only through OnRepairAdShown after the ad finishes.
        if (GameManager.GetInstance().GetComponent<CLadManager>().ShowAd(CLadManager.e_adLocation.Repair, OnRepairAdShown, OnRepairAdSkipped, OnRepairAdFailed))
        {
            GameManager.GetInstance().GetComponent<CLanalytics>().RecordAdView(CLanalytics.AdViewReason.Repair);
            CLsaveData.GetInstance().RecordAdShown();
        }
        else
        {
            GameManager.GetInstance().GetComponent<CLanalytics>().RecordAdNotAvailable(CLanalytics.AdViewReason.Repair);
            Game.GetInstance().gameUI_dialogManager.ShowStandardDialog(LanguageManager.Instance.GetTextValue("Dialog.NoVideosAvailable"), LanguageManager.Instance.GetTextValue("Dialog.OK"), OnRefuelAdNoAdsDialogDismissed, false);
        }
    }

    private void OnRepairAdNoAdsDialogDismissed()
    {
        Game.GetInstance().PlayDefaultButtonSound();
    }

    private void OnRepairAdErrorDialogDismissed()
    {
        Game.GetInstance().PlayDefaultButtonSound();
    }

    private void OnRepairAdShown()
    {
        Debug.Log("The ad was successfully shown.");
        doRepair();
    }

    /// <summary>
    /// As with refuel, a skipped or failed ad grants nothing and shows the did-not-complete dialog.
    /// </summary>
    private void OnRepairAdSkipped()
    {
        Debug.Log("The ad was skipped before reaching the end.");
        Game.GetInstance().gameUI_dialogManager.ShowStandardDialog(LanguageManager.Instance.GetTextValue("Dialog.VideoDidNotComplete"), LanguageManager.Instance.GetTextValue("Dialog.OK"), OnRepairAdErrorDialogDismissed, false);
    }

    private void OnRepairAdFailed()
    {
        Debug.LogError("The ad failed to be shown.");
        Game.GetInstance().gameUI_dialogManager.ShowStandardDialog(LanguageManager.Instance.GetTextValue("Dialog.VideoDidNotComplete"), LanguageManager.Instance.GetTextValue("Dialog.OK"), OnRepairAdErrorDialogDismissed, false);
    }
}
