/*
 * Static facade that keeps the current multiplayer session settings and one lazily created
 * SessionManager. Most public methods call Initialise first, which builds the manager with a start
 * callback that turns the server's race data into a RaceSetupData, stores it in
 * RaceSetUp.CurrentRace and loads that track's scene. The settings (Region, Division, Tracks,
 * laps, players, penalties) are filled by SetCreateGame or by a join, then read by the create
 * methods, so one of those must run before CreatePublicGame or CreatePrivateGame. ResetState
 * disposes and drops the manager, so the next call starts a fresh one.
 */
using System;
using System.Collections.Generic;
using Networking;
using Networking.Models;
using System.Linq;

public static class Session
{
    private static SessionManager manager;
    private static Action<List<PlayerResult>, bool> resultsCallback;
    private static Action<StartGameModel> startGameCallback;
    public static bool Admin { get; private set; }
    public static int Region { get; private set; }
    public static int Division { get; private set; }
    public static int NumberOfPlayers { get; set; }
    public static int NumberOfLaps { get; set; }
    public static bool Penalties { get; set; }
    public static List<int> Tracks { get; private set; }
    /// <summary>
    /// True only while a manager exists; ResetState makes it false again.
    /// </summary>
    private static bool isInitalised { get { return manager != null; } }
    public static void SendData(params float[] data)
    {
        Initialise();
        manager.SendData(data);
    }

    public static void Add(string id, IDataReceiver multyplayerControler)
    {
        Initialise();

        manager.AddDataReceiver(id, multyplayerControler);
    }

    public static void UserReady(Action ready, Action<object> onAllPlayersFinished)
    {
        Initialise();
        // The wrapper logs allRacesFinished and forwards only the result list to the caller.
        manager.UserReady(ready, delegate(List<PlayerResult> list, bool allRacesFinished)
        {
            UnityEngine.Debug.Log("all players finished, allRacesFinished: " + allRacesFinished);
            if (onAllPlayersFinished != null)
                onAllPlayersFinished(list);
        });
    }

    public static void CreatePublicGame(Action<bool> onCreate)
    {
        Initialise();
        var tracks = new List<RaceTrack>();
        // Tracks holds ints set by SetCreateGame or a join; each is cast to a RaceTrack for the
        // request.
        foreach (var track in Tracks)
        {
            tracks.Add((RaceTrack)track);
        }
        var sessionData = new CreateGameModel
        {
            Division = Division,
            Region = Region,
            Tracks = tracks,
            NumberOfLaps = NumberOfLaps,
            NumberOfPlayers = NumberOfPlayers,
            Penalties = Penalties,
            SessionType = SessionType.Public
        };

        manager.CreatePublicGame(sessionData, onCreate);
    }

    public static void JoinPublicGame(int region, int division, int track, Action<bool> onJoined)
    {

        // Tries to join first; if that fails, it creates a public game on the requested track with
        // fixed defaults of 3 laps, penalties on and 16 players, and onJoined then reports the
        // create result.
        JoinPublicOrLiveEventGame(region, division, track, SessionType.Public, joined =>
        {
            if (joined)
            {
                onJoined(true);
            }
            else
            {
                Division = division;
                Region = region;
                Tracks = new List<int>() { track };
                NumberOfLaps = 3;
                Penalties = true;
                NumberOfPlayers = 16;
                CreatePublicGame(onJoined);
            }
        });
    }

    public static void CreateLiveEventGame(LiveEvent model, Action<bool> onCreate)
    {
        Initialise();


        // Copies the live event's id into its session model so the created session carries that
        // id.
        model.SessionModel.SessionId = model._id;
        manager.CreatePublicGame(model.SessionModel, onCreate);
    }

    public static void JoinLiveEventGame(LiveEvent model, Action<bool> onJoined)
    {
        // Only the first track of the live event is used for matching, so the model's track list
        // must not be empty.
        JoinPublicOrLiveEventGame(model.SessionModel.Region, model.SessionModel.Division,
            (int)model.SessionModel.Tracks.First(), SessionType.LiveEvent, onJoined);
    }

    public static bool IsLiveEvent()
    {
        // Does not call Initialise, so a manager must already exist from an earlier session call.
        return manager.IsLiveEvent();
    }

    private static void JoinPublicOrLiveEventGame(int region, int division, int track, SessionType type, Action<bool> onJoined)
    {
        Initialise();

        // A joiner is never admin, and the requested values are kept even if the server returns no
        // game model.
        Admin = false;
        Region = region;
        Division = division;
        Tracks = new List<int> { track };

        var joinData = new JoinGameModel
        {
            Region = region,
            Division = division,
            Track = (RaceTrack)track,
            SessionType = type
        };

        manager.JoinPublicGame(joinData, joined =>
        {
            if (joined)
            {
                // On success, local settings are replaced by the server's game model when one
                // exists, with its tracks cast back to ints.
                CreateGameModel data = manager.GetCreateGameModel();
                if (data != null)
                {
                    UnityEngine.Debug.Log(ServerlessBackend.JSON.Serialize(data));

                    Region = data.Region;
                    Division = data.Division;
                    NumberOfPlayers = data.NumberOfPlayers;
                    NumberOfLaps = data.NumberOfLaps;
                    Penalties = data.Penalties;

                    Tracks = data.Tracks.Select(t => (int)t).ToList();
                }
            }
            onJoined(joined);
        });
    }

    public static void CreatePrivateGame(List<string> userIds, Action<bool> onCreate)
    {
        Initialise();

        var tracks = new List<RaceTrack>();
        foreach (var track in Tracks)
        {
            tracks.Add((RaceTrack)track);
        }
        var sessionData = new CreateGameModel
        {
            Division = Division,
            Region = Region,
            Tracks = tracks,
            NumberOfLaps = 3,
            NumberOfPlayers = 8,
            SessionType = SessionType.Private,
        };

        manager.CreatePrivateGame(sessionData, userIds, onCreate);
    }

    public static void JoinPrivateGame(int gameId, Action<bool> onJoined)
    {
        // Any existing manager is disposed first, so a private join always runs on a new
        // SessionManager.
        if (isInitalised)
        {
            ResetState();
        }
        Initialise();

        var joinData = new JoinGameModel
        {
            SessionType = SessionType.Private,
            GameId = gameId
        };

        // Private joins share the public join request, told apart by SessionType and GameId.
        manager.JoinPublicGame(joinData, onJoined);
    }

    public static void SetCreateGame(int region, int division, int selectedTrack)
    {
        // Marks this client as the game's creator.
        Admin = true;
        Region = region;
        Division = division;
        Tracks = new List<int> { selectedTrack };
    }

    public static void SetCallbacks(Action<List<PlayerStatus>> listener, Action<int> timeListener)
    {
        Initialise();
        manager.SetCallbacks(listener, timeListener);
    }

    public static void FinishRace(float time)
    {
        Initialise();
        manager.FinishedRace(time);
    }

    public static List<RaceTrack> GetRemainingRaces()
    {
        Initialise();

        var tracks = manager.GetRemainingRaceTracks();
        // A null result is returned unchanged, while an empty list means no races are left, so the
        // session is torn down before returning.
        if (tracks != null && tracks.Count == 0)
        {
            ResetState();
        }
        return tracks;
    }

    public static void SetVehicle(VehicleSerializableData vehicle)
    {
        Initialise();
        manager.SetPlayerVehicle(vehicle);
    }

    public static string GetLiveEventId()
    {
        // Returns null without creating a manager when none exists.
        string liveEventId = null;
        if (isInitalised)
            liveEventId = manager.GetLiveEventId();
        return liveEventId;
    }

    public static void CancelSearch()
    {
        Initialise();
        manager.CancelJoining();
    }

    private static void Initialise()
    {
        if (!isInitalised)
        {
            // The callback runs when the manager delivers start data; each racer becomes a driver
            // entry, then the scene loads through a Menu if one is in the scene, else directly.
            manager = new SessionManager(data =>
            {
                var setup = new RaceSetupData();
                setup.Type = RaceSetupData.RaceType.MULTYPLAYER;
                setup.NumberOfLaps = data.NumberOfLaps;
                setup.Track = data.Track;
                foreach (var racer in data.Racers)
                {
                    setup.Drivers.Add(new RaceSetupData.RacerData(racer.Vehicle, racer.IsPlayer, racer.Name, racer.Team,
                        racer.Nationality, racer.UserId));
                }
                RaceSetUp.CurrentRace = setup;
                if (UnityEngine.Object.FindObjectOfType<Menu>() != null)
                    UnityEngine.Object.FindObjectOfType<Menu>().LoadLevel(TrackData.Script.GetSceneName(setup.Track));
                else
                    UnityEngine.Application.LoadLevel(TrackData.Script.GetSceneName(setup.Track));
            });
        }
    }

    public static void ResetState()
    {
        if (isInitalised)
        {
            UnityEngine.Debug.LogWarning("Reset state called!");
            // The manager is disposed before its reference is cleared, so isInitalised turns
            // false.
            manager.Dispose();
            manager = null;
        }
    }

}
