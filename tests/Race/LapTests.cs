/*
 * Checks LapCounter through checkpoint passes. Checkpoints passed in order make laps and sectors,
 * and lap times feed LastLapTime, BestTime and the HUD's best-lap text. The final lap finishes the
 * race for the player. Positions rank by checkpoints passed, with ties broken by place on the
 * track. SimulateFinish turns those places into finishing positions and times, and VehicleFinish
 * with DNF removes a car from the ranking.
 */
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
            // Starts the light sequence and steps time until GamePlay reports the race running.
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
            // Passing checkpoint 1 before 0 does not start a lap; the lap begins only on
            // checkpoint 0.
            Assert.Equal(0, LapCounter.GetCurrentLap(player));
            Pass(player, track, 0);
            Assert.Equal(1, LapCounter.GetCurrentLap(player));
            Assert.Equal("A", hud.CurrentSector.text);
            Pass(player, track, 0);
            Pass(player, track, 2);
            Pass(player, track, 1);
            Assert.Equal("B", hud.CurrentSector.text);
            // No lap has been timed yet, so LastLapTime stays 0.
            Assert.Equal(0f, you.LastLapTime);

            // Sleeps of 40, 0 and 80 ms make the second lap the shortest of the three.
            float[] waits = { 40, 0, 80 };
            float lapStart = 0f;
            var laps = new float[3];
            for (int lap = 0; lap < 3; lap++)
            {
                Thread.Sleep((int)waits[lap]);
                Frames(2);
                // The first timed lap already has checkpoint 1 from the passes above.
                if (lap > 0) Pass(player, track, 1);
                Pass(player, track, 2);
                Pass(player, track, 0);
                laps[lap] = GamePlay.RaceTime - lapStart;
                lapStart = GamePlay.RaceTime;
                Assert.Equal(laps[lap], you.LastLapTime);
                // Each pass of checkpoint 0 closes a lap, timed from the previous close, and
                // raises Laps by one.
                Assert.Equal(lap + 2, you.Laps);
            }
            Assert.True(laps[1] < laps[0] && laps[1] < laps[2]);
            Assert.Equal(laps[1], you.BestTime);
            var best = System.TimeSpan.FromSeconds(laps[1]);
            // The best lap is shown as minutes, seconds and milliseconds.
            Assert.Equal(string.Format("BEST LAP: {0:00}:{1:00}.{2:000}", best.Minutes, best.Seconds, best.Milliseconds), hud.BestTime.text);

            Assert.True(GamePlay.FinishedRace);
            Assert.Equal(0, you.Position);
            Assert.Equal(GamePlay.RaceTime, you.TottalTime);
            foreach (var cp in new[] { 1, 2, 0 }) Pass(player, track, cp);
            // Laps are still counted after the finish: one more circuit makes 4.
            Assert.Equal(4, you.Laps);

            foreach (var cp in new[] { 0, 1, 2, 0, 1, 2, 0, 1, 2, 0 }) Pass(other, track, cp);
            Assert.Equal(1, rival.Position);
            // The rival finishes in second place, and unlike a timed-out online car, it stays
            // active.
            Assert.True(other.activeSelf);
        }

        [Fact]
        public void PositionsCountCheckpointsThenDistanceSimulatedFinishFollowsThemAndDNFCarsDropOut()
        {
            var track = Track(3, 4);
            var drivers = new[] { Racer("Ann"), Racer("You", true), Racer("Cid"), Racer("Dan") };
            RaceSetUp.CurrentRace.Drivers.AddRange(drivers);
            var cars = new[] { 110, 95, 60, 40 }.Select((z, i) => Car(drivers[i].Name, new Vector3(0, 0, z))).ToArray();
            LapCounter.Initalize(cars, drivers, track.Checkpoints);
            // Ann passes 2 checkpoints, You and Cid 1 each, and Dan 3.
            foreach (var (car, cp) in new[] { 0, 1, 2, 3, 0, 3, 3 }.Zip(new[] { 0, 0, 0, 0, 1, 1, 2 }))
                LapCounter.CheckpointReached(cars[car], track.Checkpoints[cp]);

            // Dan leads with 3 and Ann follows with 2. You and Cid are tied, and You at z 95 ranks
            // above Cid at z 60. Positions here count from 1.
            Assert.Equal(new[] { 2, 3, 4, 1 }, cars.Select(LapCounter.GetPosition));
            Assert.Equal(new[] { "DAN", "ANN", "YOU", "CID" }, LapCounter.GetDriverNamesByPositions());

            LapCounter.SimulateFinish(0);
            // With argument 0, You gets position 0 and the others follow in running order: Dan 1,
            // Ann 2, Cid 3. Their total times rise in that same order.
            Assert.Equal(new[] { 2, 0, 3, 1 }, drivers.Select(d => d.Position));
            Assert.True(drivers[3].TottalTime < drivers[0].TottalTime && drivers[0].TottalTime < drivers[2].TottalTime);

            LapCounter.VehicleFinish(cars[3], true);
            Assert.True(drivers[3].Dnf && !cars[3].activeSelf);
            // The DNF car is deactivated, and each car behind it moves up one place.
            Assert.Equal(new[] { 1, 2, 3 }, cars.Take(3).Select(LapCounter.GetPosition));
        }
    }
}
