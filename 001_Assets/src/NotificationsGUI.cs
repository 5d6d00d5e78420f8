/*
 * Drives a notification panel from a shared static list of NotificationData entries. Start asks
 * for release notes and may add an Update entry, while Update keeps a count badge and the expand
 * arrow in step every frame. DrawNotifications rebuilds the rows by cloning a template for each
 * entry and names each clone after the entry's Id, so ButtonClick can find that entry again from
 * the clicked object. ButtonClick acts on the entry by type, then removes it and its row. Opening,
 * closing and expanding all set maximized before redrawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Networking;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class NotificationsGUI : MonoBehaviour
{
    /// <summary>
    /// True shows up to MaxCount rows and false shows one row. Start, OnEnable and
    /// ShowHideNotifications reset it to false.
    /// </summary>
    private bool maximized;
    /// <summary>
    /// Upper bound on how many rows the panel is sized for when maximized.
    /// </summary>
    public int MaxCount;
    public GameObject NotificationsPanel;
    public GameObject Indicator;
    /// <summary>
    /// Template row cloned once per entry; its RectTransform size gives the width and height of one
    /// row.
    /// </summary>
    public GameObject Notification;
    public GameObject NotificationsList;
    public GameObject ButtonMore;
    public Color MessageColor;
    public Color RequestColor;
    public Color UpdateColor;

    /// <summary>
    /// Static, so every instance of this component shares the same entries, and
    /// AddTestNotifications can add to it without an instance.
    /// </summary>
    public static List<NotificationData> NotificationsData = new List<NotificationData>();

    private void Start()
    {
        maximized = false;

        CheckForUpdates();
    }

    void Update()
    {
        if ( Indicator != null )
        {
            // The badge is visible only while entries exist and the panel is closed, but its label
            // is updated with the count either way.
            if ( NotificationsData.Count > 0 && !NotificationsPanel.activeSelf )
            {
                Indicator.SetActive( true );
            }
            else
            {
                Indicator.SetActive( false );
            }

            Indicator.transform.FindChild( "Text" ).GetComponent<Text>().text = NotificationsData.Count.ToString();
        }

        if ( maximized )
        {
            // Turns the first child of the more button by 180 degrees while expanded, so the arrow
            // points the other way.
            ButtonMore.gameObject.transform.GetChild( 0 ).transform.rotation = Quaternion.Euler( 0, 0, 180 );
        }
        else
        {
            ButtonMore.gameObject.transform.GetChild( 0 ).transform.rotation = Quaternion.identity;
        }
    }

    void OnEnable()
    {
        maximized = false;
        DrawNotifications();
    }

    public void CheckForUpdates()
    {
        // The result arrives in a callback. The list is reversed and its new first element, the
        // last one returned, is compared with Application.version; for example [1.0, 1.1] becomes
        // [1.1, 1.0], and 1.1 is checked.
        ReleaseNotesManager.GetAllReleaseNotes( releaseNotes =>
        {
            if ( releaseNotes.Count > 0 )
            {
                releaseNotes.Reverse();
                if ( releaseNotes[ 0 ].Title != Application.version )
                {
                    var message = "Update " + releaseNotes[ 0 ].Title + " is available.";
                    // Matching on the message text keeps repeated checks for the same title from
                    // adding the entry twice.
                    if ( NotificationsData.Find( n => n.Message == message ) == null )
                    {
                        var notification = new NotificationData();
                        notification.Type = NotificationType.Update;
                        notification.Message = message;
                        NotificationsData.Add( notification );
                    }
                }
            }
        } );
    }

    private void DrawNotifications()
    {
        ClearNotificationsList();

        var panelWidth = Notification.GetComponent<RectTransform>().sizeDelta.x;
        var panelHeight = Notification.GetComponent<RectTransform>().sizeDelta.y;
        var notificationsCount = 1;

        if ( maximized )
        {
            // Example: 5 entries with MaxCount 3 give 3 rows, 2 entries give 2 rows; when
            // collapsed the count stays at 1.
            notificationsCount = NotificationsData.Count <= MaxCount ? NotificationsData.Count : MaxCount;
        }

        // Panel height is row height times shown rows, for example 40 x 3 = 120.
        panelHeight *= notificationsCount;
        NotificationsPanel.GetComponent<RectTransform>().sizeDelta = new Vector2( panelWidth, panelHeight );

        if ( notificationsCount > 1 )
        {
            // With more than one row, the list's height is doubled past the panel's, for example
            // 240 for a 120-high panel.
            panelHeight *= 2;
        }

        NotificationsList.transform.GetComponent<RectTransform>().sizeDelta = new Vector2( NotificationsList.transform.GetComponent<RectTransform>().sizeDelta.x, panelHeight );

        foreach ( var notificationData in NotificationsData )
        {
            // Each entry gets a row, even past MaxCount; only the collapsed case stops after the
            // first row.
            var notification = Instantiate( Notification );
            notification.transform.SetParent( NotificationsList.transform );
            notification.transform.localScale = Vector3.one;
            // ButtonClick reads this "Notification <Id>" name back by taking the second
            // space-separated token.
            notification.name = "Notification " + notificationData.Id;

            notification.transform.FindChild( "Text" ).GetComponent<Text>().text = notificationData.Message;
            notification.SetActive( true );

            var button = notification.transform.FindChild( "Button" ).gameObject;

            // Sets the button colour and label by type. Unspecified matches no case, so it keeps
            // the template's look.
            switch ( notificationData.Type )
            {
                case NotificationType.Message:
                    button.transform.FindChild( "Image" ).GetComponent<Image>().color = MessageColor;
                    button.transform.FindChild( "Image" ).transform.FindChild( "Text" ).GetComponent<Text>().text = "Read";
                    break;

                case NotificationType.GameRequest:
                    button.transform.FindChild( "Image" ).GetComponent<Image>().color = RequestColor;
                    button.transform.FindChild( "Image" ).transform.FindChild( "Text" ).GetComponent<Text>().text = "Join";
                    break;

                case NotificationType.FrindRequest:
                    button.transform.FindChild( "Image" ).GetComponent<Image>().color = RequestColor;
                    button.transform.FindChild( "Image" ).transform.FindChild( "Text" ).GetComponent<Text>().text = "Accept";
                    break;

                case NotificationType.Update:
                    button.transform.FindChild( "Image" ).GetComponent<Image>().color = UpdateColor;
                    button.transform.FindChild( "Image" ).transform.FindChild( "Text" ).GetComponent<Text>().text = "Update";
                    break;
            }

            if ( notificationsCount == 1 )
            {
                break;
            }
        }
    }

    private void ClearNotificationsList()
    {
        // DestroyImmediate removes the child at once, so childCount drops and the loop ends. With
        // Destroy the removal would wait until the end of the frame, and the loop would never
        // finish.
        while ( NotificationsList.transform.childCount > 0 )
        {
            DestroyImmediate( NotificationsList.transform.GetChild( 0 ).gameObject );
        }
    }

    public void MinimizeMaximizeNotifications( GameObject sender )
    {
        // With zero or one entry there is nothing more to show, so the toggle is ignored.
        if ( NotificationsData.Count > 1 )
        {
            maximized = !maximized;
            ClearNotificationsList();
            DrawNotifications();
        }
    }

    public void ButtonClick( GameObject sender )
    {
        // Gets the Id from the name set in DrawNotifications; for example "Notification 42" gives
        // "42".
        var notificationId = sender.name.Split( ' ' )[ 1 ];

        var notification = NotificationsData.Where( t => t.Id == notificationId )
            .SingleOrDefault();

        switch ( notification.Type )
        {
            case NotificationType.GameRequest:
                // A GameRequest entry holds its game id in Data, which is converted to an int
                // here.
                var gameId = Convert.ToInt32( notification.Data );
                Session.JoinPrivateGame( gameId, status =>
                {
                    // On success this loads the matching menu scene and then sets the vehicle; on
                    // failure it shows a one-button dialog.
                    if ( status )
                    {
                        Application.LoadLevel( "OnlineMatchingMenu" );
                        Session.SetVehicle( PlayerData.SelectedVehicle );
                    }
                    else
                    {
                        DialogBox.ShowOneButtonDialog( "Notification", "Unable to find game!", null, "OK" );
                    }
                } );
                break;

            case NotificationType.FrindRequest:
                FriendManager.Instance.ConfirmFriendRequest( (string) notification.Data );
                break;

            case NotificationType.Message:
                break;

            case NotificationType.Update:
                // Opens a fixed store page URL.
                Application.OpenURL( "https://play.google.com/store/apps/details?id=com.formulacareer&hl=en" );
                break;

            case NotificationType.Unspecified:
                break;
        }

        // Whatever its type, even one with no action, the clicked entry is removed and its row is
        // destroyed.
        NotificationsData.Remove( notification );
        Destroy( sender );
        if ( NotificationsData.Count == 0 )
        {
            // Once no entries are left, this flips the panel's active state, which closes the
            // panel if it is open.
            ShowHideNotifications();
        }
    }

    public void PlayMenuSound()
    {
        // Plays the attached AudioSource only when sounds are enabled and it isn't already
        // playing; when sounds are off, it stops any sound that is playing.
        var audio = gameObject.GetComponent<AudioSource>();
        if ( GameProperties.SoundsEnabled )
        {
            if ( !audio.isPlaying )
            {
                audio.Play();
            }
        }
        else if ( audio.isPlaying )
        {
            audio.Stop();
        }
    }

    public void ShowHideNotifications()
    {
        maximized = false;
        // Flips the panel, and the Close child follows the panel's new active state.
        NotificationsPanel.SetActive( !NotificationsPanel.activeSelf );
        gameObject.transform.FindChild( "Close" )
            .gameObject.SetActive( NotificationsPanel.activeSelf );

        // On close the badge comes back only if entries remain; on open the badge is hidden and
        // the rows are redrawn.
        if ( !NotificationsPanel.activeSelf )
        {
            if ( NotificationsData.Count > 0 )
            {
                Indicator.SetActive( true );
            }
        }
        else
        {
            Indicator.SetActive( false );
        }

        if ( NotificationsPanel.activeSelf )
        {
            DrawNotifications();
        }
    }

    public static void AddTestNotifications()
    {
        var random = new System.Random();
        var notification = new NotificationData();
        // Next(0, 3) returns 0, 1 or 2, so this method never makes GameRequest or Unspecified
        // entries. Messages are numbered from the current count, so with two entries already
        // present the new one is, for example, "Request3".
        var type = random.Next( 0, 3 );
        switch ( type )
        {
            case 0:
                notification.Message = "Message" + ( NotificationsData.Count + 1 ).ToString();
                notification.Type = NotificationType.Message;
                break;

            case 1:
                notification.Message = "Request" + ( NotificationsData.Count + 1 ).ToString();
                notification.Type = NotificationType.FrindRequest;
                break;

            case 2:
                notification.Message = "Update" + ( NotificationsData.Count + 1 ).ToString();
                notification.Type = NotificationType.Update;
                break;
        }

        NotificationsData.Add( notification );
    }
}
