/*
 * Switches the player's view among three cameras and toggles between on-screen GUI controls and
 * gyro steering, passing throttle, brake and steering values to MobileInput. The chosen camera and
 * control mode are stored in GameProperties. ChangeCamera and ChangeControls update that state
 * first, then SetUpCamera or SetUpControls apply it. When a joystick is connected, its input
 * overwrites the mobile values every frame.
 */
using UnityEngine;

public class GameControls : MonoBehaviour
{
	/// <summary>
	/// Set in Awake to the last instance that woke; other scripts reach the controls through it.
	/// </summary>
	public static GameControls Script;

	public MobileInput mobile;
	public GameObject PlayerVehicle;
	public Camera FirstPerson;
	public Camera Shoulder;
	public Camera ThirdPerson;

	public Camera ActiveCamera
	{
		get
		{
			switch (GameProperties.CameraPosition)
			{
				case VehicleCamera.FIRST_PERSON_CAMERA:
					return FirstPerson;
				case VehicleCamera.SHOUDLER_CAMERA:
					return Shoulder;
				case VehicleCamera.THIRD_PERSON_CAMERA:
					return ThirdPerson;
				default:
					return FirstPerson;
			}
		}
	}

	public void TurnOffCameraAndControls()
	{
		TurnOffCameras();
		mobile.SetAccel(0);
		mobile.SetEbrake(1);
		mobile.enabled = false;
	}

	public void ChangeCamera()
	{
		if (FirstPerson != null && Shoulder != null)
		{
			// Steps to the next enum value and wraps, relying on values 0 to count-1; with three
			// values, 2 becomes (2+1)%3 = 0.
			int newCamera = ((int)GameProperties.CameraPosition + 1) % System.Enum.GetNames(typeof(VehicleCamera)).Length;
			GameProperties.CameraPosition = (VehicleCamera)newCamera;

			SetUpCamera();
		}
	}

	public void ChangeControls()
	{
		GameProperties.GUIControls = !GameProperties.GUIControls;
		SetUpControls();

		RaceHUD.Script.DisplayControls(GameProperties.GUIControls);
	}

	public void SetUpCamera()
	{
		FirstPerson.gameObject.SetActive(GameProperties.CameraPosition == VehicleCamera.FIRST_PERSON_CAMERA);
		ThirdPerson.gameObject.SetActive(GameProperties.CameraPosition == VehicleCamera.THIRD_PERSON_CAMERA);
		Shoulder.gameObject.SetActive(GameProperties.CameraPosition == VehicleCamera.SHOUDLER_CAMERA);
    }

	public void TurnOffCameras()
	{
		FirstPerson.gameObject.SetActive(false);
		Shoulder.gameObject.SetActive(false);
		ThirdPerson.gameObject.SetActive(false);
	}

	public void SetUpControls()
	{
		// Gyro steering is on exactly when GUI controls are off; in gyro mode Brake(false) holds
		// full throttle until braking.
		PlayerVehicle.GetComponent<MobileInputGet>().useGyro = !GameProperties.GUIControls;
		if (GameProperties.GUIControls)
		{
			mobile.SetAccel(0);
			mobile.SetBrake(0);
		}
		else
		{
			Brake(false);
		}
	}

	public void Brake(bool enabled)
	{
		// Has no effect in GUI mode; brake and throttle are set as opposites, one at 1 and the
		// other at 0.
		if (!GameProperties.GUIControls)
		{
			if (enabled)
			{
				mobile.SetBrake(1);
				mobile.SetAccel(0);
			}
			else
			{
				mobile.SetBrake(0);
				mobile.SetAccel(1);
			}
		}
	}

	void Update()
	{
		// With a joystick connected, button 0 drives throttle, button 1 drives brake and the Steer
		// axis drives steering, replacing any earlier values each frame.
		if (Input.GetJoystickNames().Length > 0)
		{
			if (Input.GetKey(KeyCode.Joystick1Button0))
			{
				mobile.SetAccel(1);
			}
			else
			{
				mobile.SetAccel(0);
			}

			if (Input.GetKey(KeyCode.Joystick1Button1))
			{
				mobile.SetBrake(1);
			}
			else
			{
				mobile.SetBrake(0);
			}
			mobile.SetSteer(Input.GetAxis("Steer"));
		}
	}

	void Awake()
	{
		Script = this;
	}
}
