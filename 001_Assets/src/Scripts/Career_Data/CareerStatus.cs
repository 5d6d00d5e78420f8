/*
 * Holds a list of racers, each pairing a race-setup racer with an integer points value.
 */
using System.Collections.Generic;

public class CareerStatus
{
    public List<RacerData> Racers;

    public CareerStatus()
    {
        this.Racers = new List<RacerData>();
    }

    public class RacerData
    {
        public RaceSetupData.RacerData Racer;
        public int Points;
    }
}
