/*
 * Renders one image of each child of "MenuVehicles" and saves each as a PNG named after the
 * vehicle. Start hides every child. Each LateUpdate starts a capture while the index is below the
 * child count. The capture waits for the end of the frame, shows only the current vehicle, renders
 * the camera into an off-screen 1280x800 texture, reads the pixels back and writes the file. The
 * index advances only after the file is written.
 */
using System.Collections;
using System.IO;
using UnityEngine;

public class ScreenCapture : MonoBehaviour
{
    private int index;
    private GameObject MenuVehicles;

    void Start()
    {
        // Every vehicle starts hidden so that each capture can enable exactly one vehicle.
        MenuVehicles = GameObject.Find("MenuVehicles");

        foreach (Transform child in MenuVehicles.transform)
        {
            child.gameObject.SetActive(false);
        }
    }

    void LateUpdate()
    {
        if (index < MenuVehicles.transform.childCount)
            StartCoroutine(TakeScreenShot(index));
    }

    string fileName(int width, int height)
    {
        return string.Format("screen_{0}x{1}_{2}.png",
                             width, height,
                             System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
    }

    public IEnumerator TakeScreenShot(int VehicleIndex)
    {
        // Rendering and ReadPixels are done after the frame has finished drawing.
        yield return new WaitForEndOfFrame();

        GameObject vehicle = MenuVehicles.transform.GetChild(index).gameObject;
        vehicle.SetActive(true);

        Camera cam = gameObject.GetComponent<Camera>();
        RenderTexture renderTexture = new RenderTexture(1280, 800, 24);
        renderTexture.anisoLevel = 16;
        renderTexture.antiAliasing = 8;
        renderTexture.filterMode = FilterMode.Trilinear;
        renderTexture.format = RenderTextureFormat.ARGB32;
        renderTexture.generateMips = false;
        renderTexture.useMipMap = false;

        Texture.anisotropicFiltering = AnisotropicFiltering.ForceEnable;

        // ReadPixels reads from the active render texture, so it is set before the render and the
        // read.
        RenderTexture.active = renderTexture;
        cam.targetTexture = renderTexture;
        cam.Render();

        Texture2D image = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.ARGB32, false);
        image.anisoLevel = 16;
        image.filterMode = FilterMode.Trilinear;
        image.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
        image.Apply();

        // The camera's target is cleared before the texture is destroyed, which returns the camera
        // to drawing on screen.
        RenderTexture.active = cam.targetTexture;
        cam.targetTexture = null;
        Destroy(renderTexture);

        vehicle.SetActive(false);

        byte[] bytes = image.EncodeToPNG();

        // The file goes under the project's Resources folder, so each PNG shares its vehicle's
        // GameObject name.
        string path = Application.dataPath + "/Resources/Images/Vehicles/" + vehicle.name + ".png";
        File.WriteAllBytes(path, bytes);

        ++index;
        Debug.Log("Screen shot taken");
    }
}
