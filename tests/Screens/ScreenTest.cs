using System.Reflection;
using Tests.Library;
using UnityEngine;
using UnityEngine.UI;

namespace Tests.Screens
{
    /// <summary>A screen test: the backend fixture and the scene built as the screens find it.</summary>
    public abstract class ScreenTest : BackendTest
    {
        /// <summary>Loads the level, puts the menu canvas and the screen (inactive) in place; each empty public GameObject or
        /// UI field the screen declares gets a child named after it (GameObjects with a RectTransform, a Text and an Image).</summary>
        protected static T Load<T>(string level) where T : MonoBehaviour
        {
            // LoadLevel takes effect at the end of the frame. Objects built before that frame
            // would be dropped with the old scene.
            Application.LoadLevel(level);
            Engine.Frame();
            var canvas = Game.At(new GameObject("Game"), "Canvas", typeof(Canvas));
            foreach (var p in new[] { "PlayerName", "PlayerLevel", "PlayerCredits/Credits", "PlayerCups/Cups" })
                Game.At(canvas, "TopBar/PlayerInfo/" + p, typeof(Text));
            Game.At(canvas, "TopBar/PlayerInfo/PlayerImage", typeof(Image));
            Game.At(canvas, "TopBar/LoginPanel", typeof(LoginPanelMenu)).GetComponent<LoginPanelMenu>().LoginMethodPanel = Game.At(canvas, "TopBar/LoginPanel/LoginMethod");
            Game.At(canvas, "TopBar/MusicPlayer");
            Game.At(canvas, "TopBar/SystemSettingsPanel");
            Game.At(canvas, "Loading").SetActive(false);
            var go = Game.At(canvas, level, typeof(AudioSource));
            // The screen is added while inactive, so its Awake does not run until the fields below
            // are filled.
            go.SetActive(false);
            var screen = go.AddComponent<T>();
            foreach (var field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                // Unity's null check treats destroyed objects as unset. Fields the component
                // already set keep their values.
                if (field.GetValue(screen) is UnityEngine.Object o && o != null) continue;
                // Only GameObject fields and UnityEngine.UI component fields are filled. Fields of
                // any other type are left as the component made them.
                if (field.FieldType == typeof(GameObject))
                    field.SetValue(screen, Game.Ui(field.Name, go.transform));
                else if (typeof(Component).IsAssignableFrom(field.FieldType) && field.FieldType.Namespace == "UnityEngine.UI")
                    field.SetValue(screen, Game.At(go, field.Name, field.FieldType).GetComponent(field.FieldType));
            }
            return screen;
        }

        protected static T Show<T>(T screen) where T : MonoBehaviour
        {
            // Activation runs Awake and OnEnable, and the frame runs Start.
            screen.gameObject.SetActive(true);
            Engine.Frame();
            return screen;
        }

        protected static string Text(GameObject go, string path = null)
        {
            // With no path, the Text is read from the object itself.
            return (path == null ? go.transform : go.transform.Find(path)).GetComponent<Text>().text;
        }

        /// <summary>Stores an item on the server as the game's Data does, from another connection.</summary>
        protected void Store(ServerlessBackend.Data.DataBase item)
        {
            // The extra connection is disposed as soon as the item is stored.
            using (var admin = new SecondUser(Server, "admin"))
                admin.Store(item);
        }
    }
}
