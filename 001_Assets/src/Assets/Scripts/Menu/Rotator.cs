using UnityEngine;
using UnityEngine.UI;


public class Rotator : MonoBehaviour {
    
    public float RotationSpeed;
    
    // Update is called once per frame
    void Update () {
        // Turns clockwise by RotationSpeed degrees per frame, so the visible speed depends on
        // frame rate.
        this.GetComponent<RectTransform>().Rotate(0,0,-RotationSpeed);
    }
    

}
