using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Screens
{
    public class DialogTests : ScreenTest
    {
        static string Text(Transform dialog, string path) { return dialog.Find(path).GetComponent<Text>().text; }

        static void Click(Transform dialog, string path) { dialog.Find(path).GetComponent<Button>().onClick.Invoke(); }

        [Fact]
        public void OneAndTwoButtonDialogsRunTheirActionsAndCloseWithoutACanvas()
        {
            string ran = "";
            DialogBox.ShowOneButtonDialog("Notice", "Saved", () => ran += "ok ", "GO");
            var dialog = Top;
            Assert.Equal(new[] { "Notice", "Saved", "GO" }, new[] { Text(dialog, "Container/Tittle"), Text(dialog, "Container/Message"), Text(dialog, "Container/ButtonOk/Text") });
            Assert.False(dialog.Find("Container/ButtonYes").gameObject.activeSelf || dialog.Find("Container/ButtonNo").gameObject.activeSelf);
            Assert.True(dialog.gameObject.activeInHierarchy);
            Click(dialog, "Container/ButtonOk");
            Assert.Equal(0, Shown.childCount);
            Assert.False(Shown.parent.gameObject.activeSelf);

            DialogBox.ShowTwoButtonDialog("Quit", "Sure?", () => ran += "yes ", () => ran += "no ", "Y", "N");
            Assert.Equal("Y N", Text(Top, "Container/ButtonYes/Text") + " " + Text(Top, "Container/ButtonNo/Text"));
            Assert.False(Top.Find("Container/ButtonOk").gameObject.activeSelf);
            Click(Top, "Container/ButtonYes");
            DialogBox.ShowTwoButtonDialog("Quit", "Sure?", () => ran += "yes ", () => ran += "no ");
            Click(Top, "Container/ButtonNo");

            Assert.Equal("ok yes no ", ran);
            Assert.Equal(0, Shown.childCount);
            Engine.Frame();
            Assert.Empty(Object.FindObjectsOfType<Button>());
        }

        [Fact]
        public void BuyDialogBuysOrClosesWithoutBuying()
        {
            int bought = 0;
            DialogBox.ShowBuyDialog("Car", "Buy for 100?", () => bought++);
            Assert.Equal("Car Buy for 100?", Text(Top, "Background/Top/Text") + " " + Text(Top, "Background/Bottom/Text"));
            Click(Top, "Close");
            DialogBox.ShowBuyDialog("Car", "Buy for 100?", () => bought++);
            Click(Top, "Background/Bottom/ButtonBuy");

            Assert.Equal(1, bought);
            Assert.Equal(0, Shown.childCount);
        }

        [Fact]
        public void PlainMessageHasNoButtonsAndCloseCurrentClosesTheTopOne()
        {
            DialogBox.ShowOneButtonDialog("First", "under");
            DialogBox.ShowDialog("Second", "on top");
            Assert.DoesNotContain(new[] { "ButtonOk", "ButtonYes", "ButtonNo" }, b => Top.Find("Container/" + b).gameObject.activeSelf);

            DialogBox.CloseCurrentDialog();
            Assert.Equal("First", Text(Top, "Container/Tittle"));
            Assert.True(Shown.parent.gameObject.activeSelf);
            DialogBox.CloseCurrentDialog();
            Assert.False(Shown.parent.gameObject.activeSelf);
            DialogBox.CloseCurrentDialog();
        }

        [Fact]
        public void WithACanvasTheDialogsSitBehindTheLoadingMaskAndFollowLevelLoads()
        {
            var canvas = new GameObject("Canvas").AddComponent<Canvas>();
            new GameObject("Menu").transform.SetParent(canvas.transform);
            new GameObject("Loading").transform.SetParent(canvas.transform);

            DialogBox.ShowDialog("Hi", "there");
            Assert.Equal(canvas.transform, Shown.parent.parent);
            Assert.Equal(1, Shown.parent.GetSiblingIndex());

            Application.LoadLevel("CareerMenu");
            DialogBox.ShowDialog("Still", "working");
            Assert.Equal("Still", Text(Top, "Container/Tittle"));
        }
    }
}
