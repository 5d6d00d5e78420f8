using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace ImageAndVideoPicker
{
    /// <summary>
    /// Values 0..7 match the integer that comes before '#' in the image result.
    /// </summary>
    public enum ImageOrientation
    {
        UP = 0,         // default orientation
        DOWN,           // 180 deg rotation
        LEFT,           // 90 deg CCW
        RIGHT,          // 90 deg CW
        UP_MIRRORED,    // as above but image mirrored along other axis. horizontal flip
        DOWN_MIRRORED,  // horizontal flip
        LEFT_MIRRORED,  // vertical flip
        RIGHT_MIRRORED, // vertical flip 
    };
}
/// <summary>
/// Component that turns the single-string results it receives into typed data and raises the static
/// events below. The events are static and shared by every instance, but the reused lists and
/// texture belong to each component.
/// </summary>
public class PickerEventListener : MonoBehaviour
{
    private List<string> numbers;
    private List<string> emails;
    private Texture2D texture;

    public class PickerEvent
    {
        public delegate void OnError(string err);

        public delegate void OnCancel();

        public delegate void OnImageSelect(string path, ImageAndVideoPicker.ImageOrientation rotation);

        public delegate void OnImageLoad(string imgPath, Texture2D texture, ImageAndVideoPicker.ImageOrientation rotation);

        public delegate void OnVideoSelect(string path);

        public delegate void OnContactSelect(string name, List<string> numbers, List<string> emails);

        public delegate void OnAllContact(List<string> names, Dictionary<string, List<string>> numbers,
            Dictionary<string, List<string>> emails);
    }

    /// <summary>
    /// Called when import failed
    /// </summary>
    public static event PickerEvent.OnError onError
    {
        // For a static accessor, Synchronized locks on the type. Delegate += and -= are
        // read-modify-write steps, so without the lock two threads subscribing at once could lose
        // a handler. The same holds for every accessor and helper below.
        [MethodImpl(MethodImplOptions.Synchronized)]
        add { AddHandler_onError(value); }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove { RemoveHandler_onError(value); }
    }

    /// <summary>
    /// Called when import failed
    /// </summary>
    public static PickerEvent.OnError onErrorInvoker;

    public static event PickerEvent.OnCancel onCancel
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add { AddHandler_onCancel(value); }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove { RemoveHandler_onCancel(value); }
    }

    /// <summary>
    /// Called whenever import is cancelled by you
    /// </summary>
    public static PickerEvent.OnCancel onCancelInvoker;

    /// <summary>
    /// Called when image is imported and before texture is loaded to path and imageRotation are properties of selected image, <para> path ==> path of image, <para> imageRotation ==> Rotation of selected image </para> </para>
    /// </summary>
    public static event PickerEvent.OnImageSelect onImageSelect
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add { AddHandler_onImageSelect(value); }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove { RemoveHandler_onImageSelect(value); }
    }

    /// <summary>
    /// Called when image is imported and before texture is loaded to path and imageRotation are properties of selected image, <para> path ==> path of image, <para> imageRotation ==> Rotation of selected image </para> </para>
    /// </summary>
    public static PickerEvent.OnImageSelect onImageSelectInvoker;

    /// <summary>
    /// Called when image is imported and after texture is loaded to path, texture and imageRotation are properties of selected image, <para> path ==> path of image, <para> texture ==> Texture of image, <para> imageRotation ==> Rotation of selected image </para> </para> </para></para>
    /// </summary>
    public static event PickerEvent.OnImageLoad onImageLoad
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add { AddHandler_onImageLoad(value); }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove { RemoveHandler_onImageLoad(value); }
    }

    /// <summary>
    /// Called when image is imported and after texture is loaded to path, texture and imageRotation are properties of selected image, <para> path ==> path of image, <para> texture ==> Texture of image, <para> imageRotation ==> Rotation of selected image </para> </para> </para></para>
    /// </summary>
    public static PickerEvent.OnImageLoad onImageLoadInvoker;

    /// <summary>
    /// Called when video is imported, path is the property of selected video and path ==> Path of Video
    /// </summary>
    public static event PickerEvent.OnVideoSelect onVideoSelect
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add { AddHandler_onVideoSelect(value); }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove { RemoveHandler_onVideoSelect(value); }
    }

    /// <summary>
    /// Called when video is imported, path is the property of selected video and path ==> Path of Video
    /// </summary>
    public static PickerEvent.OnVideoSelect onVideoSelectInvoker;

    /// <summary>
    /// Called when the Contact is selected from the native contact list, name, numbers, email are the properties of Selected Contact
    /// </summary>
    public static event PickerEvent.OnContactSelect onContactSelect
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add { AddHandler_onContactSelect(value); }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove { RemoveHandler_onContactSelect(value); }
    }

    /// <summary>
    /// Called when the Contact is selected from the native contact list, name, numbers, email are the properties of Selected Contact
    /// </summary>
    public static PickerEvent.OnContactSelect onContactSelectInvoker;

    /// <summary>
    /// Called when all the contacts is selected from the native contact list, name, numbers, email are the properties of Selected Contact
    /// </summary>
    public static event PickerEvent.OnAllContact onAllContact
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add { AddHandler_onAllContact(value); }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove { RemoveHandler_onAllContact(value); }
    }

    /// <summary>
    /// Called when all the contacts is selected from the native contact list, name, numbers, email are the properties of Selected Contact
    /// </summary>
    public static PickerEvent.OnAllContact onAllContactInvoker;

    void Awake()
    {
        numbers = new List<string>();
        emails = new List<string>();

        // 8x8 is only a placeholder. LoadImage fills this texture and resizes it to the loaded
        // image.
        texture = new Texture2D(8, 8);
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    static void AddHandler_onError(PickerEvent.OnError value)
    {
        onErrorInvoker += value;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    static void RemoveHandler_onError(PickerEvent.OnError value)
    {
        onErrorInvoker -= value;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    static void AddHandler_onCancel(PickerEvent.OnCancel value)
    {
        onCancelInvoker += value;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    static void RemoveHandler_onCancel(PickerEvent.OnCancel value)
    {
        onCancelInvoker -= value;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    static void AddHandler_onImageSelect(PickerEvent.OnImageSelect value)
    {
        onImageSelectInvoker += value;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    static void RemoveHandler_onImageSelect(PickerEvent.OnImageSelect value)
    {
        onImageSelectInvoker -= value;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    static void AddHandler_onImageLoad(PickerEvent.OnImageLoad value)
    {
        onImageLoadInvoker += value;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    static void RemoveHandler_onImageLoad(PickerEvent.OnImageLoad value)
    {
        onImageLoadInvoker -= value;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    static void AddHandler_onVideoSelect(PickerEvent.OnVideoSelect value)
    {
        onVideoSelectInvoker += value;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    static void RemoveHandler_onVideoSelect(PickerEvent.OnVideoSelect value)
    {
        onVideoSelectInvoker -= value;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    static void AddHandler_onContactSelect(PickerEvent.OnContactSelect value)
    {
        onContactSelectInvoker += value;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    static void RemoveHandler_onContactSelect(PickerEvent.OnContactSelect value)
    {
        onContactSelectInvoker -= value;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    static void AddHandler_onAllContact(PickerEvent.OnAllContact value)
    {
        onAllContactInvoker += value;
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    static void RemoveHandler_onAllContact(PickerEvent.OnAllContact value)
    {
        onAllContactInvoker -= value;
    }

    void OnContactSuccess(string contact)
    {
        //Format of contact
        // Name + "~" + phone numbers + "~" + emails

        //Split here
        string[] contactInfo = contact.Split('~');

        //Get Name
        string name = contactInfo[0];

        //Get numbers and emails seperately
        string[] phoneNumber = contactInfo[1].Split(';');
        // The input needs at least two '~' separators, or indexing [1] or [2] throws. Example:
        // "Ann~123;456~a@b" gives name "Ann", numbers ["123","456"] and emails ["a@b"]. An empty
        // section such as "Ann~~" still yields one empty string, not an empty list.
        string[] email = contactInfo[2].Split(';');

        // The same two lists are cleared and refilled for every contact. A handler that keeps the
        // references will see them overwritten by the next contact.
        numbers.Clear();
        emails.Clear();

        //Add them to C# list
        numbers.AddRange(phoneNumber);
        emails.AddRange(email);

        if (onContactSelectInvoker != null)
        {
            onContactSelectInvoker(name, numbers, emails);
        }
    }

    void OnAllContactSuccess(string contacts)
    {
        //Format of contacts
        // Names + "~" + phone numbers + "~" + emails

        //Split here
        string[] contactInfo = contacts.Split('~');

        // Contacts are separated by '^', and values within one contact by ';'. Example:
        // "A^B~1;2^3~x^y" gives numbers {A:[1,2], B:[3]} and emails {A:[x], B:[y]}.
        List<string> contactNameList = new List<string>();

        //Add names in contactNameList
        contactNameList.AddRange(contactInfo[0].Split('^'));

        //Split multiple contacts here
        string[] contactNumbers = contactInfo[1].Split('^');
        Dictionary<string, List<string>> numbers = new Dictionary<string, List<string>>();

        //Add all numbers to contact
        for (int i = 0; i < contactNumbers.Length; i++)
        {
            // Number group i belongs to name i. If there are more groups than names,
            // contactNameList[i] throws.
            List<string> number = new List<string>();
            number.AddRange(contactNumbers[i].Split(';'));
            // Contacts with the same name are merged under one key, so their numbers end up in a
            // single list.
            if (numbers.ContainsKey(contactNameList[i]))
                numbers[contactNameList[i]].AddRange(number);
            else
                numbers.Add(contactNameList[i], number);
        }

        Dictionary<string, List<string>> emails = new Dictionary<string, List<string>>();
        string[] contactEmails = contactInfo[2].Split('^');
        for (int i = 0; i < contactEmails.Length; i++)
        {
            List<string> email = new List<string>();
            email.AddRange(contactEmails[i].Split(';'));
            if (emails.ContainsKey(contactNameList[i]))
                emails[contactNameList[i]].AddRange(email);
            else
                emails.Add(contactNameList[i], email);
        }

        if (onAllContactInvoker != null)
        {
            onAllContactInvoker(contactNameList, numbers, emails);
        }
    }

    void OnImageSuccess(string path)
    {
        string[] paths = path.Split('#');
        // The format is "rotation#path", for example "3#/tmp/a.jpg", which gives RIGHT. int.Parse
        // throws if the part before '#' is not an integer.
        int imageRotationInt = int.Parse(paths[0]);

        // Only the text between the first '#' and any later '#' becomes the path.
        string imagePath = paths[1];

        if (onImageSelectInvoker != null)
        {
            // The cast does not check the range. Values outside 0..7 pass through as unnamed enum
            // values.
            onImageSelectInvoker(imagePath, (ImageAndVideoPicker.ImageOrientation) imageRotationInt);
        }

        if (onImageLoadInvoker != null)
        {
            // Loading only starts if someone subscribed to onImageLoad when the image was
            // selected. onImageSelect always fires first.
            StartCoroutine(LoadImage(imagePath, imageRotationInt));
        }
    }

    void OnCancel(string result)
    {
        if (onCancelInvoker != null)
        {
            onCancelInvoker();
        }
    }

    void OnVideoSuccess(string path)
    {
        if (onVideoSelectInvoker != null)
        {
            onVideoSelectInvoker(path);
        }
    }

    void OnError(string error)
    {
        if (onErrorInvoker != null)
        {
            onErrorInvoker(error);
        }
    }

    IEnumerator LoadImage(string imagePath, int imgRotation)
    {
        // Spaces are escaped so the path forms a valid file URL.
        WWW www = new WWW("file://" + imagePath.Replace(" ", "%20"));
        yield return www;
        // This writes into the component's single texture, so every load replaces the pixels that
        // earlier handlers received.
        www.LoadImageIntoTexture(texture);
        www.Dispose();
        www = null;

        if (onImageLoadInvoker != null)
        {
            onImageLoadInvoker(imagePath, texture, (ImageAndVideoPicker.ImageOrientation) imgRotation);
        }

        // Yielding a non-null value waits one frame. GC.Collect then runs after the handlers have
        // returned, not inside the load.
        yield return true;

        GC.Collect();
    }
}
