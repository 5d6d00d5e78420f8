using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Tests.Race
{
    public class LapTests : RaceTest
    {
        static void StartRace()
        {
            GamePlay.StartRace();
            while (!GamePlay.StartedRace) TimePasses();
        }

        [Fact]
        public void CheckpointsInOrderMakeLapsAndTheLastLapFinishes()
        {
            var track = Track(3, 2);
            var hud = Hud();
            RaceSetUp.CurrentRace.NumberOfLaps = 3;
            var you = Racer("You", true);
            var rival = Racer("Rival");
            RaceSetUp.CurrentRace.Drivers.AddRange(new[] { you, rival });
            var player = Car("Player", track.GetStartingPosition(0).position);
            var other = Car("Rival", track.GetStartingPosition(1).position);
            SetUp(track, hud, player, other);
            StartRace();

            Pass(player, track, 1);
            Assert.Equal(0, LapCounter.GetCurrentLap(player));
            Pass(player, track, 0);
            Assert.Equal(1, LapCounter.GetCurrentLap(player));
            Assert.Equal("A", hud.CurrentSector.text);
            Pass(player, track, 0);
            Pass(player, track, 2);
            Pass(player, track, 1);
            Assert.Equal("B", hud.CurrentSector.text);
            Assert.Equal(0f, you.LastLapTime);

            float[] waits = { 40, 0, 80 };
            float lapStart = 0f;
            var laps = new float[3];
            for (int lap = 0; lap < 3; lap++)
            {
                Thread.Sleep((int)waits[lap]);
                Frames(2);
                if (lap > 0) Pass(player, track, 1);
                Pass(player, track, 2);
                Pass(player, track, 0);
                laps[lap] = GamePlay.RaceTime - lapStart;
                lapStart = GamePlay.RaceTime;
                Assert.Equal(laps[lap], you.LastLapTime);
                Assert.Equal(lap + 2, you.Laps);
            }
            Assert.True(laps[1] < laps[0] && laps[1] < laps[2]);
            Assert.Equal(laps[1], you.BestTime);
            var best = System.TimeSpan.FromSeconds(laps[1]);
            Assert.Equal(string.Format("BEST LAP: {0:00}:{1:00}.{2:000}", best.Minutes, best.Seconds, best.Milliseconds), hud.BestTime.text);

            Assert.True(GamePlay.FinishedRace);
            Assert.Equal(0, you.Position);
            Assert.Equal(GamePlay.RaceTime, you.TottalTime);
            foreach (var cp in new[] { 1, 2, 0 }) Pass(player, track, cp);
            Assert.Equal(4, you.Laps);

            foreach (var cp in new[] { 0, 1, 2, 0, 1, 2, 0, 1, 2, 0 }) Pass(other, track, cp);
            Assert.Equal(1, rival.Position);
            Assert.True(other.activeSelf);
        }

        [Fact]
        public void PositionsCountCheckpointsThenDistanceAndLeaveOutDNFCars()
        {
            var track = Track(3, 4);
            var names = new[] { "Ann", "Bob", "Cid", "Dan" };
            RaceSetUp.CurrentRace.Drivers.AddRange(names.Select(n => Racer(n)));
            var cars = new[] { Car("Ann", new Vector3(0, 0, 110)), Car("Bob", new Vector3(0, 0, 95)), Car("Cid", new Vector3(0, 0, 60)), Car("Dan", new Vector3(0, 0, 40)) };
            LapCounter.Initalize(cars, RaceSetUp.CurrentRace.Drivers.ToArray(), track.Checkpoints);
            foreach (var car in cars) LapCounter.CheckpointReached(car, track.Checkpoints[0]);
            LapCounter.CheckpointReached(cars[0], track.Checkpoints[1]);
            LapCounter.CheckpointReached(cars[3], track.Checkpoints[1]);
            LapCounter.CheckpointReached(cars[3], track.Checkpoints[2]);

            Assert.Equal(new[] { 2, 3, 4, 1 }, cars.Select(LapCounter.GetPosition));
            Assert.Equal(new[] { "DAN", "ANN", "BOB", "CID" }, LapCounter.GetDriverNamesByPositions());

            LapCounter.VehicleFinish(cars[3], true);
            Assert.True(RaceSetUp.CurrentRace.Drivers[3].Dnf);
            Assert.False(cars[3].activeSelf);
            Assert.Equal(new[] { 1, 2, 3 }, cars.Take(3).Select(LapCounter.GetPosition));
        }

        [Fact]
        public void SimulatedFinishPlacesTheCarsStillRunningAndTheChosenPlayerPosition()
        {
            var track = Track(3, 4);
            RaceSetUp.CurrentRace.NumberOfLaps = 1;
            var drivers = new[] { Racer("Ann"), Racer("You", true), Racer("Bob"), Racer("Cid") };
            RaceSetUp.CurrentRace.Drivers.AddRange(drivers);
            var cars = new[] { Car("Ann", new Vector3(0, 0, 10)), Car("Player", new Vector3(0, 0, 5)), Car("Bob", new Vector3(0, 0, 150)), Car("Cid", new Vector3(0, 0, 30)) };
            LapCounter.Initalize(cars, drivers, track.Checkpoints);
            foreach (var car in cars) LapCounter.CheckpointReached(car, track.Checkpoints[0]);
            LapCounter.CheckpointReached(cars[2], track.Checkpoints[1]);
            foreach (var cp in new[] { 1, 2, 0 }) LapCounter.CheckpointReached(cars[0], track.Checkpoints[cp]);
            Assert.Equal(0, drivers[0].Position);

            LapCounter.SimulateFinish(0);
            Assert.Equal(new[] { 1, 0, 2, 3 }, drivers.Select(d => d.Position));
            var byPlace = drivers.Where(d => !d.Player).OrderBy(d => d.Position).Select(d => d.TottalTime).ToArray();
            Assert.True(byPlace[0] < byPlace[1] && byPlace[1] < byPlace[2]);
        }
    }
}
