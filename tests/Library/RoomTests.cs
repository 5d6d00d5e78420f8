/*
 * Tests rooms with separate public and private property types. alice works through
 * Room<RoomPublic, RoomPrivate>, while a SecondUser bob makes raw server calls to join, leave and
 * create rooms. The first test records every room event in a list and waits with Until for the
 * expected entry after each action, because events arrive asynchronously. The second finds, joins
 * and randomly joins rooms that bob created, and the third checks that zero MaxUsers is rejected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ServerlessBackend.Rooms;
using ServerlessBackend.Search;
using Xunit;

namespace Tests.Library
{
    public class RoomTests : BackendTest
    {
        public class RoomPublic
        {
            public int Track;
            public int Laps;
        }

        public class RoomPrivate
        {
            public int Seed;
        }

        /// <summary>
        /// Builds the room JSON bob sends to CreateRoom by hand. Public properties are flat keys
        /// prefixed with the class name, and Type, Public and Private carry full type names; Track
        /// 3 and Laps 5 are what FindRooms later reads back as PublicProperties.
        /// </summary>
        static string RoomJson(string name, bool visible)
        {
            return "{\"Name\":\"" + name + "\",\"MaxUsers\":4,\"IsVisible\":" + (visible ? "true" : "false") + ",\"PublicProperties\":{" +
                "\"Type\":\"" + typeof(RoomPublic).FullName + "\",\"RoomPublic.Track\":3,\"RoomPublic.Laps\":5," +
                "\"Public\":\"" + typeof(RoomPublic).FullName + "\",\"Private\":\"" + typeof(RoomPrivate).FullName + "\"}}";
        }

        [Fact]
        public void CreateBroadcastPropertiesVisibilityAndMemberEvents()
        {
            Connect("alice");
            var room = new Room<RoomPublic, RoomPrivate>("r1", 4, true, new RoomPublic { Track = 3 });
            var log = new List<string>();
            room.OnUserJoinedRoom += (r, u) => log.Add("joined " + u);
            room.OnUserLeftRoom += (r, u) => log.Add("left " + u);
            room.OnRoomBroadcast += (r, u, data) => log.Add(u + " says " + string.Join(",", data));
            room.OnRoomPrivatePropertiesSet += (r, u, old, now) => log.Add("seed " + now.Seed);
            room.OnRoomVisibilityChanged += (r, u) => log.Add("visible " + r.IsVisible);

            // Creating the room also joins alice to it, as the next assertion checks.
            Run(room.CreateRoom());
            Assert.True(room.Joined && room.Users.Contains("alice"));

            using (var bob = new SecondUser(Server, "bob"))
            {
                // bob's raw call returns a dictionary whose Success flag reports the join.
                Assert.True((bool)bob.Call("JoinRoom", "r1")["Success"]);
                Until(() => log.Contains("joined bob"));

                // A reliable broadcast reaches alice's own handler as well as bob; bob's record of
                // it has the sender at index 1 and 0 at index 2.
                Run(room.BroadcastReliable("go", 1));
                Until(() => log.Contains("alice says go,1"));
                Until(() => bob.Broadcasts.Any(b => (int)b[2] == 0 && b[1].ToString() == "alice"));

                // This broadcast is not run through Run; its arrival is awaited only through the
                // log.
                room.BroadcastUnreliable("fast");
                Until(() => log.Contains("alice says fast"));

                Run(room.SetPrivateProperties(new RoomPrivate { Seed = 42 }));
                Until(() => log.Contains("seed 42"));
                Assert.Equal(42, room.PrivateProperties.Seed);

                // Hiding the room fires the visibility event, and the room then reports IsVisible
                // as False.
                Run(room.SetVisible(false));
                Until(() => log.Contains("visible False"));

                bob.Call("LeaveRoom", "r1");
                Until(() => log.Contains("left bob"));
                // Once bob has left, alice is the only member listed.
                Assert.Equal(new[] { "alice" }, room.Users);
            }

            Run(room.LeaveRoom());
            Assert.False(room.Joined);
        }

        [Fact]
        public void FindJoinJoinRandomAndLeave()
        {
            Connect("alice");
            using (var bob = new SecondUser(Server, "bob"))
            {
                bob.Call("CreateRoom", RoomJson("open", true));
                bob.Call("CreateRoom", RoomJson("hidden", false));
                // Both of bob's rooms have Track 3, so the single result proves that the hidden
                // room is left out of searches.
                var query = new RoomQueryBuilder<RoomPublic, RoomPrivate>().AddCriterion<int, int>(t => t.Track, SearchOp.Equals, 3);

                // An unnamed Room serves only as a handle to run FindRooms, whose matches are
                // collected in Result.
                var finder = new Room<RoomPublic, RoomPrivate>(string.Empty, -1, false, null);
                Run(finder.FindRooms(query, 0, 10));
                var found = finder.Result.Single();
                Assert.Equal("open", found.Name);
                Assert.Equal(5, found.PublicProperties.Laps);
                // The one current user is bob, who created the room.
                Assert.Equal(1, found.CurrentUsers);

                var room = new Room<RoomPublic, RoomPrivate>("open", -1, true, null);
                Run(room.JoinRoom());
                Assert.True(room.Joined);
                Assert.Equal(new[] { "alice", "bob" }, room.Users.OrderBy(u => u));
                Run(room.LeaveRoom());
                Assert.False(room.Joined);

                var random = new Room<RoomPublic, RoomPrivate>(string.Empty, -1, false, null);
                // With the same query, a random join can only land in "open", the one visible
                // match.
                Run(random.JoinRandomRoom(query));
                Assert.True(random.Joined);
                Assert.Equal("open", random.Name);
            }
        }

        [Fact]
        public void CreatingARoomWithZeroMaxUsersThrows()
        {
            Connect("alice");
            var room = new Room<RoomPublic, RoomPrivate>("r0", 0, true, new RoomPublic());
            // MoveNext runs the coroutine's first step, which is where zero MaxUsers is rejected
            // with an Exception.
            Assert.Throws<Exception>(() => room.CreateRoom().MoveNext());
        }
    }
}
