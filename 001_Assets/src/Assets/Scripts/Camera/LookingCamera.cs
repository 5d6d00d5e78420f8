using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Orbits a camera around the assigned vehicle. Single-finger drags rotate it horizontally and zoom
/// it in or out between two distance limits. When the pointer is released, a coroutine keeps it
/// slowly auto-rotating. Coroutines are started and stopped by name, so each one can be cancelled
/// from another handler. The auto-rotation keeps the sign of the last horizontal drag and eases the
/// current speed toward cameraAutoSpeed.
/// </summary>
public class LookingCamera : MonoBehaviour
{
    private const float MIN_ZOOM = 0.75f;
    private const float MAX_ZOOM = 1.4f;

    [SerializeField][Range(0.001f, 0.1f)]
    private float zoomSpeed;
    [SerializeField][Range(0.1f, 4f)]
    private float cameraAutoSpeed;
    [SerializeField][Range(0.0001f, 1f)]
    private float cameraAutoAcceleration;
    [SerializeField][Range(0.2f, 10f)]
    private float cameraSensitivity;
    [SerializeField][Range(0f, 1f)]
    private float distributionXY;

    private float zoom;
    private int direction;
    private float speed;

    private GameObject _vehicle;
    public GameObject Vehicle
    {
        get { return _vehicle; }
        // Assigning a vehicle restarts the auto-rotation, and assigning null stops it, since
        // UpdateCamera dereferences the vehicle every frame.
        set
        {
            StopCoroutine("UpdateCamera");
            _vehicle = value;
            if (this.Vehicle != null)
            {
                StartCoroutine("UpdateCamera");
            }
        }
    }

    public void AdjustCamera(BaseEventData bed)
    {
        PointerEventData ped = bed as PointerEventData;
        if(ped != null)
        {
            Touch[] touches = Input.touches;
            // Drags with two or more touches are ignored here.
            if(touches.Length < 2 && this.Vehicle != null)
            {
                Vector3 moving = Vector3.zero;

                float horizontal = Mathf.Clamp(ped.delta.x * distributionXY, -cameraSensitivity, cameraSensitivity);
                float vertical = Mathf.Clamp(ped.delta.y * (1f - distributionXY), -zoomSpeed, zoomSpeed);

                if(horizontal > 0f)
                {
                    direction = (1);
                }
                else if(horizontal < 0f)
                {
                    direction = (-1);
                }

                // A negative vertical value moves the camera back along its own z, away from the
                // vehicle, and is allowed only while it is closer than MAX_ZOOM. A positive value
                // moves it closer and is allowed only while it is farther than MIN_ZOOM.
                if (vertical < 0f && Vector3.Distance(transform.position, Vehicle.transform.position) < MAX_ZOOM)
                {
                    moving.z = vertical;
                }
                else if(vertical > 0f && Vector3.Distance(transform.position, Vehicle.transform.position) > MIN_ZOOM)
                {
                    moving.z = vertical;
                }

                // The drag speed is kept as the starting speed for auto-rotation on release. If no
                // further drag arrives within 0.2 s, RestoreSpeed zeroes it, so a finger held
                // still releases into a gentle start.
                StopCoroutine("RestoreSpeed");
                speed = horizontal;
                StartCoroutine("RestoreSpeed");

                transform.RotateAround(Vehicle.transform.position, Vector3.up, horizontal);
                transform.Translate(moving, Space.Self);
            }
        }
    }

    public void PointerPressed()
    {
        StopCoroutine("UpdateCamera");
        speed = 0f;
    }

    public void PointerRealised()
    {
        // RestoreSpeed is cancelled so that the last drag speed carries into UpdateCamera.
        StopCoroutine("RestoreSpeed");
        StartCoroutine("UpdateCamera");
    }

    private void Start()
    {
        direction = 1;
        speed = 0f;
    }

    private IEnumerator UpdateCamera()
    {
        while(true)
        {
            // The speed approaches direction * cameraAutoSpeed by cameraAutoAcceleration each
            // frame. For example, starting at 3 with a target of 1 and a step of 0.05, it settles
            // after 40 frames.
            speed = Mathf.MoveTowards(speed, direction * cameraAutoSpeed, cameraAutoAcceleration);
            transform.RotateAround(Vehicle.transform.position, Vector3.up, speed);
            yield return null;
        }
    }

    private IEnumerator RestoreSpeed()
    {
        yield return new WaitForSeconds(0.2f);
        speed = 0f;
    }
}
