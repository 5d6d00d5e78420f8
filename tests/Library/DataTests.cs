/*
 * Tests the generic Data<Score> store end to end: it saves records keyed by player, queries them
 * with criteria, sorting and pagination built through DataQueryBuilder, and deletes one. The same
 * scenario runs once online after Connect and once in offline mode, where the server must end with
 * no users and no data. Save, Find and Players each drive the coroutine to completion with Run and
 * assert success before returning, so later steps see the finished state. Further tests start a
 * connection without waiting for it before a Find, and check that a criterion on a computed
 * expression is rejected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ServerlessBackend;
using ServerlessBackend.Data;
using ServerlessBackend.Search;
using Xunit;

namespace Tests.Library
{
    public class Score : DataBase
    {
        public string Player;
        public int Points;
        public string Region;

        /// <summary>
        /// Keying on the player name makes a second save for the same player reuse that record,
        /// which SaveFindAndDelete checks through equal ids.
        /// </summary>
        public override object GetKey()
        {
            return Player;
        }
    }

    public class DataTests : BackendTest
    {
        Data<Score> Save(string player, int points, string region)
        {
            var data = new Data<Score>();
            data.SetItem(new Score { Player = player, Points = points, Region = region });
            Run(data.Save());
            // A successful save must leave the wrapper marked Saved, not Changed, and holding an
            // Id; if any of these is false the test stops here.
            Assert.True(data.LastOpResult.Success && data.Saved && !data.Changed && data.Id != null);
            return data;
        }

        Data<Score> Find(Func<DataQueryBuilder<Score>, DataQueryBuilder<Score>> query)
        {
            var data = new Data<Score>();
            Run(data.Find(query(data.GetQueryBuilder())));
            Assert.True(data.LastOpResult.Success);
            return data;
        }

        string Players(Func<DataQueryBuilder<Score>, DataQueryBuilder<Score>> query)
        {
            // Joins the found names with commas in result order, so a sorted query can be compared
            // as one string such as "bob,cid".
            return string.Join(",", Find(query).GetResultItems().Select(t => t.Player));
        }

        void SaveFindAndDelete()
        {
            Save("ann", 10, "eu");
            var bob = Save("bob", 20, "us");
            Save("cid", 30, "eu");
            // This replaces bob's 20 points with 25, leaving ann 10 eu, bob 25 us and cid 30 eu
            // for the queries below.
            var bobAgain = Save("bob", 25, "us");

            Assert.Equal(bob.Id, bobAgain.Id);
            Assert.Equal(25, Find(q => q.AddCriterion(t => t.Player, SearchOp.Equals, "bob")).GetResultItems().Single().Points);
            // Points above 10 leaves bob 25 and cid 30, and ascending order gives "bob,cid".
            Assert.Equal("bob,cid", Players(q => q.AddCriterion(t => t.Points, SearchOp.GreaterThan, 10).AddSorting(t => t.Points, SortOrder.Ascending)));
            // Points up to 25 leaves ann 10 and bob 25, and descending order puts bob first.
            Assert.Equal("bob,ann", Players(q => q.AddCriterion(t => t.Points, SearchOp.LessOrEqual, 25).AddSorting(t => t.Points, SortOrder.Descending)));
            Assert.Equal("bob", Players(q => q.AddCriterionIn(t => t.Region, new[] { "us", "asia" })));
            Assert.Equal("cid,ann", Players(q => q.AddCriterionNotIn(t => t.Region, new[] { "us" }).AddSorting(t => t.Player, SortOrder.Descending)));
            // Sorted ascending the records are ann, bob, cid; Pagination(1, 2) yields only cid,
            // the third record, which matches page index 1 with two records per page.
            Assert.Equal("cid", Players(q => q.AddSorting(t => t.Points, SortOrder.Ascending).AddPagination(new Pagination(1, 2))));

            // Not bob and under 30 points leaves only ann; Result gives a per-record Data wrapper,
            // so Delete acts on that record alone.
            var ann = Find(q => q.AddCriterion(t => t.Player, SearchOp.NotEqual, "bob").AddCriterion(t => t.Points, SearchOp.LessThan, 30)).Result.Single();
            Run(ann.Delete());
            Assert.True(ann.LastOpResult.Success);
            Assert.Equal("bob,cid", Players(q => q.AddSorting(t => t.Player, SortOrder.Ascending)));
        }

        [Fact]
        public void SavesFindsAndDeletesOnline()
        {
            Connect("alice");
            SaveFindAndDelete();
        }

        [Fact]
        public void SavesFindsAndDeletesOfflineInLocalFiles()
        {
            Client.Mode = Mode.Offline;
            SaveFindAndDelete();
            // Offline saves go to local files, so the server must hold neither a user nor any data
            // afterwards.
            Assert.Equal(0, UsersOnServer(u => true));
            lock (Server.World.Lock)
                Assert.Empty(Server.World.Data);
        }

        [Fact]
        public void FindWaitsForTheConnectionBeingMade()
        {
            // bob stores an ann record directly on the server before alice connects, so the Find
            // below has something to return.
            using (var bob = new SecondUser(Server, "bob"))
                bob.Call("StoreData", typeof(Score).FullName, "ann", "{\"Player\":\"ann\"}", true, 0L);
            Client.UserId = "alice";

            // The connection is started but not run to completion, so the Find below is issued
            // while alice is still connecting.
            Coroutiner.RunCoroutine(Client.Connect("alice", null, null));
            var data = new Data<Score>();
            Run(data.Find(data.GetQueryBuilder(), true));

            Assert.Equal("ann", data.GetResultItems().Single().Player);
        }

        [Fact]
        public void CriterionOnAFieldTheTypeDoesNotHaveThrows()
        {
            var query = new Data<Score>().GetQueryBuilder();
            // The selector is a method call rather than a plain field, and the builder throws a
            // UnityException for it.
            Assert.Throws<UnityEngine.UnityException>(() => query.AddCriterion(t => t.Region.ToUpper(), SearchOp.Equals, "EU"));
        }
    }
}
