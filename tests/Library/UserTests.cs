/*
 * Walks alice's own User<Props> through the user API alongside a second user, bob. It covers
 * setting nested properties, counting users, looking users up by id and searching by property,
 * exchanging messages in both directions and changing alice's user id. Every step reuses the same
 * object, whose Result and LastOpResult hold the outcome of the most recent call.
 */
using System.Collections.Generic;
using System.Linq;
using ServerlessBackend.Search;
using ServerlessBackend.Users;
using Xunit;

namespace Tests.Library
{
    public class UserTests : BackendTest
    {
        public class Props
        {
            public string Name;
            public int Level;
            public Kart Ride;
        }

        public class Kart
        {
            public int Speed;
        }

        [Fact]
        public void PropertiesCountInfoSearchMessagesAndUserId()
        {
            Connect("alice");
            var user = Client.GetOwnUser<Props>();
            var received = new List<string>();
            user.OnUserMessage += (sender, data) => received.Add(sender + ":" + string.Join(",", data));

            using (var bob = new SecondUser(Server, "bob"))
            {
                // bob's properties are sent as flat "Props.Field" keys with Type naming the class;
                // his Level 7 is what the search below finds.
                bob.Call("SetUserProperties", "{\"Type\":\"" + typeof(Props).FullName + "\",\"Props.Name\":\"bob\",\"Props.Level\":7}");
                Run(user.SetProperties(new Props { Name = "alice", Level = 2, Ride = new Kart { Speed = 9 } }));
                Assert.True(user.LastOpResult.Success);
                Run(user.GetUsersInfo(new[] { "alice" }));
                // The nested Kart comes back intact, so its Speed of 9 survives the round trip.
                Assert.Equal(9, user.Result.Single().Properties.Ride.Speed);

                Run(user.GetUsersCount());
                // The count comes back as text in LastOpResult.Result: alice and bob make "2".
                Assert.Equal("2", user.LastOpResult.Result);

                Run(user.GetUsersInfo(new[] { "bob", "nobody" }));
                // Unknown ids are simply left out, so only bob is returned.
                Assert.Equal("bob", user.Result.Single().Properties.Name);

                // Level at least 5 matches bob at 7 but not alice at 2.
                Run(user.GetAllUsers(new UserQueryBuilder<Props>().AddCriterion<int, int>(t => t.Level, SearchOp.GreaterOrEqual, 5)));
                Assert.Equal(7, user.Result.Single().Properties.Level);

                bob.Call("SendMessage", new List<string> { "alice" }, new List<object> { "hi", 3 });
                Until(() => received.Count == 1);
                Assert.Equal("bob:hi,3", received[0]);

                Run(user.SendMessage(new[] { "bob" }, "yo"));
                Until(() => bob.Messages.Count == 1);
                // bob records the message as a compact JSON array holding "alice" and "bob"
                // followed by the data list.
                Assert.Equal("[\"alice\",\"bob\",[\"yo\"]]", bob.Messages.Single().ToString(Newtonsoft.Json.Formatting.None));

                Run(user.SetUserId("alice2"));
                Assert.Equal("alice2", Client.UserId);
                // The server then holds exactly one user under the new id.
                Assert.Equal(1, UsersOnServer(u => u.UserId == "alice2"));
            }
        }
    }
}
