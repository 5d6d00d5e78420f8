/*
 * Shows a brake icon under the first touch while the brake control is held.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BrakeIcon : MonoBehaviour
{

    public RectTransform icon;
    bool pressed;
  
    /// <summary>
    /// Sets the held state that Update reads each frame.
    /// </summary>
    public void OnPointer(bool down)
    {
        pressed = down;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.touchCount>0 && pressed==true)
        {
            icon.gameObject.SetActive(true);
            icon.position = Input.touches[0].position;
        }
        else
        {
            icon.gameObject.SetActive(false);
        }
    }
}
