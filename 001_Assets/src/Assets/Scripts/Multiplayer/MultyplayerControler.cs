/*
 * Sends this object's position and Euler angles to the session every SendInterval seconds once
 * StartSending is called. When the same six floats arrive, it applies them to the object, and it
 * hides the object when its player disconnects.
 */
using Networking;
using UnityEngine;

public class MultyplayerControler : MonoBehaviour, IDataReceiver
{
    public float SendInterval = 0.1f;
    private bool sending;
    private float sinceLastSend;

    public void StartSending()
    {
        sending = true;
    }

    private void Update()
    {
        if (!sending)
            return;

        sinceLastSend += Time.deltaTime;
        if (sinceLastSend >= SendInterval)
        {
            // Resetting to zero drops any overshoot: with 0.03 s frames and a 0.1 s interval, a
            // send happens every 0.12 s.
            sinceLastSend = 0;
            Vector3 position = transform.position;
            Vector3 rotation = transform.eulerAngles;
            Session.SendData(position.x, position.y, position.z, rotation.x, rotation.y, rotation.z);
        }
    }

    public void ReceiveData(float[] data)
    {
        transform.position = new Vector3(data[0], data[1], data[2]);
        transform.eulerAngles = new Vector3(data[3], data[4], data[5]);
    }

    public void PlayerDisconnected()
    {
        gameObject.SetActive(false);
    }
}
