/*
 * Lets the player cycle through vehicle models and buy the one shown with credits or trophies.
 * Awake refuses entry with a dialog that returns to the previous level when no region or division
 * is set. Otherwise it picks the model list by RaceSetUp.CurrentRace.Type: the current region and
 * division for intro and career races, and GetVehicles(-1, -1) for single, multiplayer and fast
 * lap. currentModel indexes that list and wraps in both directions. ShowModel clones the matching
 * preview object, and UpdateUI rebuilds the name labels and buy buttons. The purchase handlers
 * charge through PlayerData, mark the vehicle bought and selected, save it and refresh.
 */
using UnityEngine;
using UnityEngine.UI;


public class VehicleDealerMenu : Menu
{
    [Header("UI")]
    public Button BuyWithCredits;
    public Button BuyWithCups;
    public Text BrandName;
    public Text ModelName;

    [Header("Vehicles")]
    public Transform VehiclesParent;
    public Vector3 ShowPosition;
    public Vector3 ShowRotation;

    private int currentModel;
    private GameObject currentVehicle;
    private Vehicle.VehicleModel[] models;

    /// <summary>
    /// The model at currentModel, read by UpdateUI, ShowModel and both purchase handlers.
    /// </summary>
    private Vehicle.VehicleModel shownModel
    {
        get
        {
            return models[currentModel];
        }
    }

    void Awake()
    {
        // A value of -1 in either SelectedRegion or CurrentDivision blocks the dealer, and Awake
        // returns before the model list is built.
        if (PlayerData.SelectedRegion == -1 || PlayerData.CurrentDivision == -1)
        {
            DialogBox.ShowOneButtonDialog("Notification", "Please go to career first.", delegate()
            {
                LoadPreviousLevel();
            }, "OK");
            return;
        }
        else
        {
            switch (RaceSetUp.CurrentRace.Type)
            {
                case RaceSetupData.RaceType.INTRO:
                    models = VehicleData.Script.GetVehicles(PlayerData.SelectedRegion, PlayerData.CurrentDivision).ToArray();
                    break;

                case RaceSetupData.RaceType.CAREER:
                    models = VehicleData.Script.GetVehicles(PlayerData.SelectedRegion, PlayerData.CurrentDivision).ToArray();
                    break;

                case RaceSetupData.RaceType.SINGLE:
                    models = VehicleData.Script.GetVehicles(-1, -1).ToArray();
                    break;

                case RaceSetupData.RaceType.MULTYPLAYER:
                    models = VehicleData.Script.GetVehicles(-1, -1).ToArray();
                    break;

                case RaceSetupData.RaceType.FASTLAP:
                    models = VehicleData.Script.GetVehicles(-1, -1).ToArray();
                    break;
            }

            currentModel = 0;
            // The first model in the list is shown on entry.
            ShowModel(models[0]);
        }
    }

    void Start()
    {
        LinkGameObjects();
        UpdateGUI();
    }

    void Update()
    {
        UpdateGUI();
    }

    public void NextVehicle_Click()
    {
        // Wraps forward: with 5 models, index 4 goes to 0.
        currentModel = (currentModel + 1) % models.Length;
        ShowModel(models[currentModel]);

        UpdateUI();
    }

    public void PreviousVehicle_Click()
    {
        // Wraps backward: with 5 models, index 0 goes to 4.
        currentModel -= 1;
        if (currentModel < 0)
        {
            currentModel = models.Length - 1;
        }
        ShowModel(models[currentModel]);

        UpdateUI();
    }

    public override void BackClicked()
    {
        base.BackClicked();

        // Leaving for the garage is refused until a vehicle has been selected.
        if (PlayerData.SelectedVehicle == null)
            DialogBox.ShowOneButtonDialog("Notification", "You need to buy a vehicle.", null, "OK");
        else
            LoadLevel("GarageMenu");
    }

    private void UpdateUI()
    {
        BrandName.text = Vehicle.GetBrandName(shownModel);
        ModelName.text = Vehicle.GetModelName(shownModel);

        // This data object is captured by both button delegates, which take their prices and names
        // from it.
        VehicleSerializableData data = PlayerData.GetVehicleData(shownModel);

        if (data.Bought)
        {
            BuyWithCredits.gameObject.SetActive(false);
            BuyWithCups.gameObject.SetActive(false);
        }
        else
        {
            BuyWithCredits.gameObject.SetActive(true);
            BuyWithCredits.transform.FindChild("Price").GetComponent<Text>().text = data.PriceCredit + " CR";
            // Clearing listeners before adding one keeps each button to a single handler. UpdateUI
            // runs on every model change and after each purchase, so handlers would otherwise pile
            // up.
            BuyWithCredits.onClick.RemoveAllListeners();
            BuyWithCredits.onClick.AddListener(delegate() {
                // The purchase runs only after the player confirms in the buy dialog.
                DialogBox.ShowBuyDialog(data.PriceCredit + " CR", "You are about to buy " + Vehicle.GetBrandName(data.Model) + " " + Vehicle.GetModelName(data.Model), delegate() {
                    BuyWithCredit(data.PriceCredit);
                });
            });

            BuyWithCups.gameObject.SetActive(true);
            BuyWithCups.transform.FindChild("Price").GetComponent<Text>().text = data.PriceCup + " TR";
            BuyWithCups.onClick.RemoveAllListeners();
            BuyWithCups.onClick.AddListener(delegate() {
                DialogBox.ShowBuyDialog(data.PriceCup + " TR", "You are about to buy " + Vehicle.GetBrandName(data.Model) + " " + Vehicle.GetModelName(data.Model), delegate() {
                    BuyWithCup(data.PriceCup);
                });
            });
        }
    }

    public void BuyWithCredit(ulong price)
    {
        // The vehicle data is fetched again for the shown model after the charge succeeds, marked
        // bought and selected, and saved back with SetVehicleData.
        if (PlayerData.CreditsTransaction(price, false))
        {
            VehicleSerializableData data = PlayerData.GetVehicleData(shownModel);
            data.BuyAndSelect();
            PlayerData.SetVehicleData(data);
            
            // When this is the player's only vehicle, confirming the notice returns to the
            // previous level. With more than one vehicle, the player stays on the dealer.
            if(PlayerData.NumberOfVehicles > 1)
            {
                DialogBox.ShowOneButtonDialog("Notification", "Vehicle purchased successfully.", null, "OK");
            }
            else
            {
                DialogBox.ShowOneButtonDialog("Notification", "You have successfully purchased your first vehicle.", delegate()
                {
                    LoadPreviousLevel();
                }, "OK");
            }

            // With Bought now set, this hides both buy buttons.
            UpdateUI();
        }
        else
        {
            DialogBox.ShowOneButtonDialog("Notification", "Not enough credits.", null, "OK");
        }
    }

    public void BuyWithCup(ulong price)
    {
        // Same flow as BuyWithCredit, but charged in trophies.
        if (PlayerData.CupsTransaction(price, false))
        {
            VehicleSerializableData data = PlayerData.GetVehicleData(shownModel);
            data.BuyAndSelect();
            PlayerData.SetVehicleData(data);


            if(PlayerData.NumberOfVehicles > 1)
            {
                DialogBox.ShowOneButtonDialog("Notification", "Vehicle purchased successfully.", null, "OK");
            }
            else
            {
                DialogBox.ShowOneButtonDialog("Notification", "You have successfully purchased your first vehicle.", delegate()
                {
                    LoadPreviousLevel();
                }, "OK");
            }
            
            UpdateUI();
        }
        else
        {
            DialogBox.ShowOneButtonDialog("Notification", "Not enough trophies.", null, "OK");
        }
    }

    /// <summary>
    /// Destroys the previous preview clone, then walks VehiclesParent's children. The child whose
    /// index equals the model's enum value is cloned, so children must be ordered like the enum.
    /// The clone is placed at ShowPosition and ShowRotation and painted with the saved colours and
    /// body parts. The other template children are deactivated.
    /// </summary>
    private void ShowModel(Vehicle.VehicleModel model)
    {
        if (currentVehicle != null)
        {
            Destroy(currentVehicle);
        }

        for (int i = 0; i < VehiclesParent.childCount; i++)
        {
            GameObject vehicle = VehiclesParent.GetChild(i).gameObject;
            if (i == (int)model)
            {
                currentVehicle = Instantiate(vehicle);

                currentVehicle.transform.position = ShowPosition;
                currentVehicle.transform.eulerAngles = ShowRotation;

                currentVehicle.SetActive(true);

                // The data comes from shownModel, which matches the model argument because every
                // caller passes models[currentModel].
                var vehicleData = PlayerData.GetVehicleData(shownModel);
                Vehicle.ChangeAllColors(currentVehicle, vehicleData);
                Vehicle.SetUpBodyParts(currentVehicle, vehicleData);

                UpdateUI();
            }
            else
            {
                vehicle.SetActive(false);
            }
        }
    }
}
