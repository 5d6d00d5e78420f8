// Stand-in for the Android side of the image-and-video picker plug-in: the picked image is the file named by PICKER_IMAGE_PATH.
using System;
using System.IO;
using UnityEngine;

namespace ImageAndVideoPicker
{
    public class AndroidPicker
    {
        public static void BrowseImage()
        {
            string path = Environment.GetEnvironmentVariable("PICKER_IMAGE_PATH");

            if (string.IsNullOrEmpty(path))
                SendToListener("OnCancel", string.Empty);
            else if (!File.Exists(path))
                SendToListener("OnError", "Image not found: " + path);
            else // "<orientation>#<path>", 0 being ImageOrientation.UP
                SendToListener("OnImageSuccess", "0#" + Path.GetFullPath(path));
        }

        // As the native side does (UnitySendMessage): the message reaches the listener object in a later frame.
        private static void SendToListener(string method, string message)
        {
            Engine.Post(() =>
            {
                GameObject listener = GameObject.Find("PickerEventListener");
                if (listener != null)
                    listener.SendMessage(method, message);
            });
        }
    }
}
