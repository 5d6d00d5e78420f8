/*
 * Runs HUD controls against the GameControls singleton and a stand-alone player object with
 * MobileInputGet and its cameras. ChangeCamera cycles GameProperties.CameraPosition and activates
 * only the matching camera. The HUD's throttle, steering and brake calls write into
 * GameControls.mobile. ChangeControls switches between on-screen buttons and gyro steering with
 * automatic throttle. The intro test runs a short FinishCamera fly-by, then a fade out and back
 * in, before the semaphore's first light appears.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Race
{
    public class ControlsTests : RaceTest
    {
        [Fact]
        public void TheHudButtonsSwitchCamerasAndControlsAndDriveTheInput()
        {
            var hud = RaceScene();
            var controls = GameControls.Script;
            controls.PlayerVehicle = new GameObject("Player", typeof(MobileInputGet));
            // Gives the player object the two cameras the HUD switches between; ThirdPerson comes
            // from the race scene.
            controls.FirstPerson = Game.At(controls.PlayerVehicle, "First Person Camera", typeof(Camera)).GetComponent<Camera>();
            controls.Shoulder = Game.At(controls.PlayerVehicle, "Shoulder Camera", typeof(Camera)).GetComponent<Camera>();
            var cameras = new[] { controls.FirstPerson, controls.Shoulder, controls.ThirdPerson };
            Frames(1);

            // Starting from position 0, each ChangeCamera call moves to 1, then 2, then back to 0.
            foreach (var expected in new[] { 1, 2, 0 })
            {
                hud.ChangeCamera();
                Assert.Equal(expected, (int)GameProperties.CameraPosition);
                // Only the camera at the current index is active, and it becomes ActiveCamera.
                Assert.Equal(cameras.Select((c, i) => i == expected), cameras.Select(c => c.gameObject.activeSelf));
                Assert.Same(cameras[expected], controls.ActiveCamera);
            }

            var input = controls.mobile;
            hud.SetAcceleration(0.5f);
            hud.SetSteeer(-1f);
            hud.Brake(true);
            // Throttle and steering pass straight through to the shared input.
            Assert.Equal(new[] { 0.5f, -1f, 0f }, new[] { input.accel, input.steer, input.brake });

            Assert.True(GameProperties.GUIControls);
            hud.ChangeControls();
            Assert.False(GameProperties.GUIControls);
            Assert.True(controls.PlayerVehicle.GetComponent<MobileInputGet>().useGyro);
            // Switching to gyro turns on useGyro, sets full throttle with no brake, and swaps the
            // button panel for the brake panel.
            Assert.Equal(new[] { 1f, 0f }, new[] { input.accel, input.brake });
            Assert.True(hud.BrakePanel.activeSelf && !hud.GUIControls.activeSelf);
            hud.Brake(true);
            // In gyro mode, braking cuts the throttle to 0 and sets the brake to 1.
            Assert.Equal(new[] { 0f, 1f }, new[] { input.accel, input.brake });

            hud.ChangeControls();
            Assert.True(GameProperties.GUIControls);
            Assert.False(controls.PlayerVehicle.GetComponent<MobileInputGet>().useGyro);
            // Switching back turns the gyro off, zeroes both pedals and restores the button panel.
            Assert.Equal(new[] { 0f, 0f }, new[] { input.accel, input.brake });
            Assert.True(hud.GUIControls.activeSelf && !hud.BrakePanel.activeSelf);
        }

        [Fact]
        public void TheIntroRaceFadesAfterTheFlyByThenStartsTheLights()
        {
            RaceSetUp.CurrentRace.Type = RaceSetupData.RaceType.INTRO;
            var hud = RaceScene();
            var fade = hud.transform.FindChild("FadePanel").GetComponent<Image>();
            // A transparent fade panel lets the test tell its fade-out and fade-in apart by alpha.
            fade.color = new Color(1, 1, 1, 0);
            // The fly-by clip lasts 0.05 s, so the intro ends after only a few frames.
            var intro = Put<FinishCamera>("FinishCamera", f => f.gameObject.AddComponent<Animation>().clip = new AnimationClip { name = "FlyBy", length = 0.05f });
            GameControls.Script.FirstPerson = new GameObject("Cockpit", typeof(Camera)).GetComponent<Camera>();
            GameControls.Script.Shoulder = new GameObject("Shoulder", typeof(Camera)).GetComponent<Camera>();

            typeof(Time).GetProperty("fixedTime").SetValue(null, 600f);
            // Game time runs five times faster, shortening the waits below.
            Time.timeScale = 5;
            intro.PlayAnimations();
            Assert.True(intro.IsPlaying && !fade.gameObject.activeSelf);
            Assert.True(Engine.RunUntil(() => fade.gameObject.activeSelf, 10));
            // When the fade panel first appears, it is still mostly clear, so it is fading in over
            // the intro.
            Assert.True(fade.color.a < 0.5f);
            Assert.True(Engine.RunUntil(() => fade.gameObject.activeSelf && fade.color.a >= 1, 10));
            Assert.True(Engine.RunUntil(() => !intro.gameObject.activeSelf, 10));
            // After the intro camera goes, the fade panel hides again, the first light shows white
            // and the cockpit camera is live.
            Assert.False(fade.gameObject.activeSelf);
            Assert.Equal(Color.white, hud.Semaphore.GetChild(0).GetComponent<Image>().color);
            Assert.True(GameControls.Script.FirstPerson.gameObject.activeSelf);
        }
    }
}
