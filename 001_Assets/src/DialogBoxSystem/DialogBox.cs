/*
 * Shows modal dialogs by cloning template panels from one shared UI root into its "Show"
 * container, which works as a stack whose last child is the topmost dialog. Every public Show
 * method first calls Initialize, which creates a single persistent DialogBox from Resources and
 * builds the root under the scene's Canvas. OnLevelWasLoaded rebuilds or re-parents that root
 * after each scene load. Button listeners run the caller's action, then pass the clicked dialog to
 * ButtonClicked, which removes it and hides the root once the stack is empty. CloseCurrentDialog
 * removes the top dialog from outside.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DialogBox : Menu {

    public const string NOTIFICATION = "Notification";
    public const string WARNING = "Warning";
    public const string INFO = "Info";
    /// <summary>
    /// Set after the first Initialize and guards against creating a second instance, so every Show
    /// method can call Initialize freely.
    /// </summary>
    private static bool initialized;
    /// <summary>
    /// The one instance kept across scenes; all static methods work through its root.
    /// </summary>
    private static DialogBox dialogBox;
    private Transform show
    {
        // Resolved by path on every access rather than cached, so it follows the current root
        // after SetUpRoot replaces it.
        get { return root.transform.FindChild("Show"); }
    }
    /// <summary>
    /// Instantiated from the DialogBoxSystem resource and parented to a Canvas; unlike the
    /// DialogBox object it is not marked DontDestroyOnLoad, so it can go with its scene and is
    /// recreated in SetUpRoot.
    /// </summary>
    private GameObject root;
    /// <summary>
    /// Template panels stay inside the root and are cloned for each dialog; only the clones are
    /// placed under Show.
    /// </summary>
    private GameObject buyDialog
    {
        get { return root.transform.FindChild("Template").FindChild("BuyDialog").gameObject; }

    }
    private GameObject oneButtonDialog
    {
        get { return root.transform.FindChild("Template").FindChild("1ButtonDialog").gameObject; }

    }

    public static void Initialize()
    {
        if (initialized)
        {
            return;
        }

        dialogBox = (DialogBox)Instantiate(Resources.Load<DialogBox>("DialogBox"));
        // Keeps the instance, and so its OnLevelWasLoaded callback, alive across scene loads.
        DontDestroyOnLoad(dialogBox.gameObject);
        dialogBox.SetUpRoot();
        initialized = true;
    }

    public static void ShowBuyDialog(string title, string content, UnityAction action)
    {
        Initialize();
        var newBuyDialog = (GameObject)Instantiate(dialogBox.buyDialog);
        // SetParent keeps world position and scale by default, so the clone's anchored position
        // and scale are reset to centre it at unit scale inside Show; as the newest last child it
        // draws above earlier dialogs.
        newBuyDialog.transform.SetParent(dialogBox.show);
        newBuyDialog.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        newBuyDialog.GetComponent<RectTransform>().localScale = Vector3.one;
        // Close only removes the dialog; the caller's action runs only from ButtonBuy.
        newBuyDialog.transform.Find("Close").GetComponent<Button>().onClick.AddListener(() =>
        {
            dialogBox.ButtonClicked(newBuyDialog);
        });
        newBuyDialog.transform.FindChild("Background").FindChild("Top").FindChild("Text").GetComponent<Text>().text = title;
        newBuyDialog.transform.FindChild("Background").FindChild("Bottom").FindChild("Text").GetComponent<Text>().text = content;
        newBuyDialog.transform.FindChild("Background").FindChild("Bottom").FindChild("ButtonBuy").GetComponent<Button>().onClick.AddListener(() =>
        {
            if (action != null)
            {
                action();
            }

            // The action runs before removal, so if it opens another dialog the stack is not empty
            // when ButtonClicked checks it, and the root stays visible.
            dialogBox.ButtonClicked(newBuyDialog);
        });
        newBuyDialog.SetActive(true);
        dialogBox.root.SetActive(true);
        dialogBox.show.gameObject.SetActive(true);
    }

    public static void ShowDialog(string title, string content)
    {
        Initialize();
        var newOneButtonDialog = (GameObject)Instantiate(dialogBox.oneButtonDialog);
        newOneButtonDialog.transform.SetParent(dialogBox.show);
        newOneButtonDialog.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        newOneButtonDialog.GetComponent<RectTransform>().localScale = Vector3.one;

        var container = newOneButtonDialog.transform.Find("Container");
        container.Find("Tittle").GetComponent<Text>().text = title;
        container.Find("Message").GetComponent<Text>().text = content;
        // All three buttons are hidden, so this dialog cannot dismiss itself; CloseCurrentDialog
        // removes it.
        container.Find("ButtonOk").gameObject.SetActive(false);
        container.Find("ButtonYes").gameObject.SetActive(false);
        container.Find("ButtonNo").gameObject.SetActive(false);

        newOneButtonDialog.SetActive(true);
        dialogBox.root.SetActive(true);
        dialogBox.show.gameObject.SetActive(true);
    }

    public static void ShowOneButtonDialog(string title, string content, UnityAction action = null, string buttonText = "OK")
    {
        Initialize();
        var newOneButtonDialog = (GameObject)Instantiate(dialogBox.oneButtonDialog);
        newOneButtonDialog.transform.SetParent(dialogBox.show);
        newOneButtonDialog.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        newOneButtonDialog.GetComponent<RectTransform>().localScale = Vector3.one;

        var container = newOneButtonDialog.transform.Find("Container");
        container.Find("Tittle").GetComponent<Text>().text = title;
        container.Find("Message").GetComponent<Text>().text = content;
        // The action may be null, in which case the button only closes the dialog.
        container.Find("ButtonOk").GetComponent<Button>().onClick.AddListener(() =>
        {
            if (action != null)
            {
                action();
            }

            dialogBox.ButtonClicked(newOneButtonDialog);
        });

        container.Find("ButtonOk").FindChild("Text").GetComponent<Text>().text = buttonText;
        container.Find("ButtonYes").gameObject.SetActive(false);
        container.Find("ButtonNo").gameObject.SetActive(false);

        newOneButtonDialog.SetActive(true);
        dialogBox.root.SetActive(true);
        dialogBox.show.gameObject.SetActive(true);
    }

    public static void ShowTwoButtonDialog(string title, string content, UnityAction actionYes = null, UnityAction actionNo = null, string buttonText1 = "YES", string buttonText2 = "NO")
    {
        Initialize();
        // Reuses the one-button template: Yes and No are wired and shown, and Ok is hidden.
        var newTwoButtonDialog = (GameObject)Instantiate(dialogBox.oneButtonDialog);
        newTwoButtonDialog.transform.SetParent(dialogBox.show);
        newTwoButtonDialog.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        newTwoButtonDialog.GetComponent<RectTransform>().localScale = Vector3.one;

        var container = newTwoButtonDialog.transform.Find("Container");
        container.Find("Tittle").GetComponent<Text>().text = title;
        container.Find("Message").GetComponent<Text>().text = content;
        container.Find("ButtonYes").GetComponent<Button>().onClick.AddListener(() =>
        {
            if (actionYes != null)
            {
                actionYes();
            }

            dialogBox.ButtonClicked(newTwoButtonDialog);
        });

        container.Find("ButtonYes").FindChild("Text").GetComponent<Text>().text = buttonText1;
        container.Find("ButtonYes").gameObject.SetActive(true);


        container.Find("ButtonNo").GetComponent<Button>().onClick.AddListener(() =>
        {
            if (actionNo != null)
            {
                actionNo();
            }

            dialogBox.ButtonClicked(newTwoButtonDialog);
        });
        container.Find("ButtonNo").FindChild("Text").GetComponent<Text>().text = buttonText2;

        container.Find("ButtonNo").gameObject.SetActive(true);
        container.Find("ButtonOk").gameObject.SetActive(false);

        newTwoButtonDialog.SetActive(true);
        dialogBox.root.SetActive(true);
        dialogBox.show.gameObject.SetActive(true);
    }

    public static void CloseCurrentDialog()
    {
        Initialize();

        if (dialogBox.show.transform.childCount > 0)
        {
            // The last child is the most recently shown dialog, so closes go newest first; with a
            // buy dialog and then a notice open, the notice goes first.
            var currentDialog = dialogBox.show.GetChild((dialogBox.show.childCount - 1)).gameObject;

            // Destroy takes effect at the end of the frame, so the dialog is detached first to
            // make childCount drop now; without this the root would stay active with nothing left
            // in it.
            currentDialog.transform.SetParent(null);
            dialogBox.root.SetActive(dialogBox.show.childCount > 0);

            Destroy(currentDialog);
        }
    }

    private void SetUpRoot()
    {
        if (root == null)
        {
            // Unity's null check is true for a destroyed root, so a root lost with the previous
            // scene's Canvas is recreated here.
            root = (GameObject)Instantiate(Resources.Load("DialogBoxSystem"));
        }
        // The first Canvas found hosts the root; with none, the method returns and the root keeps
        // its current parent, or none if it was just created.
        var parent = FindObjectOfType<Canvas>();

        if (parent == null)
        {

            return;
        }
        root.transform.SetParent(parent.transform);
        root.transform.localScale = Vector3.one;
        root.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        //   if new dialog is being instanced when loading ad, set new dialog(notification) behind an ad

        var loadingAdParent = parent.transform.FindChild("Loading");

        if (loadingAdParent != null)
        {
            // Taking the Loading object's index moves Loading one place later, and later siblings
            // draw on top, so Loading covers the dialogs.
            root.transform.SetSiblingIndex(loadingAdParent.GetSiblingIndex());
        }
    }

    private void OnLevelWasLoaded()
    {
        // Runs after each scene load to rebind the root to the new scene's Canvas.
        SetUpRoot();
    }

    private void ButtonClicked(GameObject dialog)
    {

        PlayMenuSound();
        // Detached before Destroy for the same reason as in CloseCurrentDialog, so the childCount
        // check below sees the dialog gone and hides the root when it was the last one.
        dialog.transform.SetParent(null);
        Destroy(dialog);
        root.SetActive(show.childCount > 0);

    }
}
