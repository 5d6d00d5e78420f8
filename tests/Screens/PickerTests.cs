/*
 * Feeds PickerEventListener the string messages a native picker sends and records each static
 * event it raises in order. This checks how every payload is split: the rotation prefix on images,
 * the fields of one contact, and lists of contacts that include a repeated name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ImageAndVideoPicker;
using UnityEngine;
using Xunit;

namespace Tests.Screens
{
    public class PickerTests : ScreenTest
    {
        [Fact]
        public void NativeCallbacksRaiseTheirEventsWithParsedValues()
        {
            // The folder name contains a space, so the path has to come through the message
            // unchanged.
            var file = Path.Combine(Application.persistentDataPath, "my pictures", "driver.png");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, new Texture2D(5, 3).EncodeToPNG());
            var listener = new GameObject("PickerEventListener").AddComponent<PickerEventListener>();
            var seen = new List<string>();
            Texture2D loaded = null;
            PickerEventListener.onImageSelect += (path, rotation) => seen.Add("select " + path + " " + rotation);
            PickerEventListener.onImageLoad += (path, texture, rotation) => { loaded = texture; seen.Add("load " + rotation); };
            PickerEventListener.onVideoSelect += path => seen.Add("video " + path);
            PickerEventListener.onContactSelect += (name, numbers, emails) => seen.Add(name + " " + string.Join(",", numbers) + " " + string.Join(",", emails));
            PickerEventListener.onAllContact += (names, numbers, emails) =>
                seen.Add(string.Join(",", names) + " " + string.Join(",", numbers["Bob"]) + " " + string.Join(",", emails["Ann"]));
            PickerEventListener.onCancel += () => seen.Add("cancel");
            PickerEventListener.onError += err => seen.Add("error " + err);

            // The text before # is a rotation code. Here 3 is reported as RIGHT in both the select
            // and the load event.
            listener.SendMessage("OnImageSuccess", "3#" + file);
            // The image loads over several frames, so the test waits until the texture arrives.
            Assert.True(Engine.RunUntil(() => loaded != null, 5));
            listener.SendMessage("OnVideoSuccess", "/videos/v.mp4");
            listener.SendMessage("OnContactSuccess", "Ann~1;2~a@x;b@x");
            // Contacts are separated by ^, the name, numbers and emails fields by ~, and a
            // contact's own numbers by ;. So Bob's numbers are 2,3 and Ann's email is a@x.
            listener.SendMessage("OnAllContactSuccess", "Ann^Bob~1^2;3~a@x^b@x");
            // With Bob listed twice, the names keep both entries, while Bob's numbers 2 and 3 are
            // gathered under the one key as 2,3.
            listener.SendMessage("OnAllContactSuccess", "Ann^Bob^Bob~1^2^3~a@x^b@x^c@x");
            listener.SendMessage("OnCancel", "");
            listener.SendMessage("OnError", "denied");

            Assert.Equal(new[] { "select " + file + " RIGHT", "load RIGHT", "video /videos/v.mp4", "Ann 1,2 a@x,b@x",
                "Ann,Bob 2,3 a@x", "Ann,Bob,Bob 2,3 a@x", "cancel", "error denied" }, seen);
            // The loaded texture keeps the 5 by 3 size of the PNG written above.
            Assert.Equal(5, loaded.width);
            Assert.Equal(3, loaded.height);
        }
    }
}
