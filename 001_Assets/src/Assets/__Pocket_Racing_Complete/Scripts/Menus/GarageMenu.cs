using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// The garage menu
/// </summary>
public class GarageMenu:Menu {
    #region PUBLIC_MEMBERS
    public Camera MainCamera; //Reference to main camera
    [Header("UI")]
    public GameObject TopBar;//a reference to the top bar UI object
    public GameObject BottomMenu;//the reference for the bottom menu UI object
    public GameObject Footer; //Footer UI object
    public GameObject SelectionPanel; //The initial selection panel of the garage
    public GameObject CenterPanel; //The center panel (GUI)
    public GarageMenuCamera Camera;//the camera script reference
    public GameObject BrandName;//the name of the brand
    public GameObject ModelName;//the name of the model
    public GameObject BrandName2;//The brand name from the picture taking menu
    public GameObject ModelName2;//Model name from the picture taking menu
    public GameObject ButtonShowGUI;//the button to show GUI when picture taking
    public GameObject PictureTakingPanel;//the panel that has options when a picture is taken
    [Header("Upgrades")]
    public GameObject ButtonPerformance;
    public GameObject ButtonBody;
    public GameObject ButtonPaint;
    /// <summary>
    /// The performance panel UI object
    /// </summary>
    public GameObject PerformancePanel;
    /// <summary>
    /// The body panel UI object
    /// </summary>
    public GameObject BodyPanel;
    /// <summary>
    /// The panel from the painting section of garage
    /// </summary>
    public GameObject PaintPanel;
    public GameObject EngineUpgradePanel, AccelerationUpgradePanel, BrakesUpgradePanel, ChassisUpgradePanel;
    public Text MoneyUpgradePrice, CupUpgradePrice;
    /// <summary>
    /// Pip colors for levels that are reached and levels that are not.
    /// </summary>
    public Color EnabledLevel, DisabledLevel;
    public Image TopSpeedArrow, AccelerationArrow, BrakesArrow, SteeringArrow;
    /// <summary>
    /// Arrow tints for a higher and a lower stat after a purchase.
    /// </summary>
    public Color UpgradeArrow, DowngradeArrow;
    /// <summary>
    /// Goes on the section buttons that are not open. The open one is white.
    /// </summary>
    public Color SelectedPanelColor;
    /// <summary>
    /// How fast the arrows fade away
    /// </summary>
    public float FadingSpeed;
    /// <summary>
    /// How fast the panels will move
    /// </summary>
    public float UpgradeMoveSpeed;
    #endregion
    #region PRIVATE_MEMBERS
    /// <summary>
    /// Main is the list of all four performance panels, and each other value means that one panel
    /// is open. The slide coroutines also read it to know when to stop.
    /// </summary>
    public enum UpgradePanel { Main, Engine, Acceleration, Brakes, Chassis }
    private UpgradePanel currentPanel;
    /// <summary>
    /// The upgraded stats
    /// </summary>
    private VehicleSerializableData upgradeData;
    /// <summary>
    /// The position of the acceleration panel on screen
    /// </summary>
    private Vector2 acelerationPosition;
    /// <summary>
    /// The position of the brakes panel on screen
    /// </summary>
    private Vector2 brakesPosition;
    /// <summary>
    /// The position of the chasis panel
    /// </summary>
    private Vector2 chasisPosition;
    #endregion

    #region CUSTOMIZATION_PANEL_PROPERTIES
    /// <summary>
    /// The parts of vehicles that can be colored
    /// </summary>
    public enum ColorPart { BODY, FRONT_WINGS, BACK_WINGS, RIMS, NONE }
    [Header("Paint")]
    /// <summary>
    /// The reference to the Colors button part of the panel ui object
    /// </summary>
    public GameObject Colors;
    /// <summary>
    /// The custom colors panel on the ui
    /// </summary>
    public GameObject CustomColors;
    public GameObject BodyColorPanel, FrontWingsColorPanel, BackWingsColorPanel, TiresColorPanel;
    /// <summary>
    /// The preview color of the custom colors section in garage
    /// </summary>
    public Image PreviewColor;
    /// <summary>
    /// Each slider holds one 0–1 color component of the custom color.
    /// </summary>
    public Slider RedSlider, GreenSlider, BlueSlider;

    private ColorPart currentColorPart;
    /// <summary>
    /// The position of the front wings panel on screen
    /// </summary>
    private Vector2 frontWingsPosition;
    /// <summary>
    /// The position of the back wings panel on screen
    /// </summary>
    private Vector2 backWingsPosition;
    /// <summary>
    /// The position of the tires panel on screen
    /// </summary>
    private Vector2 tiresPosition;
    #endregion

    #region BODY_PANEL_PROPERTIES
    /// <summary>
    /// The parts of a vehicle that can be upgraded using the body section in garage
    /// </summary>
    public enum BodyPart { NONE, FRONT_WINGS, BACK_WINGS }
    [Header("Body Part")]
    /// <summary>
    /// The panel to select which part can be upgraded
    /// </summary>
    public GameObject BodyPartPanel;
    /// <summary>
    /// The panel that has panel that can upgrade the front wings
    /// </summary>
    public GameObject FrontWingsPartPanel;
    /// <summary>
    /// The panel that has buttons that upgrade the back wings
    /// </summary>
    public GameObject BackWingsPartPanel;
    /// <summary>
    /// NONE means both part panels are listed and neither is open.
    /// </summary>
    private BodyPart currentBodyPart;
    /// <summary>
    /// The position of the back wings panel on screen
    /// </summary>
    private Vector2 backWingsPartPosition;
    #endregion
    #region VEHICLES_PROPERTIES
    [Header("Vehicles")]
    /// <summary>
    /// The parent object from which the vehicles in the garage will be instantiated
    /// </summary>
    public Transform VehiclesParent;
    /// <summary>
    /// The position of the displayed vehicle
    /// </summary>
    public Vector3 ShowPosition;
    /// <summary>
    /// The rotation of the displayed vehicle
    /// </summary>
    public Vector3 ShowRotation;
    /// <summary>
    /// Also the child index of the template under VehiclesParent.
    /// </summary>
    private Vehicle.VehicleModel shownModel;
    /// <summary>
    /// The reference to the currently displayed vehicle
    /// </summary>
    private GameObject currentVehicle;
    #endregion
    
    #region UNITY_METHODS
    /// <summary>
    /// find and store the positions
    /// </summary>
    private void Awake() {
        // Shown here so a vehicle exists before Start sets up the panels, which restyle
        // currentVehicle.
        ShowModel(PlayerData.SelectedVehicle.Model);
        // Captured in Awake, before any panel can be moved. These are the list positions that
        // every reset returns to.
        acelerationPosition = AccelerationUpgradePanel.GetComponent<RectTransform>().anchoredPosition;
        brakesPosition = BrakesUpgradePanel.GetComponent<RectTransform>().anchoredPosition;
        chasisPosition = ChassisUpgradePanel.GetComponent<RectTransform>().anchoredPosition;
        frontWingsPosition = FrontWingsColorPanel.GetComponent<RectTransform>().anchoredPosition;
        backWingsPosition = BackWingsColorPanel.GetComponent<RectTransform>().anchoredPosition;
        tiresPosition = TiresColorPanel.GetComponent<RectTransform>().anchoredPosition;
        backWingsPartPosition = BackWingsPartPanel.GetComponent<RectTransform>().anchoredPosition;
    }
    /// <summary>
    /// Use this for initialization
    /// </summary>
	void Start() {
        LinkGameObjects();
        PerformancePanel.SetActive(false);
        currentPanel = UpgradePanel.Main;
        currentColorPart = ColorPart.NONE;
        // DisplayUpgradePanel(Main) sets upgradeData, so the DisplayColorPanel(NONE) after it
        // re-instantiates the vehicle and clears upgradeData. PerformanceButtonClick then takes a
        // fresh copy again.
        DisplayUpgradePanel(currentPanel);
        DisplayColorPanel(currentColorPart);
        // PerformancePanel was just deactivated, so this toggle opens the performance section at
        // start.
        PerformanceButtonClick();
        UpdateGUI();
	}
    /// <summary>
    /// Update is called once per frame
    /// </summary>
	void Update() {
        // Rewritten every frame so both label pairs follow shownModel after any vehicle change.
        // ShareToFacebook reads the second pair.
        BrandName.GetComponent<Text>().text = Vehicle.GetBrandName(shownModel);
        ModelName.GetComponent<Text>().text = Vehicle.GetModelName(shownModel);
        BrandName2.GetComponent<Text>().text = Vehicle.GetBrandName(shownModel);
        ModelName2.GetComponent<Text>().text = Vehicle.GetModelName(shownModel);
        UpdateGUI();
	}
    #endregion


    #region PERFORMANCE_PANEL_CALLBACKS

    /// <summary>
    /// Called when the next vehicle panel button is clicked
    /// </summary>
    public void NextVehicle_Click() {
        ShowModel(GetNextModel(shownModel));
    }

    /// <summary>
    /// Called when the previous vehicle panel button is clicked
    /// </summary>
    public void PreviousVehicle_Click() {
        ShowModel(GetPreviousModel(shownModel));
    }

    /// <summary>
    /// Called when the select vehicle panel button is clicked
    /// </summary>
    public void SelectCurrentVehicle_Click() {
        PlayerData.SelectVehicleModel(shownModel);
        DialogBox.ShowOneButtonDialog("Notification", "You have selected " + Vehicle.GetName(PlayerData.SelectedVehicle.Model) +
        " as your current racing vehicle.", null,"OK");
    }

    /// <summary>
    /// Handles back button click for the garage, by setting level type, and loading the corresponding level
    /// </summary>
    public override void BackClicked() {
        base.BackClicked();
        
        // Intro and career races return to CareerMenu, and single and fast-lap races return to
        // BackStageMenu. For multiplayer no level is loaded here.
        switch (RaceSetUp.CurrentRace.Type) {
            case RaceSetupData.RaceType.INTRO:
                LoadLevel("CareerMenu");
                break;
            case RaceSetupData.RaceType.CAREER:
                LoadLevel("CareerMenu");
                break;
            case RaceSetupData.RaceType.SINGLE:
                LoadLevel("BackStageMenu");
                break;
            case RaceSetupData.RaceType.FASTLAP:
                LoadLevel("BackStageMenu");
                break;
            case RaceSetupData.RaceType.MULTYPLAYER:
                break;
        }
    }
    #endregion

    #region PAINT_PANEL_CALLBACKS

    /// <summary>
    /// Called when the performance button is clicked
    /// active / deactivate the performance panel UI object
    /// </summary>
    public void PerformanceButtonClick() {
        // Toggles the panel. SelectionPanel is shown exactly when the performance panel is not.
        PerformancePanel.SetActive(!PerformancePanel.activeSelf);
        SelectionPanel.SetActive(!PerformancePanel.activeSelf);
        PaintPanel.SetActive(false);
        BodyPartPanel.SetActive(false);
        DisplayUpgradePanel(UpgradePanel.Main);
        // Positions are reset right away, which cuts short a slide in progress. The outward
        // coroutine also stops, because currentPanel is now Main.
        AccelerationUpgradePanel.GetComponent<RectTransform>().anchoredPosition = acelerationPosition;
        BrakesUpgradePanel.GetComponent<RectTransform>().anchoredPosition = brakesPosition;
        ChassisUpgradePanel.GetComponent<RectTransform>().anchoredPosition = chasisPosition;
        // The open section's button is white, and the others take SelectedPanelColor.
        ButtonPerformance.GetComponent<Image>().color = Color.white;
        ButtonBody.GetComponent<Image>().color = SelectedPanelColor;
        ButtonPaint.GetComponent<Image>().color = SelectedPanelColor;
    }

    /// <summary>
    /// Called when the body button is pressed
    /// active / deactivate the body panel UI object
    /// </summary>
    public void BodyButtonClick() {
        PaintPanel.SetActive(false);
        PerformancePanel.SetActive(false);
        BodyPartPanel.SetActive(!BodyPartPanel.activeSelf);
        SelectionPanel.SetActive(!BodyPartPanel.activeSelf);
        ButtonPerformance.GetComponent<Image>().color = SelectedPanelColor;
        ButtonBody.GetComponent<Image>().color = Color.white;
        ButtonPaint.GetComponent<Image>().color = SelectedPanelColor;
        // NONE also replaces upgradeData with a fresh copy and puts the saved body parts back on
        // the vehicle, dropping any preview.
        DisplayBodyPanel(BodyPart.NONE);
    }

    /// <summary>
    /// Called when the paint button is clicked
    /// active / deactivate the paint panel UI object
    /// </summary>
    public void PaintButtonClick() {
        PaintPanel.SetActive(!PaintPanel.activeSelf);
        SelectionPanel.SetActive(!PaintPanel.activeSelf);
        CustomColors.SetActive(false);
        PerformancePanel.SetActive(false);
        BodyPartPanel.SetActive(false);
        ButtonPerformance.GetComponent<Image>().color = SelectedPanelColor;
        ButtonBody.GetComponent<Image>().color = SelectedPanelColor;
        ButtonPaint.GetComponent<Image>().color = Color.white;
        // Leaving colors through NONE re-instantiates the vehicle if a preview was pending.
        DisplayColorPanel(ColorPart.NONE);
    }

    /// <summary>
    /// Called when a color part button is clicked
    /// </summary>
    /// <param name="part">The part of the car of which color is changing: formatted as int from ColorPart</param>
    public void ChangeColorPart_Click(int part) {
        // The int follows ColorPart order: 0 body, 1 front wings, 2 back wings, 3 rims, 4 none.
        ColorPart newColorPart = (ColorPart)part;
        // Clicking the part that is already open closes it.
        DisplayColorPanel(newColorPart == currentColorPart ? ColorPart.NONE : newColorPart);
    }

    /// <summary>
    /// Called when a custom color is complete
    /// </summary>
    public void CustomColorClose_Click() {
        CustomColors.SetActive(false);
        Colors.SetActive(true);
    }
    #endregion
    #region BODY_PANEL_CALLBACKS
    /// <summary>
    /// Called when a body part is clicked
    /// </summary>
    /// <param name="part">int from the body part enum, 1 is for front wings, 2 for back wings</param>
    public void ChangeBodyPart_Click(int part) {
        // In BodyPart order: 0 none, 1 front wings, 2 back wings.
        BodyPart newBodyPart = (BodyPart)part;
        // Same toggle as colors: clicking the open part again closes it.
        DisplayBodyPanel(newBodyPart == currentBodyPart ? BodyPart.NONE : newBodyPart);
    }
    #endregion

    /// <summary>
    /// Called when a change color button is clicked
    /// </summary>
    /// <param name="material">The material name to apply</param>
    public void PreviewColorClick(string material) {
        
        // A copy, so the preview can change colors without touching saved data until a purchase.
        VehicleSerializableData newData = PlayerData.GetVehicleData(shownModel).GetCopy();

        Color newColor = Color.white;
        // Every color change has the same flat price: 1000 credits or 1 trophy.
        ulong price = 1000;
        ulong cups = 1;
        string message = "CHANGING COLOR";
        switch (currentColorPart) {
            case ColorPart.BODY:
                newData.MaterialBody = material;
                // The part's current color, used to seed the sliders if "Custom" was chosen.
                newColor = newData.ColorBody;
                Vehicle.ChangeBodyColor(currentVehicle, material,newData.ColorBody,shownModel);
                break;
            case ColorPart.FRONT_WINGS:
                newData.MaterialFrontWings = material;
                newColor = newData.ColorFrontWings;
                Vehicle.ChangeFrontWingsColor(currentVehicle, material,newData.ColorFrontWings,shownModel,newData.FrontWing);
                break;
            case ColorPart.BACK_WINGS:
                newData.MaterialBackWings = material;
                newColor = newData.ColorBackWings;
                Vehicle.ChangeBackWingsColor(currentVehicle, material, newData.ColorBackWings,shownModel, newData.BackWing);
                break;
            case ColorPart.RIMS:
                newData.MaterialRims = material;
                newColor = newData.ColorRims;
                Vehicle.ChangeRimsColor(currentVehicle, material, newData.ColorRims);
                break;
        }
        upgradeData = newData;
        // "Custom" swaps the swatches for the sliders, which start from the part's current color.
        if (material == "Custom") {
            Colors.SetActive(false);
            CustomColors.SetActive(true);
            SetColorValues(newColor);
        }
        // Buy buttons show only when the saved data is not Equals the preview.
        SetUpBuyButtons(!PlayerData.GetVehicleData(upgradeData.Model).Equals(upgradeData), message, price, cups);
    }

    /// <summary>
    /// Called from editor when a component of the custom color is changed
    /// </summary>
    public void UpdateCustomColor() {
        // Slider values are used as 0–1 color components with alpha 1, so the sliders need a 0–1
        // range.
        Color customColor = new Color(RedSlider.value,GreenSlider.value,BlueSlider.value);
        PreviewColor.color = customColor;
        ulong price = 1000;
        ulong cups = 1;
        string message = "CHANGING COLOR";
        switch (currentColorPart) {
            case ColorPart.BODY:
                // Only the color changes here. The material chosen in PreviewColorClick stays in
                // upgradeData.
                upgradeData.ColorBody = customColor;
                Vehicle.ChangeBodyColor(currentVehicle, upgradeData.MaterialBody, upgradeData.ColorBody,upgradeData.Model);
                break;
            case ColorPart.FRONT_WINGS:
                upgradeData.ColorFrontWings = customColor;
                Vehicle.ChangeFrontWingsColor(currentVehicle, upgradeData.MaterialFrontWings, upgradeData.ColorFrontWings,upgradeData.Model, upgradeData.FrontWing);
                break;
            case ColorPart.BACK_WINGS:
                upgradeData.ColorBackWings = customColor;
                Vehicle.ChangeBackWingsColor(currentVehicle, upgradeData.MaterialBackWings,upgradeData.ColorBackWings,upgradeData.Model, upgradeData.BackWing);
                break;
            case ColorPart.RIMS:
                upgradeData.ColorRims = customColor;
                Vehicle.ChangeRimsColor(currentVehicle, upgradeData.MaterialRims, upgradeData.ColorRims);
                break;
        }
        SetUpBuyButtons(!PlayerData.GetVehicleData(upgradeData.Model).Equals(upgradeData), message, price, cups);
    }

    /// <summary>
    /// Sets the sliders and image that show the custom color
    /// </summary>
    /// <param name="c">The color to be shown</param>
    private void SetColorValues(Color c) {
        PreviewColor.color = c;
        // Setting Slider.value raises onValueChanged when the value differs. If that event calls
        // UpdateCustomColor, it runs here once per changed slider, with the color only partly
        // updated.
        RedSlider.value = c.r;
        GreenSlider.value = c.g;
        BlueSlider.value = c.b;
    }

    #region SHOP
    /// <summary>
    /// Called when the center panel is clicked on
    /// </summary>
    public void CenterPanelClick() {
        // Closes every section and shows the selection panel. The two NONE calls below drop
        // unbought color and body previews.
        PerformancePanel.SetActive(false);
        BodyPanel.SetActive(false);
        PaintPanel.SetActive(false);
        BodyPartPanel.SetActive(false);
        SelectionPanel.SetActive(true);
        ButtonPerformance.GetComponent<Image>().color = SelectedPanelColor;
        ButtonBody.GetComponent<Image>().color = SelectedPanelColor;
        ButtonPaint.GetComponent<Image>().color = SelectedPanelColor;
        DisplayColorPanel(ColorPart.NONE);
        DisplayBodyPanel(BodyPart.NONE);
    }
    #endregion
    #region UPGRADE_MANAGEMENT
    #region UI
    /// <summary>
    /// Show the up/down arrows depending on given data
    /// </summary>
    /// <param name="oldData">The old set of data</param>
    /// <param name="newData">The new set of data</param>
    private IEnumerator ShowUpgradeArrows(VehicleSerializableData oldData, VehicleSerializableData newData) {
        List<Image> Arrows = new List<Image>();
        CheckDataForUpgrade(oldData.TopSpeed, newData.TopSpeed, TopSpeedArrow, Arrows);
        CheckDataForUpgrade(oldData.Acceleration, newData.Acceleration, AccelerationArrow, Arrows);
        CheckDataForUpgrade(oldData.Braking, newData.Braking, BrakesArrow, Arrows);
        CheckDataForUpgrade(oldData.Steering, newData.Steering, SteeringArrow, Arrows);
        // Fades in until every listed arrow reaches alpha exactly 1, then out to exactly 0. An
        // empty list, where no stat changed, passes both checks at once. Arrows for unchanged
        // stats are not listed and keep whatever color they had.
        while (Arrows.Where(t => t.color.a == 1).Count() != Arrows.Count())
        {
            foreach(Image i in Arrows)
                i.color = SetAlpha(i.color, 1);
            yield return null;
        }
        while (Arrows.Where(t => t.color.a == 0).Count() != Arrows.Count()) {
            foreach (Image i in Arrows)
                i.color = SetAlpha(i.color, 0);
            yield return null;
        }
    }

    /// <summary>
    /// Helper method
    /// </summary>
    private Color SetAlpha(Color color,float to) {
        // MoveTowards never overshoots, so alpha lands exactly on 0 or 1 and the equality checks
        // in ShowUpgradeArrows can end. With FadingSpeed 2 and a 0.02 s frame, alpha moves 0.04
        // per frame, so each fade takes 25 frames. At FadingSpeed 0 alpha never moves.
        color.a = Mathf.MoveTowards(color.a, to,FadingSpeed*Time.deltaTime);
        return color;
    }

    /// <summary>
    /// Equal values add nothing, so unchanged stats get no arrow.
    /// </summary>
    private void CheckDataForUpgrade(float oldValue,float newValue,Image arrow,List<Image> arrows) {
        if(oldValue>newValue) {
            arrows.Add(arrow);
            // A down arrow is unrotated. An up arrow is the same image turned 180 degrees.
            arrow.GetComponent<RectTransform>().localEulerAngles = Vector3.zero;
            arrow.color = DowngradeArrow;
        } else if(oldValue<newValue) {
            arrows.Add(arrow);
            arrow.GetComponent<RectTransform>().localEulerAngles = new Vector3(0,0,180);
            arrow.color = UpgradeArrow;
        }
    }
    #endregion
    #region CALLBACKS
    #region PERFORMANCE
    public void EngineButtonClick() {
        if(currentPanel == UpgradePanel.Main) {
            DisplayUpgradePanel(UpgradePanel.Engine);

        } else {
            DisplayUpgradePanel(UpgradePanel.Main);
        }
    }
    public void AccelerationButtonClick() {
        if (currentPanel == UpgradePanel.Main) {
            DisplayUpgradePanel(UpgradePanel.Acceleration);
            // DisplayUpgradePanel must run before the coroutine starts, because the slide loop
            // checks currentPanel at once.
            StartCoroutine(MovingUpgradePanel(UpgradePanel.Acceleration, false));

        } else {
            DisplayUpgradePanel(UpgradePanel.Main);
            StartCoroutine(MovingUpgradePanel(UpgradePanel.Acceleration, true));
        }
    }
    public void BrakesButtonClick() {
        if (currentPanel == UpgradePanel.Main) {
            DisplayUpgradePanel(UpgradePanel.Brakes);
            StartCoroutine(MovingUpgradePanel(UpgradePanel.Brakes, false));
        } else {
            DisplayUpgradePanel(UpgradePanel.Main);
            StartCoroutine(MovingUpgradePanel(UpgradePanel.Brakes, true));
        }
    }
    public void ChassisButtonClick() {
        if (currentPanel == UpgradePanel.Main) {
            DisplayUpgradePanel(UpgradePanel.Chassis);
            StartCoroutine(MovingUpgradePanel(UpgradePanel.Chassis, false));
        } else {
            DisplayUpgradePanel(UpgradePanel.Main);
            StartCoroutine(MovingUpgradePanel(UpgradePanel.Chassis, true));
        }
    }
    
    public void ChangeUpgradeLevel(bool up) {
        // Each click moves the stage by exactly one.
        int level = up ? 1 : -1;
        bool result = true;
        ulong price = 0, cups = 0;
        bool canBuy = false;
        // Price table for this model, which GetPrice indexes by stage.
        DataSerializable data = VehicleData.Script.GetData(upgradeData.Model);
        VehicleSerializableData defaultData =  PlayerData.GetVehicleData(upgradeData.Model);
        string message = string.Empty;

        switch(currentPanel) {
            case UpgradePanel.Engine:
                // The price and message below use the stage after this step.
                result = upgradeData.IncrementTopSpeed(level);
                GetPrice(data,upgradeData.TopSpeedUpgradeStage, out price, out cups);
                // Buying is offered only above the saved stage. At or below it, the buttons hide.
                canBuy = upgradeData.TopSpeedUpgradeStage > defaultData.TopSpeedUpgradeStage;
                message = "ENGINE UPGRADING LEVEL " + upgradeData.TopSpeedUpgradeStage;
                break;
            case UpgradePanel.Acceleration:
                result = upgradeData.IncrementAcceleration(level);
                GetPrice(data, upgradeData.AccelerationUpgradeStage, out price, out cups);
                canBuy = upgradeData.AccelerationUpgradeStage > defaultData.AccelerationUpgradeStage;
                message = "ACCELERATION UPGRADING LEVEL " + upgradeData.AccelerationUpgradeStage;
                break;
            case UpgradePanel.Brakes:
                result = upgradeData.IncrementBraking(level);
                GetPrice(data, upgradeData.BrakingUpgradeStage, out price, out cups);
                canBuy = upgradeData.BrakingUpgradeStage > defaultData.BrakingUpgradeStage;
                message = "BRAKES UPGRADING LEVEL " + upgradeData.BrakingUpgradeStage;
                break;
            case UpgradePanel.Chassis:
                result = upgradeData.IncrementSteering(level);
                GetPrice(data, upgradeData.SteeringUpgradeStage, out price, out cups);
                canBuy = upgradeData.SteeringUpgradeStage > defaultData.SteeringUpgradeStage;
                message = "CHASSIS UPGRADING LEVEL " + upgradeData.SteeringUpgradeStage;
                break;
        }
        // When the increment returns false, nothing on screen changes.
        if (result) {
            ShowUpgradesLevel(upgradeData);
            // The stats compare saved data with the preview.
            StatsUI.DisplayUpgradeStats(PlayerData.GetVehicleData(shownModel), upgradeData);
            SetUpBuyButtons(canBuy, message,price,cups);
        }
    }
    /// <summary>
    /// Called when the level of a body part changes
    /// </summary>
    /// <param name="up">if true the upgrade will be increased otherwise decreased</param>
    public void ChangeBodyPartLevel_Click(bool up)
    {
        if(upgradeData == null) {
            upgradeData = PlayerData.GetVehicleData(shownModel);
        }
        switch (currentBodyPart)
        {
            case BodyPart.BACK_WINGS:
                upgradeData.ChangeBackWingsLevel(up);
                break;
            case BodyPart.FRONT_WINGS:
                upgradeData.ChangeFrontWingsLevel(up);
                break;
        }
            // Applies the previewed parts to the displayed vehicle, then refreshes the pips and
            // prices.
            Vehicle.SetUpBodyParts(currentVehicle, upgradeData);
            SetUpBodyUpgradeLevel();
    }

    /// <summary>
    /// Based on the current active upgrade setup corresponding data
    /// </summary>
    private void SetUpBodyUpgradeLevel() {
        // Works on a copy when no preview exists yet.
        if (upgradeData == null) {
            upgradeData = PlayerData.GetVehicleData(shownModel).GetCopy();
        }
        GameObject levelIndicator = null;
        int level = 0;
        ulong credits = 10000, cups = 1;
        string message = string.Empty;
        bool canBuy = false, isDefault = false, isPurchased = false;
        VehicleSerializableData defaultData = PlayerData.GetVehicleData(upgradeData.Model);
        switch (currentBodyPart)
        {
            case BodyPart.NONE:
                // With no part open there are no pips or buy buttons to refresh.
                return;
            case BodyPart.FRONT_WINGS:
                // Relies on the child path Upgrade/LevelIndicator under the part panel.
                levelIndicator = FrontWingsPartPanel.transform.FindChild("Upgrade").FindChild("LevelIndicator").gameObject;
                level = upgradeData.FrontWing;
                canBuy = level > defaultData.FrontWing;
                // Levels at or below the highest purchased one can be set again for free.
                isPurchased = level <= upgradeData.FrontWingPurchased;
                isDefault = level == defaultData.FrontWing;
                message = "FRONT WINGS UPGRADE LEVEL " + level;
                break;
            case BodyPart.BACK_WINGS:
                levelIndicator = BackWingsPartPanel.transform.FindChild("Upgrade").FindChild("LevelIndicator").gameObject;
                level = upgradeData.BackWing;
                isPurchased = level <= upgradeData.BackWingPurchased;
                isDefault = level == defaultData.BackWing;
                canBuy = level > defaultData.BackWing;
                message = "BACK WINGS UPGRADE LEVEL " + level;
                break;
        }
        // The price grows with the level: level 2 costs 20000 credits or 2 trophies, and level 0
        // costs nothing.
        credits *= (ulong)level;
        cups *= (ulong)level;
        // Two pips: level 1 lights the first, and level 2 lights both.
        for (int i = 0; i < 2; i++)
            levelIndicator.transform.GetChild(i).GetComponent<Image>().color = i < level ? EnabledLevel : DisabledLevel;
        StatsUI.DisplayUpgradeStats(PlayerData.GetVehicleData(shownModel), upgradeData);
        // A purchased level shows free buttons unless it is already the saved one. An unpurchased
        // level shows a price only above the saved level.
        if(isPurchased) {
            SetUpBuyButtons(!isDefault, message, 0, 0);
        } else {
            SetUpBuyButtons(canBuy, message, credits, cups);
        }
    }

    #endregion
    #endregion
    #endregion
    #region UI
    /// <summary>
    /// Moves the panel from to the place of the animated one
    /// </summary>
    /// <param name="panel">Wich panel to be animated</param>
    /// <param name="toStart">if true the animation will be back to the start</param>
    private IEnumerator MovingUpgradePanel(UpgradePanel panel,bool toStart) {
        GameObject move;
        Vector2 target = Vector2.zero;
        switch (panel) {
            case UpgradePanel.Acceleration:
                move = AccelerationUpgradePanel;
                // The outward target is the Engine panel's current anchored position, so an opened
                // panel lands in the top slot.
                target = toStart ? acelerationPosition : EngineUpgradePanel.GetComponent<RectTransform>().anchoredPosition;
                break;
            case UpgradePanel.Brakes:
                move = BrakesUpgradePanel;
                target = toStart ? brakesPosition : EngineUpgradePanel.GetComponent<RectTransform>().anchoredPosition;
                break;
            case UpgradePanel.Chassis:
                move = ChassisUpgradePanel;
                target = toStart ? chasisPosition : EngineUpgradePanel.GetComponent<RectTransform>().anchoredPosition;
                break;
            default:
                // Engine is never moved, since its position is the slot the other panels slide
                // into. Main has no panel to move.
                throw new UnityException("Only Acceleration, Brakes and Chasis can be passed as arguments!");
        }
        // Runs only while the panel is off target and its state still matches the request. An
        // outward slide (toStart false) continues while this panel is open, and a return slide
        // continues while it is not. Clicking the same button again flips currentPanel, so the
        // older coroutine ends on its next frame and the new one takes over, instead of both
        // pulling the panel.
        while (move.GetComponent<RectTransform>().anchoredPosition!=target && (currentPanel==panel)!=toStart) {
            // UpgradeMoveSpeed is in anchored units per second. At 600 with a 0.02 s smoothed
            // frame, the panel moves 12 units per frame. smoothDeltaTime keeps single slow frames
            // from causing jumps.
            move.GetComponent<RectTransform>().anchoredPosition=Vector2.MoveTowards(move.GetComponent<RectTransform>().anchoredPosition, target, UpgradeMoveSpeed*Time.smoothDeltaTime);
            yield return null;
        }
    }
    /// <summary>
    /// Called when the panel is active but you select a different section of the panel that changes the color
    /// </summary>
    /// <param name="part">The part whose color panel is shown</param>
    private void DisplayColorPanel(ColorPart part) {
        // With no part selected, all four part panels are listed and the swatches are hidden. With
        // one part selected, only its panel shows, moved to the body panel's slot.
        Colors.SetActive(!(part == ColorPart.NONE));
        BodyColorPanel.SetActive(part == ColorPart.NONE || part == ColorPart.BODY);
        FrontWingsColorPanel.SetActive(part == ColorPart.NONE || part == ColorPart.FRONT_WINGS);
        BackWingsColorPanel.SetActive(part == ColorPart.NONE || part == ColorPart.BACK_WINGS);
        TiresColorPanel.SetActive(part == ColorPart.NONE || part == ColorPart.RIMS);
        BodyColorPanel.transform.FindChild("Arrow").rotation = Quaternion.identity;
        BodyColorPanel.transform.FindChild("Details").gameObject.SetActive(false);
        FrontWingsColorPanel.transform.FindChild("Arrow").rotation = Quaternion.identity;
        FrontWingsColorPanel.transform.FindChild("Details").gameObject.SetActive(false);
        BackWingsColorPanel.transform.FindChild("Arrow").rotation = Quaternion.identity;
        BackWingsColorPanel.transform.FindChild("Details").gameObject.SetActive(false);
        TiresColorPanel.transform.FindChild("Arrow").rotation = Quaternion.identity;
        TiresColorPanel.transform.FindChild("Details").gameObject.SetActive(false);
        // Positions are restored before the switch, so a panel moved earlier comes back before
        // another one is moved.
        FrontWingsColorPanel.GetComponent<RectTransform>().anchoredPosition = frontWingsPosition;
        BackWingsColorPanel.GetComponent<RectTransform>().anchoredPosition = backWingsPosition;
        TiresColorPanel.GetComponent<RectTransform>().anchoredPosition = tiresPosition;
        // Price buttons hide on every switch, and a new preview shows them again.
        MoneyUpgradePrice.transform.parent.gameObject.SetActive(false);
        CupUpgradePrice.transform.parent.gameObject.SetActive(false);
        switch (part) {
            case ColorPart.NONE:
                CustomColors.SetActive(false);
                // A pending preview is dropped by re-instantiating the vehicle from saved data.
                if(upgradeData!=null) {
                    ShowModel(shownModel);
                    upgradeData = null;
                }
                Camera.ShowBody();
                break;
            case ColorPart.BODY:
                BodyColorPanel.transform.FindChild("Details").gameObject.SetActive(true);
                BodyColorPanel.transform.FindChild("Arrow").Rotate(0, 0, 180);
                Camera.ShowBody();
                break;
            case ColorPart.FRONT_WINGS:
                FrontWingsColorPanel.transform.FindChild("Details").gameObject.SetActive(true);
                FrontWingsColorPanel.transform.FindChild("Arrow").Rotate(0, 0, 180);
                FrontWingsColorPanel.GetComponent<RectTransform>().anchoredPosition = BodyColorPanel.GetComponent<RectTransform>().anchoredPosition;
                Camera.ShowFrontWings();
                break;
            case ColorPart.BACK_WINGS:
                BackWingsColorPanel.transform.FindChild("Details").gameObject.SetActive(true);
                BackWingsColorPanel.transform.FindChild("Arrow").Rotate(0, 0, 180);
                BackWingsColorPanel.GetComponent<RectTransform>().anchoredPosition = BodyColorPanel.GetComponent<RectTransform>().anchoredPosition;
                Camera.ShowBackWings();
                break;
            case ColorPart.RIMS:
                TiresColorPanel.transform.FindChild("Details").gameObject.SetActive(true);
                TiresColorPanel.transform.FindChild("Arrow").Rotate(0, 0, 180);
                TiresColorPanel.GetComponent<RectTransform>().anchoredPosition = BodyColorPanel.GetComponent<RectTransform>().anchoredPosition;
                Camera.ShowRims();
                break;
        }
        currentColorPart = part;
    }
    /// <summary>
    /// Called when the panel is activated but you select a different subpanel to be shown
    /// </summary>
    /// <param name="part">The body part whose panel is shown</param>
    private void DisplayBodyPanel(BodyPart part) {
        // Same layout rule as colors, with the back wings panel moved into the front wings slot.
        FrontWingsPartPanel.SetActive(part == BodyPart.NONE || part == BodyPart.FRONT_WINGS);
        BackWingsPartPanel.SetActive(part == BodyPart.NONE || part == BodyPart.BACK_WINGS);
        FrontWingsPartPanel.transform.FindChild("Arrow").rotation = Quaternion.identity;
        FrontWingsPartPanel.transform.FindChild("Details").gameObject.SetActive(false);
        FrontWingsPartPanel.transform.FindChild("Upgrade").gameObject.SetActive(false);
        BackWingsPartPanel.transform.FindChild("Arrow").rotation = Quaternion.identity;
        BackWingsPartPanel.transform.FindChild("Details").gameObject.SetActive(false);
        BackWingsPartPanel.transform.FindChild("Upgrade").gameObject.SetActive(false);
        BackWingsPartPanel.GetComponent<RectTransform>().anchoredPosition = backWingsPartPosition;
        MoneyUpgradePrice.transform.parent.gameObject.SetActive(false);
        CupUpgradePrice.transform.parent.gameObject.SetActive(false);
        switch (part) {
            case BodyPart.NONE:
                // Takes a fresh copy and restores the saved body parts, so leaving a part drops
                // its preview.
                upgradeData = PlayerData.GetVehicleData(shownModel).GetCopy();
                StatsUI.DisplayStats(upgradeData);
                Vehicle.SetUpBodyParts(currentVehicle, upgradeData);
                Camera.ShowBody();
                break;
            case BodyPart.FRONT_WINGS:
                FrontWingsPartPanel.transform.FindChild("Arrow").Rotate(0, 0, 180);
                FrontWingsPartPanel.transform.FindChild("Details").gameObject.SetActive(true);
                FrontWingsPartPanel.transform.FindChild("Upgrade").gameObject.SetActive(true);
                Camera.ShowFrontWings();
                break;
            case BodyPart.BACK_WINGS:
                BackWingsPartPanel.transform.FindChild("Arrow").Rotate(0, 0, 180);
                BackWingsPartPanel.transform.FindChild("Details").gameObject.SetActive(true);
                BackWingsPartPanel.transform.FindChild("Upgrade").gameObject.SetActive(true);
                BackWingsPartPanel.GetComponent<RectTransform>().anchoredPosition = FrontWingsPartPanel.GetComponent<RectTransform>().anchoredPosition;
                Camera.ShowBackWings();
                break;
        }
        currentBodyPart = part;
        // Runs after currentBodyPart is set, since it switches on it.
        SetUpBodyUpgradeLevel();
    }
    /// <summary>
    /// Called when the panel is visible but there was a change as the active subpanel
    /// </summary>
    /// <param name="panel">The upgrade panel to show</param>
    private void DisplayUpgradePanel(UpgradePanel panel) {
        // Main lists all four panels, and any other value shows only that one.
        EngineUpgradePanel.SetActive(panel == UpgradePanel.Main||panel==UpgradePanel.Engine);
        AccelerationUpgradePanel.SetActive(panel == UpgradePanel.Main||panel==UpgradePanel.Acceleration);
        BrakesUpgradePanel.SetActive(panel == UpgradePanel.Main||panel==UpgradePanel.Brakes);
        ChassisUpgradePanel.SetActive(panel == UpgradePanel.Main||panel==UpgradePanel.Chassis);
        EngineUpgradePanel.transform.FindChild("Details").gameObject.SetActive(false);
        AccelerationUpgradePanel.transform.FindChild("Details").gameObject.SetActive(false);
        BrakesUpgradePanel.transform.FindChild("Details").gameObject.SetActive(false);
        ChassisUpgradePanel.transform.FindChild("Details").gameObject.SetActive(false);
        EngineUpgradePanel.transform.FindChild("Upgrade").gameObject.SetActive(false);
        AccelerationUpgradePanel.transform.FindChild("Upgrade").gameObject.SetActive(false);
        BrakesUpgradePanel.transform.FindChild("Upgrade").gameObject.SetActive(false);
        ChassisUpgradePanel.transform.FindChild("Upgrade").gameObject.SetActive(false);
        EngineUpgradePanel.transform.FindChild("Arrow").rotation=Quaternion.identity;
        AccelerationUpgradePanel.transform.FindChild("Arrow").rotation=Quaternion.identity;
        BrakesUpgradePanel.transform.FindChild("Arrow").rotation=Quaternion.identity;
        ChassisUpgradePanel.transform.FindChild("Arrow").rotation=Quaternion.identity;
        MoneyUpgradePrice.transform.parent.gameObject.SetActive(false);
        CupUpgradePrice.transform.parent.gameObject.SetActive(false);
        switch (panel) {
            case UpgradePanel.Main:
                // Main drops any stage preview by taking a fresh copy.
                upgradeData = PlayerData.GetVehicleData(shownModel).GetCopy();
                StatsUI.DisplayStats(upgradeData);
                break;
            case UpgradePanel.Engine:
                EngineUpgradePanel.transform.FindChild("Details").gameObject.SetActive(true);
                EngineUpgradePanel.transform.FindChild("Upgrade").gameObject.SetActive(true);
                EngineUpgradePanel.transform.FindChild("Arrow").Rotate(0, 0, 180);
                break;
            case UpgradePanel.Acceleration:
                AccelerationUpgradePanel.transform.FindChild("Details").gameObject.SetActive(true);
                AccelerationUpgradePanel.transform.FindChild("Upgrade").gameObject.SetActive(true);
                AccelerationUpgradePanel.transform.FindChild("Arrow").Rotate(0, 0, 180);
                break;
            case UpgradePanel.Brakes:
                BrakesUpgradePanel.transform.FindChild("Details").gameObject.SetActive(true);
                BrakesUpgradePanel.transform.FindChild("Upgrade").gameObject.SetActive(true);
                BrakesUpgradePanel.transform.FindChild("Arrow").Rotate(0, 0, 180);
                break;
            case UpgradePanel.Chassis:
                ChassisUpgradePanel.transform.FindChild("Details").gameObject.SetActive(true);
                ChassisUpgradePanel.transform.FindChild("Upgrade").gameObject.SetActive(true);
                ChassisUpgradePanel.transform.FindChild("Arrow").Rotate(0, 0, 180);
                break;
        }
        // Set before ShowUpgradesLevel, which switches on currentPanel. It is also set before the
        // callers start MovingUpgradePanel, whose loop condition reads it from the first step.
        currentPanel = panel;
        ShowUpgradesLevel(upgradeData);
    }

    /// <summary>
    /// Shows the upgrade levels according to current state of upgrade
    /// </summary>
    private void ShowUpgradesLevel(VehicleSerializableData data) {
        GameObject levelIndicator = null;
        int level = 0;
        switch (currentPanel) {
            case UpgradePanel.Main:
                return;
            case UpgradePanel.Engine:
                levelIndicator = EngineUpgradePanel.transform.FindChild("Upgrade").FindChild("LevelIndicator").gameObject;
                level = data.TopSpeedUpgradeStage;
                break;
            case UpgradePanel.Acceleration:
                levelIndicator = AccelerationUpgradePanel.transform.FindChild("Upgrade").FindChild("LevelIndicator").gameObject;
                level = data.AccelerationUpgradeStage;
                break;
            case UpgradePanel.Brakes:
                levelIndicator = BrakesUpgradePanel.transform.FindChild("Upgrade").FindChild("LevelIndicator").gameObject;
                level = data.BrakingUpgradeStage;
                break;
            case UpgradePanel.Chassis:
                levelIndicator = ChassisUpgradePanel.transform.FindChild("Upgrade").FindChild("LevelIndicator").gameObject;
                level = data.SteeringUpgradeStage;
                break;
        }
        // Five pips, so stage 3 lights the first three.
        for (int i = 0; i < 5; i++)
            levelIndicator.transform.GetChild(i).GetComponent<Image>().color = i < level ? EnabledLevel : DisabledLevel;
    }
    #endregion
    #region UTILITIES
    private void SetUpBuyButtons(bool canBuy,string message,ulong priceCredits,ulong priceCups) {
        // When canBuy is false, both buttons are hidden.
        if (canBuy) {
            MoneyUpgradePrice.transform.parent.gameObject.SetActive(true);
            MoneyUpgradePrice.text = priceCredits + " Credits";
            // The same button is reused for every upgrade and color. Clearing the old listeners
            // keeps one click from charging once per earlier call. RemoveAllListeners does not
            // clear listeners set in the Inspector.
            MoneyUpgradePrice.transform.parent.GetComponent<Button>().onClick.RemoveAllListeners();
            // The closure keeps this call's price and message, but it reads upgradeData only when
            // the purchase is confirmed.
            MoneyUpgradePrice.transform.parent.GetComponent<Button>().onClick.AddListener(() => {
                // Credits are checked before the confirm dialog, and the sound plays only when the
                // check passes.
                if (PlayerData.Credits < priceCredits) {
                    DialogBox.ShowOneButtonDialog("Notification", "Not enough credits.", null, "OK");
                } else {
                    PlayMenuSound();
                    DialogBox.ShowBuyDialog(MoneyUpgradePrice.text, message, delegate() {
                        PlayerData.CreditsTransaction(priceCredits, false);
                        upgradeData.Purchased();
                        // Started before SetVehicleData so the arrows compare the stored data with
                        // the purchased copy. CheckDataForUpgrade runs inside StartCoroutine, up
                        // to the first yield, so the directions are fixed before the save.
                        StartCoroutine(ShowUpgradeArrows(PlayerData.GetVehicleData(shownModel), upgradeData));
                        PlayerData.SetVehicleData(upgradeData);
                        // A fresh copy, so later previews do not edit the object just handed to
                        // PlayerData.
                        upgradeData = PlayerData.GetVehicleData(shownModel).GetCopy();
                        StatsUI.DisplayStats(upgradeData);
                        MoneyUpgradePrice.transform.parent.gameObject.SetActive(false);
                        CupUpgradePrice.transform.parent.gameObject.SetActive(false);
                    });
                }
            });
            CupUpgradePrice.transform.parent.gameObject.SetActive(true);
            CupUpgradePrice.text = priceCups + " Trophies";
            CupUpgradePrice.transform.parent.GetComponent<Button>().onClick.RemoveAllListeners();
            CupUpgradePrice.transform.parent.GetComponent<Button>().onClick.AddListener(() => {
                // Here the sound plays before the trophy check.
                PlayMenuSound();
                if (PlayerData.Cups < priceCups) {
                    DialogBox.ShowOneButtonDialog("Notification", "Not enough trophies", null, "OK");
                } else {
                    DialogBox.ShowBuyDialog(CupUpgradePrice.text, message, delegate() {
                        PlayerData.CupsTransaction(priceCups, false);
                        upgradeData.Purchased();
                        StartCoroutine(ShowUpgradeArrows(PlayerData.GetVehicleData(shownModel), upgradeData));
                        PlayerData.SetVehicleData(upgradeData);
                        upgradeData = PlayerData.GetVehicleData(shownModel).GetCopy();
                        StatsUI.DisplayStats(upgradeData);
                        MoneyUpgradePrice.transform.parent.gameObject.SetActive(false);
                        CupUpgradePrice.transform.parent.gameObject.SetActive(false);
                    });
                }
            });
        } else {
            MoneyUpgradePrice.transform.parent.gameObject.SetActive(false);
            CupUpgradePrice.transform.parent.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Gets the price for the given upgrade stage 
    /// </summary>
    /// <param name="data">The stage you wanna check</param>
    /// <param name="level">The level of upgrade</param>
    /// <param name="priceCredits">The returning price for the current level in credits</param>
    /// <param name="priceCups">The returning price for the current level in cups</param>
    private void GetPrice(DataSerializable data,int level, out ulong priceCredits, out ulong priceCups) {
        // PerformanceData needs an entry at every stage the upgrade can reach. A stage past its
        // end throws.
        priceCredits=data.PerformanceData[level].Credits;
        priceCups=data.PerformanceData[level].Cups;
    }

    /// <summary>
    /// Displays the vehicle with the given visual configurations on the scene
    /// </summary>
    /// <param name="model">The model to display</param>
    private void ShowModel(Vehicle.VehicleModel model) {
        // Destroy takes effect at the end of the frame, and the reference is replaced below.
        if (currentVehicle != null) Destroy(currentVehicle);
        shownModel = model;
        // Child order under VehiclesParent must match the VehicleModel values: child i is the
        // template for model i.
        for (int i = 0; i < VehiclesParent.childCount; i++) {
            GameObject vehicle = VehiclesParent.GetChild(i).gameObject;
            if (i == (int)model) {
                // The clone has no parent, so ShowPosition and ShowRotation are world values.
                currentVehicle = Instantiate(vehicle) as GameObject;
                currentVehicle.transform.position = ShowPosition;
                currentVehicle.transform.eulerAngles = ShowRotation;
                currentVehicle.SetActive(true);
                // Colors and parts come from saved data, not from any preview.
                VehicleSerializableData data = PlayerData.GetVehicleData(shownModel);
                Vehicle.ChangeAllColors(currentVehicle, data);
                Vehicle.SetUpBodyParts(currentVehicle, data);
            } else {
                // The other templates are hidden. The chosen one is left as it is, and only its
                // clone is activated.
                vehicle.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Gets the next model in the list that can be played with
    /// </summary>
    /// <param name="model">The model from wich to get the next one that can be played,based on ordering in the Vehicle static class</param>
    private Vehicle.VehicleModel GetNextModel(Vehicle.VehicleModel model) {
        Vehicle.VehicleModel newModel = Vehicle.GetNextModel(model);
        // Models whose saved data is not Bought are skipped. The search ends at the first bought
        // one in that direction.
        if (PlayerData.GetVehicleData(newModel).Bought) return newModel;
        return GetNextModel(newModel); //recursively search
    }

    /// <summary>
    /// Gets the previous model in the list that can be played with
    /// </summary>
    ///<param name="model">The model from wich to get the next one that can be played,based on ordering in the Vehicle static class</param>
    private Vehicle.VehicleModel GetPreviousModel(Vehicle.VehicleModel model) {
        Vehicle.VehicleModel newModel = Vehicle.GetPreviousModel(model);
        if (PlayerData.GetVehicleData(newModel).Bought) return newModel;
        return GetPreviousModel(newModel); //recursively search
    }
    #endregion
    #region SOCIAL
    /// <summary>
    /// Takes a screenshot
    /// </summary>
    public void TakePicture() {
        StartCoroutine(TakePictureCoroutine());
    }
    public IEnumerator TakePictureCoroutine() {
        SetGUIVisibility(false);
        // The share, take and back buttons are hidden so they stay out of the picture.
        PictureTakingPanel.transform.FindChild("ButtonShare").gameObject.SetActive(false);
        PictureTakingPanel.transform.FindChild("SharePanel").gameObject.SetActive(false);
        PictureTakingPanel.transform.FindChild("ButtonTakePicture").gameObject.SetActive(false);
        PictureTakingPanel.transform.FindChild("ButtonBackToInitial").gameObject.SetActive(false);
        // -1000 moves the bottom menu further than -640, the position used while taking pictures.
        BottomMenu.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -1000);
        // Stopping the animation holds the camera still for the shot. SetGUIVisibility and
        // ButtonBackToPictureTaking_Click start it again.
        MainCamera.GetComponent<Animation>().Stop();
        if(!MainCamera.GetComponent<AudioSource>().isPlaying)
            MainCamera.GetComponent<AudioSource>().Play();
        // The half-second wait lets the hidden UI disappear from the rendered frame before
        // capture.
        yield return new WaitForSeconds(0.5f);
        try {
            // The file name must match the path ShareToFacebook reads. On mobile platforms, a
            // relative name is written under persistentDataPath.
            UnityEngine.Application.CaptureScreenshot("Screenshot.png");
        } catch (System.Exception e) {
            // A capture failure is only logged, and the UI is restored regardless.
            Debug.Log(e.Message+"\n"+e.StackTrace);
        }
        // CaptureScreenshot writes at the end of a frame, so the UI is restored only after this
        // wait to keep it out of the picture.
        yield return new WaitForSeconds(0.5f);
        BottomMenu.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -640);
        PictureTakingPanel.transform.FindChild("ButtonTakePicture").gameObject.SetActive(true);
        PictureTakingPanel.transform.FindChild("SharePanel").gameObject.SetActive(false);
        PictureTakingPanel.transform.FindChild("ButtonShare").gameObject.SetActive(true);
        // After a shot, the way back leads to picture taking, not to the initial view.
        PictureTakingPanel.transform.FindChild("ButtonBackToPictureTaking").gameObject.SetActive(true);
    }

    public void SetGUIVisibility(bool visible) {
        CenterPanel.SetActive(visible);
        SelectionPanel.SetActive(visible);
        Footer.SetActive(visible);
        // The picture-taking controls and the show-GUI button are shown exactly when the main GUI
        // is hidden.
        PictureTakingPanel.SetActive(!visible);
        ButtonShowGUI.SetActive(!visible);
        if (!visible) {
            // Picture-taking positions: top bar at 0 and bottom menu at -640. The shown layout
            // uses -100 and -400.
            TopBar.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            BottomMenu.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -640);
            PictureTakingPanel.transform.FindChild("ButtonShare").gameObject.SetActive(false);
            PictureTakingPanel.transform.FindChild("SharePanel").gameObject.SetActive(false);
            PictureTakingPanel.transform.FindChild("ButtonTakePicture").gameObject.SetActive(true);
            PictureTakingPanel.transform.FindChild("ButtonBackToInitial").gameObject.SetActive(true);
        } else {
            TopBar.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -100);
            BottomMenu.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -400);
            PictureTakingPanel.transform.FindChild("ButtonShare").gameObject.SetActive(false);
            PictureTakingPanel.transform.FindChild("SharePanel").gameObject.SetActive(false);
            PictureTakingPanel.transform.FindChild("ButtonTakePicture").gameObject.SetActive(false);
            PictureTakingPanel.transform.FindChild("ButtonBackToInitial").gameObject.SetActive(false);
        }
        // Restarts the camera animation that TakePictureCoroutine stops.
        if (!MainCamera.GetComponent<Animation>().isPlaying)
            MainCamera.GetComponent<Animation>().Play();
    }

    public void ButtonBackToInitial_Click() {
        SetGUIVisibility(true);
        PictureTakingPanel.transform.FindChild("ButtonBackToInitial").gameObject.SetActive(false);
    }

    public void ButtonBackToPictureTaking_Click() {
        PictureTakingPanel.transform.FindChild("ButtonShare").gameObject.SetActive(false);
        PictureTakingPanel.transform.FindChild("SharePanel").gameObject.SetActive(false);
        PictureTakingPanel.transform.FindChild("ButtonTakePicture").gameObject.SetActive(true);
        PictureTakingPanel.transform.FindChild("ButtonBackToInitial").gameObject.SetActive(true);
        PictureTakingPanel.transform.FindChild("ButtonBackToPictureTaking").gameObject.SetActive(false);
        if (!MainCamera.GetComponent<Animation>().isPlaying)
            MainCamera.GetComponent<Animation>().Play();
    }

    public void ShareButton_Click() {
        PictureTakingPanel.transform.FindChild("ButtonShare").gameObject.SetActive(false);
        PictureTakingPanel.transform.FindChild("SharePanel").gameObject.SetActive(true);
    }

    public override void ShareToFacebook() {
        // Must match the file name given to CaptureScreenshot.
        string path = Application.persistentDataPath + "/Screenshot.png";
        StartCoroutine(UploadFile(path, delegate(bool success,string url) {
            Debug.Log("Image uploaded:" + success + "\nImage URL:" + url);
            // The current dialog closes whether the upload succeeded or not.
            DialogBox.CloseCurrentDialog();
            if (success) {
                // The text uses the picture-taking labels, which Update keeps in step with
                // shownModel.
                GameObject.Find("SocialNetworks").GetComponent<SocialNetworksUtillity>().Share(SocialNetworksUtillity.ShareLink,SocialNetworksUtillity.ShareTitle, "Here is my personalized "+BrandName2.GetComponent<Text>().text+" "+ModelName2.GetComponent<Text>().text+"!Do you think you could have a better car than me?", url, string.Empty);
            } else {
                DialogBox.ShowOneButtonDialog("Warning", "Upload failed!", null, "OK");
            }
        }));
    }
    #endregion
}
