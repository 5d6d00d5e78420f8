/*
 * Saves and looks up release notes through the backend's Data wrapper, with results delivered
 * asynchronously. Each method builds its own Data<ReleaseNote> and hands Coroutiner.RunCoroutine a
 * connection wait followed by a save or search. A completion action then reads the wrapper's state
 * and calls the callback, so callers must use results inside it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ServerlessBackend;
using ServerlessBackend.Data;
using ServerlessBackend.Search;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Networking
{
    public static class ReleaseNotesManager
    {
        public static void CreateNew(ReleaseNote note, Action<bool> callback)
        {
            var data = new Data<ReleaseNote>();
            data.SetItem(note);
            Coroutiner.RunCoroutine(
                new IEnumerator[]
                {
                    ConnectionManager.WaitUntilConnected(), data.Save()
                },
                () => callback(data.Saved && !data.Changed));
        }

        public static void GetAllReleaseNotes(Action<List<ReleaseNote>> callback)
        {
            var data = new Data<ReleaseNote>();
            // No criteria are added, so the search is unfiltered.
            var query = data.GetQueryBuilder();
            Coroutiner.RunCoroutine(
                new IEnumerator[]
                {
                    ConnectionManager.WaitUntilConnected(), data.Find(query, true)
                },
                () =>
                {
                    var results = data.GetResultItems();
                    callback(results);
                }
            );
        }

        public static void GetReleaseNote(string id, Action<ReleaseNote> callback)
        {
            var data = new Data<ReleaseNote>();
            var query = data.GetQueryBuilder();
            // Matches on the backend _id field.
            query.AddCriterion(t => t._id, SearchOp.Equals, id);
            Coroutiner.RunCoroutine(
                new IEnumerator[]
                {
                    ConnectionManager.WaitUntilConnected(), data.Find(query, true)
                },
                () =>
                {
                    var results = data.GetResultItems();
                    // Passes null when nothing matched.
                    callback(results.FirstOrDefault());
                }
            );
        }
    }

    public class ReleaseNote : DataBase
    {
        public string ID { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }

        /// <summary>
        /// The key comes from the ID property, not from _id.
        /// </summary>
        public override object GetKey()
        {
            return ID;
        }
    }
}
