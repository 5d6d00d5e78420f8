/*
 * Tests the DialogBox helpers: one- and two-button dialogs, the buy dialog, a plain dialog, and
 * closing the top one of a stack. Each action appends to a string or increments a counter, so the
 * test can check which actions ran and in what order. Shown() is the container that dialogs go
 * under, and its parent is hidden once no dialog is left.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Game;

namespace Tests.Screens
{
    public class DialogTests : ScreenTest
    {
        [Fact]
        public void OneAndTwoButtonDialogsRunTheirActionsAndCloseWithoutACanvas()
        {
            string ran = "";
            DialogBox.ShowOneButtonDialog("Notice", "Saved", () => ran += "ok ", "GO");
            Assert.Equal("Notice Saved GO", Text(LastDialog().gameObject, "Container/Tittle") + " " + LastMessage() + " " + Text(LastDialog().gameObject, "Container/ButtonOk/Text"));
            // A one-button dialog hides Yes and No.
            Assert.False(LastDialog().Find("Container/ButtonYes").gameObject.activeSelf || LastDialog().Find("Container/ButtonNo").gameObject.activeSelf);
            Assert.True(LastDialog().gameObject.activeInHierarchy);
            Press();
            Assert.Equal(0, Shown().childCount);
            Assert.False(Shown().parent.gameObject.activeSelf);

            DialogBox.ShowTwoButtonDialog("Quit", "Sure?", () => ran += "yes ", () => ran += "no ", "Y", "N");
            Assert.Equal("Y N", Text(LastDialog().gameObject, "Container/ButtonYes/Text") + " " + Text(LastDialog().gameObject, "Container/ButtonNo/Text"));
            Assert.False(LastDialog().Find("Container/ButtonOk").gameObject.activeSelf);
            Press("ButtonYes");
            // This time no labels are given, and only the action that runs is checked.
            DialogBox.ShowTwoButtonDialog("Quit", "Sure?", () => ran += "yes ", () => ran += "no ");
            Press("ButtonNo");

            // Each press ran only its own action, once, in order.
            Assert.Equal("ok yes no ", ran);
            Assert.Equal(0, Shown().childCount);
        }

        [Fact]
        public void BuyDialogPlainMessageAndClosingTheTopOne()
        {
            int bought = 0;
            DialogBox.ShowBuyDialog("Car", "Buy for 100?", () => bought++);
            Assert.Equal("Car Buy for 100?", Text(LastDialog().gameObject, "Background/Top/Text") + " " + Text(LastDialog().gameObject, "Background/Bottom/Text"));
            // Closing with Close does not run the buy action; only ButtonBuy does, so bought ends
            // at 1.
            LastDialog().Find("Close").GetComponent<Button>().onClick.Invoke();
            DialogBox.ShowBuyDialog("Car", "Buy for 100?", () => bought++);
            LastDialog().Find("Background/Bottom/ButtonBuy").GetComponent<Button>().onClick.Invoke();
            Assert.Equal(1, bought);
            Assert.Equal(0, Shown().childCount);

            DialogBox.ShowOneButtonDialog("First", "under");
            // ShowDialog shows no buttons and stacks on top of the first; closing it brings back
            // "under" and keeps the canvas on until the last dialog is closed.
            DialogBox.ShowDialog("Second", "on top");
            Assert.DoesNotContain(new[] { "ButtonOk", "ButtonYes", "ButtonNo" }, b => LastDialog().Find("Container/" + b).gameObject.activeSelf);
            DialogBox.CloseCurrentDialog();
            Assert.Equal("under", LastMessage());
            Assert.True(Shown().parent.gameObject.activeSelf);
            DialogBox.CloseCurrentDialog();
            Assert.False(Shown().parent.gameObject.activeSelf);
        }
    }
}
