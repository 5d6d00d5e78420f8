/*
 * Runs the shared menu behaviour that the scene menus inherit: a player info bar that is refreshed
 * every frame, scene switching that remembers the previous scene, and list builders that fill
 * scroll containers with cloned row templates. Scene objects come either from the inspector or
 * from LinkGameObjects, which subclasses call in their own Start before any refresh. The Twitter
 * panel methods must be called in order: request token, then PIN, then tweet. UploadFile runs as a
 * coroutine that re-encodes an image as PNG, sends it over FTP and reports the public URL or an
 * error through its callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using UnityEngine;
using UnityEngine.UI;
using static RaceSetupData;
using Networking;
using ServerlessBackend.Data;

public class Menu : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// Static, so the value carries across scene loads and is shared by every Menu instance; the
    /// PlayerStatus DrawList reads it to choose the placeholder picture.
    /// </summary>
    public static MultiplayerPartyType MultiplayerType;
    /// <summary>
    /// Written by LoadLevel just before each scene change, so it always names the scene that was
    /// active before the latest load.
    /// </summary>
    public static String PreviousLevelName;

    /// <summary>
    /// These references can be set in the inspector; LinkGameObjects fills only those left null.
    /// </summary>
    public GameObject LoadingMask;
    public GameObject LoginPanel;
    public GameObject PlayerInfo;
    public GameObject PlayerName;
    public GameObject PlayerCredit;
    public GameObject PlayerCups;
    public GameObject PlayerLevel;
    public GameObject PlayerPicture;
    public GameObject MusicPlayer;
    public GameObject SystemSettings;
    public GameObject TwitterPanel, PinPanel, TweetPanel;
    /// <summary>
    /// Placeholder sprites for player rows with no picture data: NoImage for a Global party,
    /// EmtySlot for any other party type.
    /// </summary>
    public Sprite NoImage;
    public Sprite EmtySlot;
    #endregion

    #region Unity methods
    // Use this for initialization
    void Start()
    {
        // Every plain Menu that starts resets the shared party type to Global; subclasses that
        // declare their own Start skip this.
        MultiplayerType = MultiplayerPartyType.Global;
    }

    #region Generic methods
    /// <summary>
    /// Links game object
    /// </summary>
    public void LinkGameObjects()
    {
        // Runs only in scenes whose name contains "Menu". Only null fields are filled, so
        // inspector assignments win. PlayerInfo is resolved before its child fields because they
        // are looked up beneath it.
        if (Application.loadedLevelName.Contains("Menu"))
        {
            // Each lookup is chained, so a missing Game, Canvas or TopBar object throws instead of
            // returning null.
            GameObject TopBar = GameObject.Find("Game").transform.FindChild("Canvas").transform.FindChild("TopBar").gameObject;

            if (LoginPanel == null)
                LoginPanel = TopBar.transform.FindChild("LoginPanel").gameObject;

            if (PlayerInfo == null)
                PlayerInfo = TopBar.transform.FindChild("PlayerInfo").gameObject;

            if (PlayerName == null)
                PlayerName = PlayerInfo.transform.FindChild("PlayerName").gameObject;

            if (PlayerLevel == null)
                PlayerLevel = PlayerInfo.transform.FindChild("PlayerLevel").gameObject;

            if (PlayerCredit == null)
                PlayerCredit = PlayerInfo.transform.FindChild("PlayerCredits").transform.FindChild("Credits").gameObject;

            if (PlayerCups == null)
                PlayerCups = PlayerInfo.transform.FindChild("PlayerCups").transform.FindChild("Cups").gameObject;

            if(PlayerPicture == null)
                PlayerPicture = PlayerInfo.transform.FindChild("PlayerImage").gameObject;

            if (PlayerLevel == null)
                PlayerPicture = PlayerInfo.transform.FindChild("PlayerLevel").gameObject;

            if(MusicPlayer == null)
                MusicPlayer = TopBar.transform.FindChild("MusicPlayer").gameObject;

            if (SystemSettings == null)
                SystemSettings = TopBar.transform.FindChild("SystemSettingsPanel").gameObject;

            if (LoadingMask == null)
                LoadingMask = GameObject.Find("Game").transform.FindChild("Canvas").transform.FindChild("Loading").gameObject;
        }
    }

	/// <summary>
	/// Drives the info bar refresh once per frame.
	/// </summary>
	void Update()
	{
        UpdateGUI();
	}

    /// <summary>
    /// Load Level
    /// </summary>
    /// <param name="levelName">Level name</param>
    public void LoadLevel(String levelName)
    {
        // The loading mask is optional; without it the scene simply switches.
        if (LoadingMask != null)
            LoadingMask.SetActive(true);

        // Recording the current scene must happen before LoadLevel replaces it. Calling
        // LoadPreviousLevel twice therefore bounces between the same two scenes.
        PreviousLevelName = Application.loadedLevelName;
        Application.LoadLevel(levelName);
    }

    /// <summary>
    /// Load previous level (before current)
    /// </summary>
    public void LoadPreviousLevel()
    {
        // Before any LoadLevel call has run, there is no previous scene, so HomeMenu is used.
        if (PreviousLevelName != null)
            LoadLevel(PreviousLevelName);
        else
            LoadLevel("HomeMenu");
    }

    /// <summary>
    /// Sets back level when back button clicked
    /// </summary>
    public virtual void BackClicked()
    {
        // The base version only swaps an empty name for HomeMenu and loads nothing; overrides do
        // the navigation.
        if (PreviousLevelName == string.Empty)
            PreviousLevelName = "HomeMenu";
    }

    /// <summary>
    /// Plays main menu music
    /// </summary>
    public void PlayMenuSound()
    {
        // Expects an AudioSource on this same object. The volume is set even when sound is
        // disabled.
        AudioSource MenuMusic = gameObject.GetComponent<AudioSource>();
        MenuMusic.volume = GameProperties.MusicSound;

        if (GameProperties.SoundsEnabled)
        {
            if (!MenuMusic.isPlaying)
                MenuMusic.Play();
        }
        else
        {
            if (MenuMusic.isPlaying)
                MenuMusic.Stop();
        }
    }

    /// <summary>
    /// Show login panel
    /// </summary>
    public void ShowLoginPanel()
    {
        LoginPanel.SetActive(true);
    }

    /// <summary>
    /// Enables/Disables system settings panel
    /// </summary>
    /// <param name="sender"></param>
    public void ShowSystemSettingsPanel(GameObject sender)
    {
        // Toggles the panel, then makes the sender's Close child match the panel's new state.
        SystemSettings.SetActive(!SystemSettings.activeSelf);
        sender.transform.FindChild("Close").gameObject.SetActive(SystemSettings.activeSelf);
    }

    public void ExitGame()
    {
        // Only the Yes button has an action; No just closes the dialog.
        DialogBox.ShowTwoButtonDialog("Notification", "Are you sure?", () => Application.Quit(), null, "Yes", "No");
    }

    /// <summary>
    /// Updates GUI
    /// </summary>
    public virtual void UpdateGUI()
    {
        // Skips the refresh outside menu scenes and on DialogBox objects, so dialogs that carry
        // this component do not write into the bar.
        if (Application.loadedLevelName.Contains("Menu"))
        {
            if (!this.gameObject.name.Contains("DialogBox"))
            {
                // Both names must be non-empty; otherwise the placeholder text is shown.
                if (!String.IsNullOrEmpty(PlayerData.FirstName) && !String.IsNullOrEmpty(PlayerData.LastName))
                {
                    if (PlayerName != null)
                        PlayerName.GetComponent<Text>().text = PlayerData.FirstName.ToUpper() + " " + PlayerData.LastName.ToUpper();
                }
                else
                {
                    if (PlayerName != null)
                        PlayerName.GetComponent<Text>().text = "PLAYER NAME";
                }

                if (PlayerCredit != null)
                    PlayerCredit.GetComponent<Text>().text = HelperFunctions.FormatMoney(PlayerData.Credits);

                if (PlayerCups != null)
                    PlayerCups.GetComponent<Text>().text = HelperFunctions.FormatMoney(PlayerData.Cups);

                UpdatePlayerPicture();

                if (PlayerLevel != null)
                    PlayerLevel.GetComponent<Text>().text = "LVL." + (PlayerData.Experience / 100 + 1) + " / " + (PlayerData.Experience * 10) + " XP";
            }
        }
    }

    /// <summary>
    /// Draws a list on a screen
    /// </summary>
    /// <param name="players">List comming from the debug server test</param>
    public void DrawList(GameObject list, GameObject listItem, List<RaceSetupData.RacerData> players)
    {
        // Builds a horizontally growing list of race participants. Rows are rebuilt from scratch
        // on every call.
        ClearList(list);

        // The width is one template width per started group of 8 rows, using integer division: 10
        // players give 10 / 8 + 1 = 2 widths, and 0 players still give 1.
        float width = (players.Count / 8 + 1) * listItem.GetComponent<RectTransform>().sizeDelta.x;
        float height = list.GetComponent<RectTransform>().sizeDelta.y;
        list.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);

        int ctr = 1;
        foreach (var player in players)
        {
            //create GameObject instance
            GameObject clone = GameObject.Instantiate(listItem);
            //set the container as parent
            clone.transform.SetParent(list.transform);
            // SetParent keeps the world scale by default, so the local scale is reset to match the
            // template.
            clone.transform.localScale = Vector3.one;

            //set Player name
            clone.transform.FindChild("PlayerName").GetComponent<Text>().text = player.Name.ToUpper();

            //set player image
            clone.transform.FindChild("PlayerImage").GetComponent<Image>().sprite = CountryData.Script.GetCountryData(player.Nationality).Flag;

            //set status
            Color colorPlayerStatus = new Color(0, 0, 0, 0);
            
            // The status dot stays fully transparent for single-player race types and turns green
            // only for multiplayer.
            switch (RaceSetUp.CurrentRace.Type)
            {
                case RaceType.INTRO:
                case RaceType.CAREER:
                case RaceType.FASTLAP:
                case RaceType.SINGLE: break;
                case RaceType.MULTYPLAYER:
                    colorPlayerStatus = Color.green;
                    break;
            }

            clone.transform.FindChild("PlayerStatus").GetComponent<Image>().color = colorPlayerStatus;

            // Clones are activated explicitly, so the template can stay inactive in the scene.
            clone.gameObject.SetActive(true);
            ctr++;
        }
    }

    /// <summary>
    /// Draws a list on a screen
    /// </summary>
    /// <param name="players">List comming from the debug server test</param>
    public void DrawList(GameObject list, GameObject listItem, List<PlayerStatus> players)
    {
        // Same horizontal layout as the racer list, but for lobby entries with online status and
        // optional picture bytes.
        ClearList(list);

        float width = (players.Count / 8 + 1) * listItem.GetComponent<RectTransform>().sizeDelta.x;
        float height = list.GetComponent<RectTransform>().sizeDelta.y;
        list.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);

        int ctr = 1;
        foreach (var player in players)
        {
            //create GameObject instance
            GameObject clone = GameObject.Instantiate(listItem);
            // Each row is named after its UserId.
            clone.name = "UserId " + player.UserId;
            //set the container as parent
            clone.transform.SetParent(list.transform);
            clone.transform.localScale = Vector3.one;

            //set Player name
            clone.transform.FindChild("PlayerName").GetComponent<Text>().text = player.Name?.ToUpper();

            //set player image
            if (player.Image != null && player.Image.Length > 0)
            {
                // The 100x100 size is only a starting size; LoadImage resizes the texture to the
                // decoded image. If decoding fails, the row keeps the template sprite.
                var texture = new Texture2D(100, 100);
                if (texture.LoadImage(player.Image))
                {
                    // The sprite covers the whole texture with its pivot at the bottom-left
                    // corner.
                    var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
                    clone.transform.FindChild("PlayerImage").GetComponent<Image>().sprite = sprite;
                }
            }
            else
            {
                // An empty or null picture array gets a placeholder chosen by the current static
                // party type.
                if (MultiplayerType == MultiplayerPartyType.Global)
                    clone.transform.FindChild("PlayerImage").GetComponent<Image>().sprite = NoImage;
                else
                    clone.transform.FindChild("PlayerImage").GetComponent<Image>().sprite = EmtySlot;
            }
            
            //set status
            var colorPlayerStatus = player.Status ? Color.green : Color.red;
            // Green means the player's Status flag is set, red means it is not.
            clone.transform.FindChild("PlayerStatus").GetComponent<Image>().color = colorPlayerStatus;

            //set profile button
            clone.transform.FindChild("ButtonInfo").gameObject.SetActive(!player.UserId.Contains("DummyUser"));

            // Before this, the info button was hidden for any UserId containing "DummyUser".
            clone.gameObject.SetActive(true);
            ctr++;
        }
    }

    /// <summary>
    /// Draws a list on a screen
    /// </summary>
    /// <param name="players">List comming from the leaderboard</param>
    public void DrawList(GameObject list, GameObject item, int itemsPerPage, int currentPage, List<Data<PlayerDataSerializable>> players)
    {
        // Leaderboard variant: the list grows vertically, with a height of one item height per
        // entry.
        ClearList(list);

        var containerSize = list.GetComponent<RectTransform>().sizeDelta;
        float width = containerSize.x;
        float height = item.GetComponent<RectTransform>().sizeDelta.y;
        height = players.Count * height;
        list.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);

        // Ranks continue across pages with a zero-based currentPage: 10 per page on page 2 start
        // at 21.
        var id = 1 + itemsPerPage * currentPage;
        foreach (var player in players)
        {
            //create GameObject instance
            GameObject clone = GameObject.Instantiate(item);
            //set the container as parent
            clone.transform.SetParent(list.transform);
            clone.transform.localScale = Vector3.one;

            //set Driver
            clone.transform.FindChild("Id").transform.FindChild("IdValue").GetComponent<Text>().text = id.ToString();

            //set Driver
            clone.transform.FindChild("Flag").transform.FindChild("FlagValue").GetComponent<Image>().sprite = CountryData.Script.GetCountryData(player.Item.Nationality).Flag;

            //set Driver
            clone.transform.FindChild("Name").transform.FindChild("NameValue").GetComponent<Text>().text = player.Item.FirstName.ToUpper() + " " + player.Item.LastName.ToUpper();

            //set Driver
            clone.transform.FindChild("Points").transform.FindChild("PointsValue").GetComponent<Text>().text = player.Item.MPPoints.ToString();

            // Rank, flag, full name and MP points are filled before the row is shown.
            clone.gameObject.SetActive(true);
            id++;
        }
    }

    /// <summary>
    /// Draws a list on a screen
    /// </summary>
    /// <param name="players">List comming from the leaderboard</param>
    public void DrawList(GameObject list, GameObject item, int itemsPerPage, int currentPage, List<LiveEventResult> result)
    {
        // Same vertical, paged layout as the leaderboard list, but reads name, nationality and
        // points directly from each event result.
        ClearList(list);

        var containerSize = list.GetComponent<RectTransform>().sizeDelta;
        float width = containerSize.x;
        float height = item.GetComponent<RectTransform>().sizeDelta.y;
        height = result.Count * height;
        list.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);

        // The paged rank numbering matches the leaderboard list, e.g. 10 per page on page 0 starts
        // at 1.
        var id = 1 + itemsPerPage * currentPage;
        foreach (var player in result)
        {
            //create GameObject instance
            GameObject clone = GameObject.Instantiate(item);
            //set the container as parent
            clone.transform.SetParent(list.transform);
            clone.transform.localScale = Vector3.one;

            //set Driver
            clone.transform.FindChild("Id").transform.FindChild("IdValue").GetComponent<Text>().text = id.ToString();

            //set Driver
            clone.transform.FindChild("Flag").transform.FindChild("FlagValue").GetComponent<Image>().sprite = CountryData.Script.GetCountryData(player.Nationality).Flag;

            //set Driver
            clone.transform.FindChild("Name").transform.FindChild("NameValue").GetComponent<Text>().text = player.Name.ToUpper();

            //set Driver
            clone.transform.FindChild("Points").transform.FindChild("PointsValue").GetComponent<Text>().text = player.Points.ToString();

            clone.gameObject.SetActive(true);
            id++;
        }
    }

    /// <summary>
    /// Clears the content of a list
    /// </summary>
    /// <param name="list"></param>
    public void ClearList(GameObject list)
    {
        // DestroyImmediate removes the child at once, so childCount drops each pass; a deferred
        // Destroy would leave the count unchanged and never end the loop.
        while (list.transform.childCount > 0)
            GameObject.DestroyImmediate(list.transform.GetChild(0).gameObject);
    }

    /// <summary>
    /// Update player picture
    /// </summary>
    public void UpdatePlayerPicture()
    {
        // The sprite is reassigned only when its name differs, so the per-frame refresh avoids
        // resetting the same sprite.
        if (PlayerData.PlayerImage != null)
        {
            if (PlayerPicture != null)
            {
                if (PlayerPicture.GetComponent<Image>().sprite.name != PlayerData.PlayerImage.name)
                    PlayerPicture.GetComponent<Image>().sprite = PlayerData.PlayerImage;
            }
        }
    }
    #endregion
    #endregion

    #region HomeMenu Default Methods
    /// <summary>
    /// Enables / Disables Buy Ads only Popup
    /// </summary>
    public void ShowAdsPanel()
    {
    }

    /// <summary>
    /// Shares through the SocialNetworks scene object, passing its static link, title and picture
    /// link, a fixed promo text and an empty last argument.
    /// </summary>
    public virtual void ShareToFacebook()
    {
        GameObject.Find("SocialNetworks").GetComponent<SocialNetworksUtillity>().Share(SocialNetworksUtillity.ShareLink, SocialNetworksUtillity.ShareTitle, "Formula Career is available now on iOS and Android! Join your friends and millions of other drivers and compete with them to become the best driver in the world! Download it right now for free!", SocialNetworksUtillity.SharePictureLink, "");
    }

    /// <summary>
    /// Twitter Button is Clicked
    /// </summary>
    public void TwitterClick()
    {
        // First step of the Twitter flow: the request token is requested, then the PIN entry is
        // shown and the tweet entry is hidden.
        GameObject.Find("SocialNetworks").GetComponent<SocialNetworksUtillity>().GetTwitterRequestToken();

        TwitterPanel.SetActive(true);
        PinPanel.SetActive(true);
        TweetPanel.SetActive(false);
    }

    /// <summary>
    /// Pin OK Button is Clicked
    /// </summary>
    public void PinOKClick()
    {
        // The PIN is read from the first InputField under the PIN panel and exchanged for an
        // access token before the tweet entry is shown.
        string pin = PinPanel.GetComponentInChildren<InputField>().text;
        GameObject.Find("SocialNetworks").GetComponent<SocialNetworksUtillity>().GetTwitterAccessToken(pin);

        PinPanel.SetActive(false);
        TweetPanel.SetActive(true);
    }

    /// <summary>
    /// Tweet OK Button is Clicked
    /// </summary>
    public void TweetOKClick()
    {
        // Final step: the text from the tweet panel is sent, and both panels close.
        string msg = TweetPanel.GetComponentInChildren<InputField>().text;
        GameObject.Find("SocialNetworks").GetComponent<SocialNetworksUtillity>().TweetMessage(msg);

        TweetPanel.SetActive(false);
        TwitterPanel.SetActive(false);
    }

    public void TwitterClose()
    {
        TwitterPanel.SetActive(false);
    }

    public void GooglePlus_Click()
    {
        // A fixed notice; nothing is shared.
        DialogBox.ShowOneButtonDialog("Notification", "Google+ is not supported at the moment", null, "OK");
    }

    public void EarnCredits()
    {
        // The notice is shown first, and the shared ForCredits flag is set before the ad call.
        DialogBox.ShowOneButtonDialog("Notification", "Please wait video will be loaded soon.", null, "OK");
        AdmobAdListener.ForCredits = true;

        // If an interstitial is already marked ready it is shown; otherwise one is requested, and
        // nothing is shown by this call.
        if (AdmobAdListener.Ready)
            AdmobAd.Instance().ShowInterstitialAd();
        else
            AdmobAd.Instance().LoadInterstitialAd();
    }

    /// <summary>
    /// Uploads an image on a server
    /// </summary>
    /// <param name="filePath">File path</param>
    public IEnumerator UploadFile(string filePath, Action<bool, string> callback)
    {
        // The message ends up holding either the public URL of the uploaded image or the exception
        // text.
        bool isSuccessful = false;
        string message = string.Empty;
        DialogBox.ShowOneButtonDialog("Notification", "Uploading image...", null, "Cancel");

        // Yields once, so the dialog can appear for a frame before the blocking file and network
        // work starts.
        yield return false;

        try
        {
            FileInfo f = new FileInfo(filePath);
            var divider = 1;

            // LoadImage replaces this screen-sized placeholder with the decoded image's
            // dimensions.
            Texture2D texture = new Texture2D(Screen.width, Screen.height);
            byte[] bytes = File.ReadAllBytes(filePath);
            texture.LoadImage(bytes); //Load bytes to texture
            // With a divider of 1, the scaled copy has the same size as the loaded image.
            texture = ScaleTexture(texture, texture.width / divider, texture.height / divider);

            // The source file is overwritten with the PNG re-encoding, so the upload below sends
            // PNG bytes.
            File.WriteAllBytes(filePath, texture.EncodeToPNG()); //Apply texture changes on image as PNG
            
            // A fresh GUID keeps each uploaded file name distinct.
            var randomFileName = System.Guid.NewGuid().ToString();

            Debug.Log("PRE_FTP");

            // The host comes from the FTP_HOST environment variable, or falls back to the loopback
            // address. The file goes to the Images folder.
            Uri serverUri = new Uri(string.Format("ftp://{0}/{1}/{2}", Environment.GetEnvironmentVariable("FTP_HOST") ?? "127.0.0.1", "Images", (randomFileName + ".png")));
            // The public URL is built before uploading, on the same host under
            // SharedImages/Images, so it matches the FTP path only through this shared layout.
            message = string.Format("http://{0}/{1}/{2}", Environment.GetEnvironmentVariable("FTP_HOST") ?? "127.0.0.1", "SharedImages/Images", (randomFileName + ".png"));

            // Passive binary mode is used, so the PNG bytes are sent unchanged.
            FtpWebRequest v_FTPRequest = WebRequest.Create(serverUri) as FtpWebRequest;
            v_FTPRequest.Method = WebRequestMethods.Ftp.UploadFile;
            v_FTPRequest.UseBinary = true;
            v_FTPRequest.UsePassive = true;
            v_FTPRequest.KeepAlive = true;
            v_FTPRequest.Credentials = new NetworkCredential("FTPUser", "<FTP_PASSWORD>");
            
            Debug.Log("PRE_STREAM");

            // The whole file is read into memory before the request stream is opened.
            using (FileStream stream = File.OpenRead(filePath))
            {
                byte[] buffer = new byte[stream.Length];
                stream.Read(buffer, 0, buffer.Length);
                stream.Close();

                Debug.Log("PRE_STREAM2");

                // Opening and writing the request stream performs the upload; reaching the next
                // step marks success.
                Stream v_Stream = v_FTPRequest.GetRequestStream();
                v_Stream.Write(buffer, 0, buffer.Length);
                v_Stream.Flush();
                v_Stream.Close();

                isSuccessful = true;
            }
        }
        catch (Exception ex)
        {
            // Any failure, from the file read through the upload, is logged, and its message
            // replaces the URL.
            Debug.LogError(ex.ToString());
            isSuccessful = false;
            message = ex.Message;
        }
        finally
        {
            Debug.Log("PRE_FINALLY");
            // Being in finally, the callback runs exactly once, whether the upload succeeds or
            // throws.
            callback(isSuccessful, message);
        }

        // Waits one second before the coroutine ends.
        yield return new WaitForSeconds(1);
    }

    /// <summary>
    /// Scales a texture
    /// </summary>
    /// <param name="source">Source texture</param>
    /// <param name="targetWidth">Target width</param>
    /// <param name="targetHeight">Target height</param>
    /// <returns></returns>
    public Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
    {
        // Resamples the source into a new mipmapped texture of the target size and the same
        // format.
        Texture2D texture = new Texture2D(targetWidth, targetHeight, source.format, true);
        Color[] colors = texture.GetPixels(0);

        // This reduces to 1 / targetWidth, so each target column maps to a normalized source
        // coordinate: with target width 100, column 50 samples u = 0.5.
        float incX = (1.0f / (float)source.width) * ((float)source.width / targetWidth);
        float incY = (1.0f / (float)source.height) * ((float)source.height / targetHeight);

        for (int px = 0; px < colors.Length; px++)
        {
            // px % targetWidth gives the column and px / targetWidth gives the row, both converted
            // to 0..1 coordinates for bilinear sampling.
            colors[px] = source.GetPixelBilinear(incX * ((float)px % targetWidth), incY * ((float)Mathf.Floor(px / targetWidth)));
        }

        texture.SetPixels(colors, 0);
        
        // Apply commits the pixel changes to the GPU copy; without it the texture shows its old
        // contents.
        texture.Apply();

         return texture;
    }
    #endregion
}
