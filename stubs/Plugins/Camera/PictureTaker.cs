// Stand-in for the camera plug-in's PictureTaker: there is no camera here, so a capture fails at once.
using UnityEngine;

public class PictureTaker : MonoBehaviour
{
    public void StartImageCapture()
    {
        Debug.LogWarning("PictureTaker: no camera on this device");
        SendMessage("ImageLoadFailed");
    }
}
