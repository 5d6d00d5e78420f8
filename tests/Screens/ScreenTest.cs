using System;
using System.Reflection;
using Tests.Library;
using UnityEngine;
using Xunit;

namespace Tests.Screens
{
    /// <summary>A screen test: the backend fixture plus the game's static state cleared, and scene-building helpers.</summary>
    public abstract class ScreenTest : BackendTest
    {
        protected ScreenTest()
        {
            Clear(typeof(DialogBox), "initialized", "dialogBox");
            Clear(typeof(PlayerData), "storage", "PlayerDataIsLoading", "loadedDataCallback", "driverImage", "savePlayerDataAgain", "savePlayerDataInProgress", "_raceStorage");
            Clear(typeof(HomeScreenMenu), "SplashShown", "LoginSuccessfulCallback");
            Clear(typeof(Networking.SBInit), "Instance", "displayedNoConnectionError");
            Clear(typeof(Menu), "PreviousLevelName");
            Clear(typeof(RaceSetUp), "CurrentRace");
            Clear(typeof(Networking.FriendManager), "<_instance>k__BackingField");
            Clear(typeof(Singleton<MenuMusic>), "<Instance>k__BackingField");
            Clear(typeof(AdmobAdListener), "ReadyForTest", "ForCredits");
            Clear(typeof(AdmobAd), "InterstitialsShown");
            NotificationsGUI.NotificationsData.Clear();
            Environment.SetEnvironmentVariable("PICKER_IMAGE_PATH", null);
            Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Exception) Exceptions.Add(text); };
            Clear(typeof(PickerEventListener), "onErrorInvoker", "onCancelInvoker", "onImageSelectInvoker", "onImageLoadInvoker", "onVideoSelectInvoker", "onContactSelectInvoker", "onAllContactInvoker");
        }

        /// <summary>Exceptions the engine caught in the game's messages and coroutines.</summary>
        protected readonly System.Collections.Generic.List<string> Exceptions = new System.Collections.Generic.List<string>();

        protected static void Clear(Type type, params string[] fields)
        {
            foreach (var name in fields)
            {
                var field = type.GetField(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
            }
        }

        /// <summary>A child object named by the path under parent, with the given components.</summary>
        protected static GameObject Child(GameObject parent, string path, params Type[] components)
        {
            var t = parent.transform;
            foreach (var part in path.Split('/'))
            {
                var next = t.Find(part);
                if (next == null)
                {
                    next = new GameObject(part).transform;
                    next.SetParent(t);
                }
                t = next;
            }
            foreach (var c in components)
                if (t.GetComponent(c) == null) t.gameObject.AddComponent(c);
            return t.gameObject;
        }

        /// <summary>
        /// The screen's own objects as the scene would give them: each public GameObject or widget field left empty
        /// gets a child named after the field, the screen its menu sound (GameObjects carry a Text, an Image and a RectTransform for the code to use).
        /// </summary>
        protected static T Screen<T>(GameObject parent, string name) where T : MonoBehaviour
        {
            var go = Child(parent, name);
            go.SetActive(false);
            go.AddComponent<AudioSource>();
            var screen = go.AddComponent<T>();
            foreach (var field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (field.GetValue(screen) is UnityEngine.Object o && o != null) continue;
                if (field.FieldType == typeof(GameObject))
                    field.SetValue(screen, Child(go, field.Name, typeof(RectTransform), typeof(UnityEngine.UI.Text), typeof(UnityEngine.UI.Image)));
                else if (typeof(Component).IsAssignableFrom(field.FieldType) && field.FieldType.Namespace == "UnityEngine.UI")
                    field.SetValue(screen, Child(go, field.Name, field.FieldType).GetComponent(field.FieldType));
            }
            return screen;
        }

        /// <summary>Game/Canvas with the top bar and loading mask every menu links to.</summary>
        protected static GameObject MenuCanvas()
        {
            var game = new GameObject("Game");
            var canvas = Child(game, "Canvas", typeof(Canvas));
            var text = typeof(UnityEngine.UI.Text);
            foreach (var p in new[] { "PlayerName", "PlayerLevel", "PlayerCredits/Credits", "PlayerCups/Cups" })
                Child(canvas, "TopBar/PlayerInfo/" + p, text);
            Child(canvas, "TopBar/PlayerInfo/PlayerImage", typeof(UnityEngine.UI.Image));
            Child(canvas, "TopBar/LoginPanel", typeof(LoginPanelMenu)).GetComponent<LoginPanelMenu>().LoginMethodPanel = Child(canvas, "TopBar/LoginPanel/LoginMethod");
            Child(canvas, "TopBar/MusicPlayer");
            Child(canvas, "TopBar/SystemSettingsPanel");
            Child(canvas, "Loading").SetActive(false);
            return canvas;
        }

        /// <summary>Stores an item on the server as the game's Data does, from another connection.</summary>
        protected void Store(ServerlessBackend.Data.DataBase item)
        {
            using (var admin = new SecondUser(Server, "admin"))
                Assert.True((bool)admin.Call("StoreData", item.GetType().FullName, item.GetKey().ToString(), ServerlessBackend.JSON.Serialize(item), true, 0L)["Success"]);
        }

        /// <summary>The first scene's SBInit, connected with the user id kept in PlayerPrefs.</summary>
        protected static void StartGame()
        {
            new GameObject("SBInit").AddComponent<Networking.SBInit>();
            Until(() => Networking.ConnectionManager.IsConnected);
        }

        /// <summary>The dialogs on show, the last on top.</summary>
        protected static Transform Shown
        {
            get
            {
                var flags = BindingFlags.Static | BindingFlags.Instance | BindingFlags.NonPublic;
                var dialogBox = typeof(DialogBox).GetField("dialogBox", flags).GetValue(null);
                return ((GameObject)typeof(DialogBox).GetField("root", flags).GetValue(dialogBox)).transform.FindChild("Show");
            }
        }

        protected static Transform Top { get { return Shown.GetChild(Shown.childCount - 1); } }

        protected static string Message { get { return typeof(DialogBox).GetField("dialogBox", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null) == null || Shown.childCount == 0 ? null : Top.Find("Container/Message").GetComponent<UnityEngine.UI.Text>().text; } }
    }
}
