/*
 * Drives the fuel display and its refill panel. Update sets the fill image to Fuel/MaxFuel each
 * frame, shows the refill countdown, and picks bar sprites by tank size through SetFuelBar. The
 * panel's buttons refill either through an interstitial ad, loaded in Awake when a connection test
 * does not report an error, or through PlayerData.CupsTransaction, and each result is reported
 * with DialogBox.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FuelDisplay : MonoBehaviour {

    public GameObject Fuel;
    public GameObject RefilTime;
    public GameObject Background;

    public Sprite FuelBar3;
    public Sprite FuelBar4;
    public Sprite FuelBar5;
    public Sprite FuelBar7;

    public GameObject AdsPanel;
    public GameObject AdsListener;

    void Awake()
    {
        if (Network.TestConnection() != ConnectionTesterStatus.Error)
        {
            AdmobAd.Instance().LoadInterstitialAd(true);
        }
      
    }
    void Start()
    {   
        AdsPanel.SetActive(false);
        AdsListener = GameObject.Find("AdmobAdListener");
        SetFuelBar();
       
    }

    void Update()
    {
        float fuel = PlayerData.Fuel;
        float maxFuel = PlayerData.MaxFuel;
        // The fill is the ratio of current to max fuel; 3 of 5 gives 0.6.
        Fuel.GetComponent<Image>().fillAmount = fuel/maxFuel;
        RefilTime.GetComponent<Text>().text = HelperFunctions.GetRefilTimeFromSeconds(PlayerData.FuleRefillTime);
        // Run every frame so the sprites follow MaxFuel if it changes while the display is shown.
        SetFuelBar();


    }

    //Shows or hides the ads panel
    public void ShowHideAdsPanel()
    {
        AdsPanel.SetActive(!AdsPanel.activeSelf);
    }

    //Sound
    public void PlayMenuSound()
    {
        AudioSource audio = base.gameObject.GetComponent<AudioSource>();

        // Starts the clip only when it is not already playing, and stops a playing clip once
        // sounds are disabled.
        if (GameProperties.SoundsEnabled)
        {
            if (!audio.isPlaying)
            {
                audio.Play();
            }
        }
        else
        {
            if (audio.isPlaying)
            {
                audio.Stop();
            }
        }
    }
   
    public void RefilByVideo()
    {

        AdsPanel.SetActive(false);

        AdmobAdListener.ForCredits = false;
        DialogBox.ShowOneButtonDialog(DialogBox.NOTIFICATION, "Please wait video will be loaded soon.");
        // The ad is shown only if the listener reports it ready; otherwise only the wait notice
        // appears.
        if (AdmobAdListener.Ready)
        {            
            AdmobAdListener.ForCredits = false;
            AdmobAd.Instance().ShowInterstitialAd();
        }
    }
    public void RefilByTrophies()
    {
        // A full tank is rejected before CupsTransaction is called.
        if (PlayerData.Fuel == PlayerData.MaxFuel)
        {           
           DialogBox.ShowOneButtonDialog(DialogBox.NOTIFICATION, "Unable to buy a refill, your tank is already full.");
           return;
        }
        

        if (PlayerData.CupsTransaction(2, false))
        {

            PlayerData.Fuel = PlayerData.MaxFuel;
            // Stores the refill moment as a UTC Windows file time, in 100-nanosecond ticks.
            PlayerData.playerData.FuelRefilledTimestamp = DateTime.UtcNow.ToFileTimeUtc();
            
            AdsPanel.SetActive(false);

            DialogBox.ShowOneButtonDialog(DialogBox.NOTIFICATION, "Fuel tank refiled.");



        }
        else
        {
            AdsPanel.SetActive(false);
           DialogBox.ShowOneButtonDialog(DialogBox.NOTIFICATION, "Unable to buy a refill ,you don`t have enogh trophies.");

        }

    }

    public void SetFuelBar()
    {
        
        // Sprites are chosen by exact MaxFuel match; any value other than the three, four and five
        // constants falls through to FuelBar7.
        if (PlayerData.MaxFuel == CONSTANTS.THREE_FUEL)
        {
            Fuel.GetComponent<Image>().sprite = FuelBar3;
            Background.GetComponent<Image>().sprite = FuelBar3;
        }
        else if (PlayerData.MaxFuel == CONSTANTS.FOUR_FUEL)
        {
            Fuel.GetComponent<Image>().sprite = FuelBar4;
            Background.GetComponent<Image>().sprite = FuelBar4;
        }
        else if (PlayerData.MaxFuel == CONSTANTS.FIVE_FUEL)
        {
            Fuel.GetComponent<Image>().sprite = FuelBar5;
            Background.GetComponent<Image>().sprite = FuelBar5;
        }
        else
        {
            Fuel.GetComponent<Image>().sprite = FuelBar7;
            Background.GetComponent<Image>().sprite = FuelBar7;
        }
    }
}
