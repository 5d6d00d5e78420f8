using System;
using System.IO;
using System.Linq;
using System.Reflection;
using ServerlessBackend;
using UnityEngine;
using UnityEngine.UI;

namespace Tests.PlayerJobs
{
    /// <summary>Fresh engine, own persistent folder, a Client whose user id has no "@" (player data kept on the device only), game statics reset.</summary>
    public abstract class PlayerTest : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "player-tests-" + Guid.NewGuid().ToString("N"));

        protected PlayerTest()
        {
            Engine.Reset();
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", folder);
            JSON.SetJsonConverter(new Networking.JsonConverter());
            var client = new GameObject("SB").AddComponent<Client>();
            client.AppKey = "test-app";
            client.UserId = "driver";
            Game.Reset();
        }

        public void Dispose()
        {
            Engine.Reset();
            Game.Reset();
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }
    }

    /// <summary>Game statics reset, private members reached, dialogs read and clicked, menus built as their scenes hold them.</summary>
    public static class Game
    {
        const BindingFlags Statics = BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        /// <summary>Clears what the game keeps in statics: player data, dialog box, race set-up, controls, billing.</summary>
        public static void Reset()
        {
            PlayerData.ReloadData();
            typeof(PlayerData).GetField("PlayerDataIsLoading", Statics).SetValue(null, null);
            typeof(PlayerData).GetField("savePlayerDataInProgress", Statics).SetValue(null, false);
            typeof(PlayerData).GetField("savePlayerDataAgain", Statics).SetValue(null, false);
            typeof(DialogBox).GetField("initialized", Statics).SetValue(null, false);
            typeof(DialogBox).GetField("dialogBox", Statics).SetValue(null, null);
            RaceSetUp.CurrentRace = null;
            GameControls.Script = null;
            RaceHUD.Script = null;
            foreach (var f in typeof(Unibiller).GetFields(Statics).Where(f => f.FieldType == typeof(bool) || typeof(Delegate).IsAssignableFrom(f.FieldType)))
                f.SetValue(null, f.FieldType == typeof(bool) ? (object)false : null);
        }

        /// <summary>A private or internal static field's value.</summary>
        public static object StaticField(Type type, string name) { return type.GetField(name, Statics).GetValue(null); }

        public static void SetField(object target, string name, object value) { target.GetType().GetField(name, Members).SetValue(target, value); }

        public static object Call(object target, string name, params object[] args) { return target.GetType().GetMethod(name, Members).Invoke(target, args); }

        /// <summary>Calls a static method the game keeps internal or private.</summary>
        public static T CallStatic<T>(Type type, string name, params object[] args) { return (T)type.GetMethod(name, Statics).Invoke(null, args); }

        /// <summary>The dialog the DialogBox shows last, null when none.</summary>
        public static Transform LastDialog()
        {
            var box = (DialogBox)StaticField(typeof(DialogBox), "dialogBox");
            if (box == null)
                return null;
            var show = ((GameObject)typeof(DialogBox).GetField("root", Members).GetValue(box)).transform.Find("Show");
            return show.childCount == 0 ? null : show.GetChild(show.childCount - 1);
        }

        public static string LastMessage()
        {
            var dialog = LastDialog();
            if (dialog == null)
                return null;
            var container = dialog.Find("Container");
            return container != null ? container.Find("Message").GetComponent<Text>().text
                : dialog.Find("Background").Find("Bottom").Find("Text").GetComponent<Text>().text;
        }

        /// <summary>Clicks a button of the last dialog: "ButtonOk", "ButtonYes", "ButtonNo" or the buy dialog's "ButtonBuy".</summary>
        public static void Press(string button)
        {
            var dialog = LastDialog();
            var container = dialog.Find("Container") ?? dialog.Find("Background").Find("Bottom");
            container.Find(button).GetComponent<Button>().onClick.Invoke();
        }

        public static GameObject Ui(string name, Transform parent = null)
        {
            var go = new GameObject(name, typeof(RectTransform), typeof(Text), typeof(Image));
            if (parent != null)
                go.transform.SetParent(parent);
            return go;
        }

        /// <summary>The object at the slash-separated path under root, made with Ui() where missing.</summary>
        public static GameObject At(GameObject root, string path)
        {
            var t = root.transform;
            foreach (var part in path.Split('/'))
                t = t.Find(part) ?? Ui(part, t).transform;
            return t.gameObject;
        }

        /// <summary>A menu on an inactive object (no lifecycle call) with every empty object or widget field filled as its scene would.</summary>
        public static T Build<T>() where T : MonoBehaviour
        {
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            var menu = go.AddComponent<T>();
            for (var type = typeof(T); type != typeof(MonoBehaviour); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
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
