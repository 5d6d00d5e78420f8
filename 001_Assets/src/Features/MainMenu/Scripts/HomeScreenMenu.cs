/*
 * Drives the home screen: on the first load of a run it shows a splash screen, checks whether the
 * current player is registered, and then logs them in, asks them to create an account or warns
 * about the connection. After that it lets the player page through a set of panels, open settings
 * or help, and move to other scenes. SplashShown is static, so the splash and the registration
 * check happen only once even if the scene is loaded again. The solo, multiplayer and shop buttons
 * all go through CheckUserAccount before loading a scene. The help panel sends a support mail on a
 * background task that a coroutine polls each frame.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using System.Net.Mail;
using System.Net.Security;
using System.Collections.Generic;

public class HomeScreenMenu : Menu {

    /// <summary>
    /// Static, so it keeps its value across scene loads; Awake runs the splash and the registration
    /// check only while it is false.
    /// </summary>
    public static bool SplashShown = false;

    public GameObject SplashScreen;
    public GameObject ButtonNextPanel;
    public GameObject ButtonPreviousPanel;
    public GameObject ButtonSettings;
    public GameObject ButtonNotifications;
    public GameObject SettingsPanel;
    public GameObject MainPanel;
    public GameObject HelpPanel;
    public GameObject Welcome;

    [Header("Panels")]
    public GameObject[] Panels;
    /// <summary>
    /// When true, stepping past either end wraps round to the other end; when false, the index
    /// stays at the end it reached.
    /// </summary>
    public bool PanelsCircularRotation = true;

    /// <summary>
    /// Index into Panels of the one panel that is shown; only NexPanel_Click and
    /// PreviousPanel_Click change it.
    /// </summary>
    int currentPanelIndex;

    /// <summary>
    /// Static and created only when null, so every later login reuses the same logging callback.
    /// </summary>
    private static System.Action<UserManagerResult> LoginSuccessfulCallback;

    /// <summary>
    /// Turns the asynchronous registration lookup into a yes or no answer passed to callback: only
    /// UserFound gives true, while UserNotFound, Error and any other status give false.
    /// </summary>
    private void CheckUserAccount(System.Action<bool> callback)
    {
        UserManager.IsRegistered(PlayerData.playerData, (result) =>
        {
            switch (result.Status)
            {
                case UserManagerStatus.UserFound:
                    {
                        callback(true);
                        break;
                    }
                case UserManagerStatus.UserNotFound:
                case UserManagerStatus.Error:
                    {
                        callback(false);
                        break;
                    }
                default:
                    callback(false);
                    break;
            }
        });
    }

    void Awake()
    {
        if (!SplashShown)
        {
            SplashScreen.SetActive(true);
            SplashScreen.transform.FindChild("Loading").gameObject.SetActive(true);
            SplashScreen.transform.FindChild("CenterText").GetComponent<Text>().text = "LOADING";
            // Set before the network check, so a later load skips the splash even when this check
            // cannot finish.
            SplashShown = true;

            // With no network the lookup is skipped and the splash goes straight to waiting for a
            // tap.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                UnblockSplashScreen();
                return;
            }

            UserManager.IsRegistered(PlayerData.playerData, result =>
            {
                switch (result.Status)
                {
                    case UserManagerStatus.UserFound:
                        {
                            if (LoginSuccessfulCallback == null)
                            {
                                LoginSuccessfulCallback = loginResult =>
                                          {
                                              Debug.Log(loginResult.ToString());
                                          };
                            }

                            // A found user is logged in with the player data the lookup returned,
                            // not the local copy.
                            UserManager.Login(result.PlayerData, LoginSuccessfulCallback, false);
                            break;
                        }
                    case UserManagerStatus.UserNotFound:
                        {
                            DialogBox.ShowOneButtonDialog("Notification", "Welcome to F1 Career!\nPlease create your user account.",
                                () =>
                                {
                                    LoginPanel.SetActive(true);
                                    LoginPanel.GetComponent<LoginPanelMenu>().ShowPanel(global::LoginPanel.LoginMethod);
                                }, "OK");
                            break;
                        }

                    case UserManagerStatus.Error:
                        {
                            DialogBox.ShowOneButtonDialog("Warning", "Please check your Internet connection and try again", null, "OK");
                            break;
                        }
                }

            });
        }
        else
        {
            // Later loads in the same run hide the splash at once.
            SplashScreen.SetActive(false);
            SplashShown = true;
        }

    }

    void Start()
    {
        // Persistent data is wiped when the app version differs from the stored one. The version
        // is stored only after a wipe, so if the folder does not exist the check runs again on the
        // next start.
        if (Application.version != PlayerPrefs.GetString("Version"))
        {
            var directory = new System.IO.DirectoryInfo(Application.persistentDataPath);
            if (directory.Exists)
            {
                HelperFunctions.DeleteDirectory(Application.persistentDataPath);
                PlayerPrefs.SetString("Version", Application.version);
                Debug.Log("All files and folders have been deleted.");
            }
            else
                Debug.Log("Folder doesn't exist.");
        }

        LinkGameObjects();
        // -1 is Unity's never-sleep value, which keeps the screen from dimming while the game
        // runs.
        Screen.sleepTimeout = -1;
        Purchasing.Initialize();

        // Set one below the middle so that the NexPanel_Click call below lands on Panels.Length /
        // 2. For example, with 5 panels it starts at 5/2-1 = 1 and panel 2 is shown; with 1 panel
        // it starts at -1 and panel 0 is shown.
        currentPanelIndex = Panels.Length / 2 - 1;
        NexPanel_Click();
        UpdateGUI();
    }

    void Update()
    {
        if (!string.IsNullOrEmpty(PlayerData.FirstName))
            Welcome.GetComponent<Text>().text = "Welcome back " + PlayerData.FirstName + "!";
        else
            Welcome.GetComponent<Text>().text = string.Empty;
        // The greeting and the GUI are refreshed every frame, so they follow any change to
        // PlayerData.
        UpdateGUI();
    }

    /// <summary>
    /// Switches the splash from its loading state to waiting for a tap; HideSplashScreen then
    /// dismisses it.
    /// </summary>
    public void UnblockSplashScreen()
    {
        SplashScreen.transform.FindChild("CenterText").GetComponent<Text>().text = "PRESS TO BEGIN";
        SplashScreen.transform.FindChild("Loading").gameObject.SetActive(false);
    }

    public void HideSplashScreen()
    {
        SplashScreen.SetActive(false);
        SplashShown = true;

        // Only licensed players are offered credits.
        if (PlayerData.IsLicenced)
            DialogBox.ShowTwoButtonDialog("Notification", "Collect credits?", EarnCredits, null, "YES", "NO");
    }

    /// <summary>
    /// Hides every panel, steps forward one and shows the result. With 3 panels at index 2,
    /// circular rotation wraps to 0, while without it the index stays at 2.
    /// </summary>
    public void NexPanel_Click()
    {
        foreach (var panel in Panels)
            panel.SetActive(false);

        currentPanelIndex++;
        if (currentPanelIndex >= Panels.Length)
        {
            if (PanelsCircularRotation)
                currentPanelIndex = 0;
            else
                currentPanelIndex--;
        }

        // Next is hidden on the last panel even when circular rotation is on; previous is always
        // shown here.
        if ((currentPanelIndex + 1) >= Panels.Length)
        {
            ButtonNextPanel.SetActive(false);
            ButtonPreviousPanel.SetActive(true);
        }
        else
        {
            ButtonNextPanel.SetActive(true);
            ButtonPreviousPanel.SetActive(true);
        }

        Panels[currentPanelIndex].gameObject.SetActive(true);
    }

    /// <summary>
    /// Mirror of NexPanel_Click: below 0 it wraps to the last panel when circular, or stays at 0
    /// when not.
    /// </summary>
    public void PreviousPanel_Click()
    {
        foreach (var panel in Panels)
            panel.SetActive(false);

        currentPanelIndex--;
        if (currentPanelIndex < 0)
        {
            if (PanelsCircularRotation)
                currentPanelIndex = Panels.Length - 1;
            else
                currentPanelIndex = 0;
        }

        // Previous is hidden on the first panel, and next is always shown here.
        if ((currentPanelIndex - 1) < 0)
        {
            ButtonNextPanel.SetActive(true);
            ButtonPreviousPanel.SetActive(false);
        }
        else
        {
            ButtonNextPanel.SetActive(true);
            ButtonPreviousPanel.SetActive(true);
        }

        Panels[currentPanelIndex].gameObject.SetActive(true);
    }

    /// <summary>
    /// Toggles settings and hides every carousel panel in both directions.
    /// </summary>
    public void ShowHideSettingsPanel()
    {
        foreach (var panel in Panels)
            panel.SetActive(false);

        SettingsPanel.SetActive(!SettingsPanel.activeSelf);
        // activeSelf is read after the toggle, so the navigation buttons and the main panel always
        // take the opposite state to settings.
        ButtonNextPanel.SetActive(!SettingsPanel.activeSelf);
        ButtonPreviousPanel.SetActive(!SettingsPanel.activeSelf);

        MainPanel.SetActive(!SettingsPanel.activeSelf);
        // The settings button's first child shows whether settings are open.
        ButtonSettings.transform.GetChild(0).gameObject.SetActive(SettingsPanel.activeSelf);
    }

    public void Solo_Click()
    {
        CheckUserAccount(accountCreated =>
        {
            if (accountCreated)
                LoadLevel("SoloMenu");
            else
                DialogBox.ShowOneButtonDialog("Notification", "Please create your user account first", () => ShowLoginPanel(), "OK");
        });
    }

    public void Multiplayer_Click()
    {
        CheckUserAccount(accountCreated =>
        {
            if (accountCreated)
            {
                UserManager.GetUser(true);
                LoadLevel("MultiplayerMenu");
            }
            else
                DialogBox.ShowOneButtonDialog("Notification", "Please create your user account first", () => ShowLoginPanel(), "OK");
        });
    }

    /// <summary>
    /// Needs billing to be initialised; otherwise the player is told, and initialisation is started
    /// again so that a later tap can succeed.
    /// </summary>
    public void MarketplaceClick()
    {
        if (Unibiller.Initialised)
            LoadLevel("MarketPlaceMenu");
        else
        {
            DialogBox.ShowOneButtonDialog("Notification", "Billing system not initialized.\nPlease try again later", null, "OK");
            Purchasing.Initialize();
        }
    }

    public void Shop_Click()
    {
        CheckUserAccount(accountCreated =>
        {
            if (accountCreated)
                LoadLevel("MarketplaceMenu");
            else
                DialogBox.ShowOneButtonDialog("Notification", "Please create your user account first", () => ShowLoginPanel(), "OK");
        });
    }

    public void NeedHelp_Click()
    {
        HelpPanel.SetActive(true);
    }

    /// <summary>
    /// Reads the title and message from input fields under the help panel's first child. Both must
    /// be non-empty before the coroutine starts.
    /// </summary>
    public void SendMail_Click()
    {
        var tittle = HelpPanel.transform.GetChild(0).transform
            .FindChild("HelpTittle").transform
            .FindChild("Tittle").GetComponent<InputField>().text;

        var message = HelpPanel.transform.GetChild(0).transform
                .FindChild("HelpMessage").transform
                .FindChild("Message").GetComponent<InputField>().text;

        if (string.IsNullOrEmpty(tittle))
        {
            DialogBox.ShowOneButtonDialog("Notification", "Tittle field is empty!", null, "OK");
            return;
        }

        if (string.IsNullOrEmpty(message))
        {
            DialogBox.ShowOneButtonDialog("Notification", "Message field is empty!", null, "OK");
            return;
        }

        this.StartCoroutine(SendMail(tittle, message));
    }

    IEnumerator SendMail(string tittle, string message)
    {
        yield return new WaitForSeconds(0.5f);

        var client = new System.Net.Mail.SmtpClient();
        // The host comes from the SMTP_HOST environment variable, with a fixed fallback when it is
        // unset.
        client.Host = Environment.GetEnvironmentVariable("SMTP_HOST") ?? "127.0.0.1";
        client.Port = 587;
        client.EnableSsl = true;
        client.DeliveryMethod = SmtpDeliveryMethod.Network;
        client.UseDefaultCredentials = false;
        client.Credentials = new NetworkCredential("mailer@studio.example", "<SMTP_PASSWORD>");
        client.Timeout = 100000;

        // This is set on the process-wide ServicePointManager, so it also applies to later
        // connections; it accepts a certificate only when there are no policy errors.
        ServicePointManager.ServerCertificateValidationCallback = (s, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;

        bool result;
        var from = PlayerData.Id;
        // The MailMessage is built inside the task, so a player Id that is not a valid address
        // faults the task and ends up in the catch below, not in this coroutine.
        var send = System.Threading.Tasks.Task.Run(async () =>
        {
            using (MailMessage mail = new MailMessage(from, "support@studio.example", "Formula Career inqiry: " + tittle, message))
                await client.SendMailAsync(mail);
        });
        // The mail goes out in the background; the game runs on until it is sent or has failed
        while (!send.IsCompleted)
            yield return null;
        // The client is disposed only after the task has completed, before its outcome is read.
        client.Dispose();

        try
        {
            // GetResult rethrows the task's exception, so any send failure takes the catch branch.
            send.GetAwaiter().GetResult();
            result = true;

            // Any open dialog is closed first, so only the outcome message remains.
            DialogBox.CloseCurrentDialog();
            DialogBox.ShowOneButtonDialog("Notification", "Message sent successfully!", null, "OK");
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
            result = false;

            DialogBox.CloseCurrentDialog();
            DialogBox.ShowOneButtonDialog("Warning", "Something went wrong. Please check your Internet connection and try again.", null, "OK");
        }

        // The coroutine ends after this yield.
        yield return result;
    }
}
