using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Networking;
using UnityEngine;
using UnityEngine.UI;

namespace Tests
{
    /// <summary>Game statics reset, private members reached, dialogs read and clicked, menus built as their scenes hold them.</summary>
    public static class Game
    {
        const BindingFlags Statics = BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        /// <summary>What the game logged since the last Reset, and the exceptions among it.</summary>
        public static readonly List<string> Logs = new List<string>(), Exceptions = new List<string>();

        static Game()
        {
            // Subscribed once per process, on first use of Game. Logs is locked here and in Reset
            // so an entry logged from another thread cannot interleave with a clear.
            Application.logMessageReceived += (text, stack, type) =>
            {
                lock (Logs)
                {
                    Logs.Add(text);
                    if (type == LogType.Exception)
                        Exceptions.Add(text);
                }
            };
        }

        /// <summary>Clears what the game keeps in statics (managers, player data, notifications, dialogs, menus, race, controls, ads, picker, billing) and the logs.</summary>
        public static void Reset()
        {
            // Every static field of these types that is neither const nor readonly goes back to
            // its default (0, false or null). Readonly statics keep their contents, and a type
            // missing from this list keeps its statics across tests.
            foreach (var type in new[] { typeof(SBInit), typeof(PlayerData), typeof(FriendManager), typeof(Session), typeof(DialogBox), typeof(RaceSetUp), typeof(TrackData),
                typeof(HomeScreenMenu), typeof(Menu), typeof(GameControls), typeof(RaceHUD), typeof(AdmobAd), typeof(AdmobAdListener), typeof(PickerEventListener) })
                foreach (var field in type.GetFields(Statics))
                    if (!field.IsLiteral && !field.IsInitOnly)
                        field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
            // Only Unibiller's bool and delegate statics are reset; its other statics carry over
            // between tests.
            foreach (var f in typeof(Unibiller).GetFields(Statics).Where(f => f.FieldType == typeof(bool) || typeof(Delegate).IsAssignableFrom(f.FieldType)))
                f.SetValue(null, f.FieldType == typeof(bool) ? (object)false : null);
            NotificationsGUI.NotificationsData.Clear();
            Environment.SetEnvironmentVariable("PICKER_IMAGE_PATH", null);
            lock (Logs)
            {
                Logs.Clear();
                Exceptions.Clear();
            }
        }

        /// <summary>A private or internal static field's value.</summary>
        public static object StaticField(Type type, string name) { return type.GetField(name, Statics).GetValue(null); }

        public static void SetField(object target, string name, object value) { target.GetType().GetField(name, Members).SetValue(target, value); }

        public static object Call(object target, string name, params object[] args) { return target.GetType().GetMethod(name, Members).Invoke(target, args); }

        /// <summary>Calls a static method the game keeps internal or private.</summary>
        public static T CallStatic<T>(Type type, string name, params object[] args) { return (T)type.GetMethod(name, Statics).Invoke(null, args); }

        /// <summary>The dialogs the DialogBox shows, the last on top; null before it is made.</summary>
        public static Transform Shown()
        {
            var box = (DialogBox)StaticField(typeof(DialogBox), "dialogBox");
            // Reads the box's non-public "root"; the shown dialogs are the children of its "Show"
            // child.
            return box == null ? null : ((GameObject)typeof(DialogBox).GetField("root", Members).GetValue(box)).transform.Find("Show");
        }

        /// <summary>The dialog the DialogBox shows last, null when none.</summary>
        public static Transform LastDialog()
        {
            var show = Shown();
            // The last child is the one on top.
            return show == null || show.childCount == 0 ? null : show.GetChild(show.childCount - 1);
        }

        public static string LastMessage()
        {
            var dialog = LastDialog();
            if (dialog == null)
                return null;
            // Dialogs come in two layouts: Container/Message, or Background/Bottom/Text.
            var container = dialog.Find("Container");
            return container != null ? container.Find("Message").GetComponent<Text>().text
                : dialog.Find("Background").Find("Bottom").Find("Text").GetComponent<Text>().text;
        }

        /// <summary>Clicks a button of the last dialog: "ButtonOk", "ButtonYes", "ButtonNo" or the buy dialog's "ButtonBuy".</summary>
        public static void Press(string button = "ButtonOk")
        {
            // Throws NullReferenceException when no dialog is shown or the button name is absent.
            var dialog = LastDialog();
            // ?? tests for a null reference, not a destroyed object, so it only picks the second
            // layout when Find returns null.
            var container = dialog.Find("Container") ?? dialog.Find("Background").Find("Bottom");
            container.Find(button).GetComponent<Button>().onClick.Invoke();
        }

        public static GameObject Ui(string name, Transform parent = null)
        {
            // Each made object carries Text and Image, so Build can hand out either without adding
            // one.
            var go = new GameObject(name, typeof(RectTransform), typeof(Text), typeof(Image));
            if (parent != null)
                go.transform.SetParent(parent);
            return go;
        }

        /// <summary>The object at the slash-separated path under root, made with Ui() where missing, with the given components added where missing.</summary>
        public static GameObject At(GameObject root, string path, params Type[] components)
        {
            var t = root.transform;
            foreach (var part in path.Split('/'))
                t = t.Find(part) ?? Ui(part, t).transform;
            foreach (var c in components)
                if (t.GetComponent(c) == null)
                    t.gameObject.AddComponent(c);
            return t.gameObject;
        }

        /// <summary>A menu on an inactive object (no lifecycle call) with every empty object or widget field filled as its scene would.</summary>
        public static T Build<T>() where T : MonoBehaviour
        {
            var go = new GameObject(typeof(T).Name);
            // Deactivated before AddComponent, so the menu's Awake and OnEnable do not run while
            // its fields are still empty.
            go.SetActive(false);
            var menu = go.AddComponent<T>();
            // Only public fields declared on T and its bases up to MonoBehaviour are filled;
            // private [SerializeField] fields stay as they are.
            for (var type = typeof(T); type != typeof(MonoBehaviour); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    // Skips fields that are not Objects and fields already set. The as-cast and !=
                    // use Unity's null, so a destroyed value counts as empty.
                    if (!typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType) || f.GetValue(menu) as UnityEngine.Object != null)
                        continue;
                    var ui = Ui(f.Name, menu.transform);
                    if (f.FieldType == typeof(GameObject))
                        f.SetValue(menu, ui);
                    else if (f.FieldType == typeof(Transform))
                        f.SetValue(menu, ui.transform);
                    else if (typeof(Component).IsAssignableFrom(f.FieldType))
                        f.SetValue(menu, ui.GetComponent(f.FieldType) ?? ui.AddComponent(f.FieldType));
                }
            return menu;
        }
    }
}
