/*
 * Lets the player pick a profile picture from the device through AndroidPicker events. It shrinks
 * the picture so neither side exceeds 256 pixels and keeps it as PNG bytes, a texture and a
 * sprite. OpenBrowser stores a target component and three method names; whichever outcome arrives
 * first calls one of them through SendMessage and then clears them all. OnImageLoad depends on
 * ProcesFile, run from OnImageSelect, having set Status first, so a failed decode is reported as
 * an error.
 */
using UnityEngine;
using ImageAndVideoPicker;
using System.IO;

public class ImageBrowser : MonoBehaviour
{
    /// <summary>
    /// Together with Image and Sprite, holds the last picture ProcesFile finished; Start clears all
    /// three.
    /// </summary>
    public byte[] ImageData;
    public Texture2D Image;
    public Sprite Sprite;

    /// <summary>
    /// Moves through Loading and Processing to Finished or Error; OnCancel sets Canceled.
    /// </summary>
    public ImageBrowserStatus Status;

    private WebCamTexture camera;
    private GameObject CameraDisplay;
    /// <summary>
    /// Set by OpenBrowser, and cleared with the three method names after every outcome so that a
    /// later event cannot reach an old target.
    /// </summary>
    private Component target;
    private string ImageLoadSuccessfulCallBack;
    private string ImageLoadFailedCallBack;
    private string ImageLoadCanceledCallBack;

    /// <summary>
    /// The picker events are static, so they are subscribed here and removed in OnDestroy;
    /// otherwise a destroyed browser would still receive them.
    /// </summary>
    void Awake()
    {
        PickerEventListener.onImageSelect += OnImageSelect;
        PickerEventListener.onImageLoad += OnImageLoad;
        PickerEventListener.onError += OnError;
        PickerEventListener.onCancel += OnCancel;
    }

    void OnDestroy()
    {
        PickerEventListener.onImageSelect -= OnImageSelect;
        PickerEventListener.onImageLoad -= OnImageLoad;
        PickerEventListener.onError -= OnError;
        PickerEventListener.onCancel -= OnCancel;
    }

    void Start()
    {
        target = null;
        ImageLoadSuccessfulCallBack = string.Empty;
        ImageLoadCanceledCallBack = string.Empty;
        ImageLoadFailedCallBack = string.Empty;
        ImageData = null;
        Image = null;
        Sprite = null;
        Status = ImageBrowserStatus.None;
    }

    void Update() { }

    /// <summary>
    /// Each time the browser is enabled it opens on the main view with the chooser hidden.
    /// </summary>
    void OnEnable()
    {
        gameObject.transform.FindChild("Main").gameObject.SetActive(true);
        gameObject.transform.FindChild("ChoosePicture").gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns at once; the result arrives later through one of the picker event handlers.
    /// </summary>
    public void OpenBrowser(Component target, string imageLoadSuccessful, string imageLoadFailed, string imageLoadCanceled)
    {
        this.target = target;
        ImageLoadSuccessfulCallBack = imageLoadSuccessful;
        ImageLoadCanceledCallBack = imageLoadCanceled;
        ImageLoadFailedCallBack = imageLoadFailed;
        AndroidPicker.BrowseImage();
    }

    void OnImageSelect(string imagePath, ImageOrientation orientation)
    {
        // get the image
        ProcesFile(imagePath);
    }

    /// <summary>
    /// The texture passed by the picker is not used; the picture is the one ProcesFile built.
    /// </summary>
    void OnImageLoad(string imagePath, Texture2D tex, ImageOrientation orientation)
    {
        // The picture could not be read or decoded: report a failure, not the previous picture
        if (Status == ImageBrowserStatus.Error)
        {
            OnError(imagePath);
            return;
        }
        Status = ImageBrowserStatus.Finished;

        if (target != null && ImageLoadSuccessfulCallBack != null)
            target.SendMessage(ImageLoadSuccessfulCallBack);

        target = null;
        ImageLoadSuccessfulCallBack = string.Empty;
        ImageLoadCanceledCallBack = string.Empty;
        ImageLoadFailedCallBack = string.Empty;
    }

    void OnCancel()
    {
        Status = ImageBrowserStatus.Canceled;
        if (target != null && ImageLoadCanceledCallBack != null)
            target.SendMessage(ImageLoadCanceledCallBack);

        target = null;
        ImageLoadSuccessfulCallBack = string.Empty;
        ImageLoadCanceledCallBack = string.Empty;
        ImageLoadFailedCallBack = string.Empty;
    }

    void OnError(string errorMsg)
    {
        Status = ImageBrowserStatus.Error;
        if (target != null && ImageLoadFailedCallBack != null)
            target.SendMessage(ImageLoadFailedCallBack);

        target = null;
        ImageLoadSuccessfulCallBack = string.Empty;
        ImageLoadCanceledCallBack = string.Empty;
        ImageLoadFailedCallBack = string.Empty;
    }

    public void ProcesFile(string imagePath)
    {
        // A 2x2 placeholder; LoadImage resizes it to the size of the decoded file.
        var image = new Texture2D(2, 2, TextureFormat.BGRA32, false);
        FileInfo f_info = new FileInfo(imagePath);

        // A missing file leaves Status and the stored picture unchanged.
        if (f_info.Exists)
        {
            try
            {
                Status = ImageBrowserStatus.Loading;
                // A decode failure sets Error, which OnImageLoad then reports through the failure
                // callback.
                if (!image.LoadImage(File.ReadAllBytes(imagePath)))
                {
                    Status = ImageBrowserStatus.Error;
                    return;
                }
                Status = ImageBrowserStatus.Processing;
                
                var threshold = 256;
                var currentWidth = image.width;
                var currentHeight = image.height;
                float widthFactor = 1;
                float heightFactor = 1;

                // Integer division plus one keeps the scaled side at or below 256. For example,
                // 1000/256+1 = 4 gives 250, 257 gives factor 2 and 128, and 256 or less keeps
                // factor 1.
                if (currentWidth > threshold)
                    widthFactor = image.width / threshold + 1;

                if (currentHeight > threshold)
                    heightFactor = image.height / threshold + 1;

                //scale texture by the larger factor, keeping its aspect ratio, and release the full-size one
                var factor = (int)Mathf.Max(widthFactor, heightFactor);
                // The larger factor is applied to both sides to keep the aspect ratio, and the
                // full-size texture is destroyed once the copy is made.
                var source = image;
                image = ScaleTexture(source, source.width / factor, source.height / factor);
                Destroy(source);

                ImageData = image.EncodeToPNG();
                Image = image;
                Sprite = Sprite.Create(Image, new Rect(0, 0, Image.width, Image.height), new Vector2(0.5f, 0.5f));

                Status = ImageBrowserStatus.Finished;
            }
            catch (IOException ee)
            {
                Debug.LogWarning(ee.Message);
                Status = ImageBrowserStatus.Error;
            }
        }
    }

    /// <summary>
    /// Builds a mipmapped texture of the target size by bilinear sampling. incX simplifies to 1 /
    /// targetWidth. Pixel px maps to column px % targetWidth and row px / targetWidth; with a
    /// target width of 100, pixel 250 samples u = 0.5, v = 0.02.
    /// </summary>
    Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
    {
        var result = new Texture2D(targetWidth, targetHeight, source.format, true);
        Color[] rpixels = result.GetPixels(0);
        float incX = (1.0f / (float)source.width) * ((float)source.width / (float)targetWidth);
        float incY = (1.0f / (float)source.height) * ((float)source.height / (float)targetHeight);

        for (int px = 0; px < rpixels.Length; px++)
            rpixels[px] = source.GetPixelBilinear(incX * ((float)px % targetWidth),
                incY * Mathf.Floor(px / targetWidth));

        result.SetPixels(rpixels, 0);
        result.Apply();
        return result;
    }

    public void ChooseDriverPicture_Click()
    {
        gameObject.transform.FindChild("ChoosePicture").gameObject.SetActive(true);
    }

    public void ChoosePictureFromDevice_Click()
    {
        // Names the handlers on this component, so every outcome returns here.
        OpenBrowser(this, "ImageLoadSuccesfull", "ImageLoadFailed", "ImageLoadCanceled");
    }

    public void ChoosePictureFromCamera_Click()
    {
        gameObject.GetComponent<PictureTaker>().StartImageCapture();
    }

    /// <summary>
    /// Copies the sprite into PlayerData and refreshes the picture on the first Menu found in the
    /// scene.
    /// </summary>
    public void ImageLoadSuccesfull()
    {
        CloseBrowser();
        var imageBrowser = GetComponent<ImageBrowser>();
        PlayerData.PlayerImage = imageBrowser.Sprite;
        FindObjectOfType<Menu>().UpdatePlayerPicture();
        DialogBox.ShowOneButtonDialog("Notification", "Profile picture changed successfully.", null, "OK");
    }

    /// <summary>
    /// Failure and cancel both hide the browser and show the same message.
    /// </summary>
    public void ImageLoadFailed()
    {
        CloseBrowser();
        this.gameObject.SetActive(false);
        DialogBox.ShowOneButtonDialog("Notification", "Unable to load picture.", null, "OK");
    }

    public void ImageLoadCanceled()
    {
        CloseBrowser();
        this.gameObject.SetActive(false);
        DialogBox.ShowOneButtonDialog("Notification", "Unable to load picture.", null, "OK");
    }

    public void CloseBrowser()
    {
        gameObject.transform.FindChild("Main").gameObject.SetActive(true);
        gameObject.transform.FindChild("ChoosePicture").gameObject.SetActive(false);

        // Only in the CareerMenu scene does closing also hide the browser itself.
        if (Application.loadedLevelName == "CareerMenu")
            this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Plays the sound only when sounds are enabled and it is not already playing; when sounds are
    /// disabled it stops any sound that is playing.
    /// </summary>
    public void PlayMenuSound()
    {
        var audio = this.gameObject.GetComponent<AudioSource>();
        if (GameProperties.SoundsEnabled)
        {
            if (!audio.isPlaying)
                audio.Play();
        }
        else
        {
            if (audio.isPlaying)
                audio.Stop();
        }
    }
}
