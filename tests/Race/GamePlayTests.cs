/*
 * Exercises the race flow in GamePlay with the RaceTest helpers. Starting the race lights one lamp
 * per TimePasses step, then starts the race clock, the lap timer and the AI cars. An exit marks
 * the player DNF, and NewRace clears the flags and the time. The online test shows the first
 * finisher starting a timeout that finishes everyone else. The last test runs
 * VehicleAnimator.FixedUpdate by hand.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Race
{
    public class GamePlayTests : RaceTest
    {
        [Fact]
        public void StartingRunsTheLightsThenTheClockLapTimersAndAICars()
        {
            var track = Track(3, 2);
            var hud = Hud();
            var player = Car("Player", track.GetStartingPosition(0).position);
            var ai = Object.Instantiate(Resources.Load<AIVehicle>("AIVehicles/F1 Dallara 2015"), track.GetStartingPosition(1).position, Quaternion.identity);
            RaceSetUp.CurrentRace.Drivers.AddRange(new[] { Racer("You", true), Racer("Bot") });
            SetUp(track, hud, player, ai.gameObject);
            // Reads the AI speed before the start to compare against the boost given at the start.
            float topSpeed = ai.Speed;

            GamePlay.StartRace();
            // A second StartRace call does not restart the sequence, so the lights still advance
            // one per step.
            GamePlay.StartRace();
            for (int light = 0; light < 5; light++)
            {
                Assert.Equal(Color.white, hud.Semaphore.GetChild(light).GetComponent<Image>().color);
                // Only the lamps up to the current one are white, and until the last step the race
                // is not started and its time stays 0.
                Assert.NotEqual(Color.white, hud.Semaphore.GetChild(light + 1).GetComponent<Image>().color);
                Assert.False(GamePlay.StartedRace);
                Assert.Equal(0f, GamePlay.RaceTime);
                TimePasses();
            }

            Assert.True(GamePlay.StartedRace);
            Assert.False(hud.Semaphore.gameObject.activeSelf);
            Assert.False(hud.StartTouch.activeSelf);
            Assert.True(ai.GetComponent<NavMeshAgent>().enabled && ai.GetComponent<AIAnimator>().enabled);
            Assert.Equal(track.Checkpoints[1].transform.position, ai.GetComponent<NavMeshAgent>().path.corners.Last());
            // At the start the AI car heads for checkpoint 1 and its Speed is multiplied by 1.28.
            Assert.Equal(topSpeed * 1.28f, ai.Speed, 3);
            Frames(5);
            Assert.True(ai.GetComponent<NavMeshAgent>().speed > 0f);
            Assert.True(GamePlay.RaceTime > 0f);
            // The player's lap time follows the race clock from the start.
            Assert.Equal(GamePlay.RaceTime, LapCounter.GetLapTime(player));

            var agent = ai.GetComponent<NavMeshAgent>();
            agent.destination = ai.transform.position + new Vector3(5, 0, 0);
            agent.speed = ai.Speed * 0.1f - 0.1f;
            Game.Call(ai.GetComponent<AIAnimator>(), "FixedUpdate");
            // FixedUpdate raises an agent speed below a tenth of Speed up to that tenth. With a
            // Speed of 50, a speed of 4.9 becomes 5.
            Assert.Equal(ai.Speed * 0.1f, agent.speed, 3);

            hud.Exit_Click();
            Assert.True(GamePlay.FinishedRace);
            Assert.True(RaceSetUp.CurrentRace.Drivers[0].Dnf);
            // Quitting marks the player DNF and places them last: the bot is 0 and the player 1.
            Assert.Equal(new[] { 1, 0 }, RaceSetUp.CurrentRace.Drivers.Select(d => d.Position));

            GamePlay.NewRace();
            Assert.False(GamePlay.StartedRace || GamePlay.FinishedRace);
            Assert.Equal(0f, GamePlay.RaceTime);
        }

        [Fact]
        public void OnlineTheFirstFinishStartsTheTimeOutThatFinishesTheLastCars()
        {
            var track = Track(3, 3);
            var hud = Hud();
            RaceSetUp.CurrentRace.Type = RaceSetupData.RaceType.MULTYPLAYER;
            RaceSetUp.CurrentRace.NumberOfLaps = 1;
            RaceSetUp.CurrentRace.Drivers.AddRange(new[] { Racer("Fast"), Racer("You", true), Racer("Slow") });
            var cars = new[] { Car("Fast", new Vector3(0, 0, 150)), Car("Player", new Vector3(0, 0, 50)), Car("Slow", new Vector3(0, 0, 20)) };
            SetUp(track, hud, cars);

            // Every car passes checkpoint 0; only the fast car then goes on to cross checkpoint 0
            // again and finish its single lap.
            foreach (var car in cars) Pass(car, track, 0);
            foreach (var cp in new[] { 1, 2, 0 }) Pass(cars[0], track, cp);
            Assert.Equal(0, RaceSetUp.CurrentRace.Drivers[0].Position);
            Frames(2);
            Assert.False(GamePlay.FinishedRace);
            // For two frames the race goes on, and the player's position stays -1, not yet given.
            Assert.Equal(-1, RaceSetUp.CurrentRace.Drivers[1].Position);

            TimePasses();
            Assert.True(GamePlay.FinishedRace);
            // Once the timeout runs out, the race finishes and the remaining cars get places 1 and
            // 2 in track order. The last car is deactivated while the player's stays.
            Assert.Equal(new[] { 1, 2 }, RaceSetUp.CurrentRace.Drivers.Skip(1).Select(d => d.Position));
            Assert.False(cars[2].activeSelf);
            Assert.True(cars[1].activeSelf);
        }

        [Fact]
        public void TheWheelsSteerFromTheirLastAngleAndRollBackwardsWhenReversing()
        {
            var car = new GameObject("Car", typeof(Rigidbody));
            var wheels = car.AddComponent<VehicleAnimator>();
            wheels.Wheels = new[] { Game.At(car, "Wheel").transform };
            wheels.SteerWheels = new[] { Game.At(car, "SteerWheel").transform };
            wheels.steerSpeed = 40;
            car.GetComponent<Rigidbody>().angularVelocity = new Vector3(0, 0.5f, 0);
            car.transform.eulerAngles = new Vector3(10, 0, 0);
            // Each step moves the car further along -z while it spins at 0.5 rad/s. The steer
            // angle starts from its last value, so it rises from 40° to 65° rather than starting
            // over.
            foreach (var (step, angle) in new[] { (1, 40), (2, 65) })
            {
                car.transform.position = new Vector3(0.1f * step, 0, -step);
                Game.Call(wheels, "FixedUpdate");
                Assert.True(wheels.SteerWheels[0].localEulerAngles == new Vector3(0, angle, 0), wheels.SteerWheels[0].localEulerAngles.ToString());
            }
            // Moving backwards rolls the wheel to a negative pitch, shown as 300° to 359°.
            Assert.InRange(wheels.Wheels[0].localEulerAngles.x, 300f, 359f);
        }
    }
}
