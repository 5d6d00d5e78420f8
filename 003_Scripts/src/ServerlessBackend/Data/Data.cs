/*
 * Wraps one item of type T and carries out the storage operations Save, Delete and Find as
 * coroutines run through the Client singleton. Each operation first waits for State to be Done,
 * then claims it as InProgress and starts a fresh LastOpResult, so operations on one instance
 * follow one another. Online it calls the hub method StoreData, DeleteData or FindData and waits
 * frame by frame until a callback sets State to ResponseReceived. In Mode.Offline it reads and
 * writes .json files through a Helpers.FileSystem built on T's full type name. Find replaces
 * Result with new wrappers marked Saved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BestHTTP.SignalR.Hubs;
using BestHTTP.SignalR.Messages;
using ServerlessBackend.Common;
using ServerlessBackend.Search;

namespace ServerlessBackend.Data
{
    /// <summary>
    /// An item of the data storage and the storage's operations on items of its type: online through the
    /// server, in Mode.Offline as files on the device.
    /// </summary>
    public class Data<T> where T : DataBase, new()
    {
        /// <summary>
        /// Replaced at the start of each operation; Success and Result are then filled by the
        /// offline code or by the hub callbacks.
        /// </summary>
        public OperationResult LastOpResult;

        /// <summary>
        /// Reset to an empty list at the start of each Find, so a search that fails or is never
        /// sent leaves it empty rather than holding old matches.
        /// </summary>
        public List<Data<T>> Result;

        /// <summary>
        /// Starts as Done, so the first operation does not wait; an operation moves it to
        /// InProgress, online calls to ResponseReceived, and back to Done at the end.
        /// </summary>
        public Progress State = Progress.Done;

        /// <summary>
        /// False when the item may be dropped by the server after the client's DataExpirationTime.
        /// </summary>
        public bool KeepOnExpire = true;

        public T Item { get; set; }

        /// <summary>
        /// The storage's id of the item.
        /// </summary>
        public string Id
        {
            // Null while no Item is set, so it can be read before SetItem without throwing.
            get { return Item == null ? null : Item._id; }
        }

        /// <summary>
        /// True once the item is in the storage.
        /// </summary>
        public bool Saved { get; private set; }

        /// <summary>
        /// True when the item has changes to save; Save stores only changed items.
        /// </summary>
        public bool Changed { get; set; }

        /// <summary>
        /// Each access asks Client.GetInstance(true) again instead of keeping the instance.
        /// </summary>
        private Client client
        {
            get { return Client.GetInstance(true); }
        }

        /// <summary>
        /// Sent to the hub as the data type and passed to Helpers.FileSystem offline, so moving or
        /// renaming T separates it from items stored under the old name.
        /// </summary>
        private string TypeName
        {
            get { return typeof(T).FullName; }
        }

        public T GetItem()
        {
            return Item;
        }

        /// <summary>
        /// Sets Changed so the next Save stores the item; assigning Item directly leaves Changed as
        /// it was.
        /// </summary>
        public void SetItem(T item)
        {
            Item = item;
            Changed = true;
        }

        public DataQueryBuilder<T> GetQueryBuilder()
        {
            return new DataQueryBuilder<T>();
        }

        public List<T> GetResultItems()
        {
            // Before any Find, Result is null and this gives an empty list.
            return Result == null ? new List<T>() : Result.Select(t => t.Item).ToList();
        }

        #region State

        /// <summary>
        /// Polls once per frame while another operation holds State, then claims it and records
        /// lastOp in a new OperationResult.
        /// </summary>
        private IEnumerator SetOpInProgressState(Operation lastOp)
        {
            while (State != Progress.Done)
            {
                yield return null;
            }

            State = Progress.InProgress;
            LastOpResult = new OperationResult(lastOp);
        }

        private void ResetState()
        {
            State = Progress.Done;
        }

        #endregion

        #region API methods

        /// <summary>
        /// Stores the item if it changed, updating the stored item with the same key.
        /// </summary>
        public IEnumerator Save()
        {
            yield return client.StartCoroutine(SetOpInProgressState(Operation.StoreData));

            // Nothing is sent for an unchanged item: success only reports whether it was stored
            // before, so Save on a never-saved, unchanged item fails.
            if (!Changed)
            {
                LastOpResult.Success = Saved;
            }
            else if (client.Mode == Mode.Offline)
            {
                // SaveFile sets Success and the item's _id itself.
                SaveFile();
            }
            else if (client.IsConnected)
            {
                var key = Item.GetKey();
                // The key goes as its text, or null when GetKey gives null; the item goes as JSON
                // along with KeepOnExpire and DataExpirationTime cast to long.
                client.Hub.Call("StoreData", onDataResult, onDataFailed,
                    TypeName, key == null ? null : key.ToString(), JSON.Serialize(Item), KeepOnExpire, (long)client.DataExpirationTime);

                while (State != Progress.ResponseReceived)
                    yield return null;

                // A successful store returns the item's _id in Result; copying it back lets a
                // later Delete find the item.
                if (LastOpResult.Success)
                    Item._id = LastOpResult.Result;
            }

            // Changed is tested again so the unchanged path, which only reports Saved, leaves both
            // flags alone.
            if (LastOpResult.Success && Changed)
            {
                Saved = true;
                Changed = false;
            }

            ResetState();
        }

        /// <summary>
        /// Removes the item from the storage.
        /// </summary>
        public IEnumerator Delete()
        {
            yield return client.StartCoroutine(SetOpInProgressState(Operation.DeleteData));

            if (client.Mode == Mode.Offline)
            {
                // The file named by the item's _id is deleted and success is reported without
                // checking that it existed.
                new Helpers.FileSystem(TypeName).DeleteFile(Item._id + ".json");
                LastOpResult.Success = true;
            }
            else if (client.IsConnected)
            {
                client.Hub.Call("DeleteData", onDataResult, onDataFailed, TypeName, Item._id);

                while (State != Progress.ResponseReceived)
                    yield return null;
            }

            // Only Saved is cleared; Changed keeps its value, so a following Save with no edits
            // reports failure.
            if (LastOpResult.Success)
                Saved = false;

            ResetState();
        }

        /// <summary>
        /// Finds the stored items matching the query; they go to Result.
        /// </summary>
        public IEnumerator Find(DataQueryBuilder<T> queryBuilder)
        {
            // Does not wait for a connection: online but not connected, Result just stays empty.
            return Find(queryBuilder, false);
        }

        /// <summary>
        /// Finds the stored items matching the query; they go to Result. With waitForConnection the search
        /// waits, up to the client's RequestTimeout, for the connection being made.
        /// </summary>
        public IEnumerator Find(DataQueryBuilder<T> queryBuilder, bool waitForConnection)
        {
            yield return client.StartCoroutine(SetOpInProgressState(Operation.FindData));

            Result = new List<Data<T>>();
            LastOpResult.Success = false;

            if (client.Mode == Mode.Offline)
            {
                // Offline matches are filtered, sorted and paged locally by FindFiles.
                Result = FindFiles(queryBuilder).Select(ToData).ToList();
                LastOpResult.Success = true;
            }
            else
            {
                var start = DateTime.Now;
                // Stops at whichever comes first: the wait is not asked for, the client connects,
                // or RequestTimedOut(start) turns true.
                while (waitForConnection && !client.IsConnected && !client.RequestTimedOut(start))
                    yield return null;

                if (client.IsConnected)
                {
                    var pagination = queryBuilder.Pagination;
                    // Page and PerPage go as null when no pagination is set, and the sort order
                    // goes as its int value.
                    client.Hub.Call("FindData", onDataResult, onDataFailed,
                        TypeName, queryBuilder.Serialize(), queryBuilder.SortingFilter, (int)queryBuilder.SortOrder,
                        pagination == null ? (int?)null : pagination.Page, pagination == null ? (int?)null : pagination.PerPage);

                    while (State != Progress.ResponseReceived)
                        yield return null;

                    // Success with a JSON list in Result turns into Result items; any other
                    // outcome leaves Result empty.
                    ParseFindResult();
                }
            }

            ResetState();
        }

        #endregion

        #region Offline storage

        /// <summary>
        /// Every name the store lists, plus .json, is read and deserialized as T; a missing
        /// directory gives an empty list instead of an error.
        /// </summary>
        private List<T> ReadFiles(Helpers.FileSystem files)
        {
            if (!Directory.Exists(files.GetFilePath(string.Empty)))
                return new List<T>();

            return files.GetFileNamesWithoutExt().Select(t => JSON.Deserialize<T>(files.ReadFile(t + ".json"))).ToList();
        }

        /// <summary>
        /// A stored item with an equal key lends its _id, so its file is overwritten; with no match
        /// an existing _id is kept and an empty one gets a new GUID in "N" form (32 hex digits).
        /// Example: key 7 already stored under _id "a1" makes this item take "a1" and rewrite
        /// a1.json.
        /// </summary>
        private void SaveFile()
        {
            var files = new Helpers.FileSystem(TypeName);
            var key = Item.GetKey();
            // A null key skips the lookup, so such an item is saved under its own _id and never
            // replaces another by key.
            var stored = key == null ? null : ReadFiles(files).FirstOrDefault(t => key.Equals(t.GetKey()));

            if (stored != null)
                Item._id = stored._id;
            else if (string.IsNullOrEmpty(Item._id))
                Item._id = Guid.NewGuid().ToString("N");

            files.SaveFile(Item._id + ".json", JSON.Serialize(Item));
            LastOpResult.Success = true;
            LastOpResult.Result = Item._id;
        }

        private IEnumerable<T> FindFiles(DataQueryBuilder<T> queryBuilder)
        {
            var criteria = queryBuilder.Criteria;
            // An item must match every criterion; with no criteria every stored item passes.
            IEnumerable<T> items = ReadFiles(new Helpers.FileSystem(TypeName)).Where(t => criteria.All(c => c.IsMatch(t)));

            if (!string.IsNullOrEmpty(queryBuilder.SortingFilter))
            {
                Func<T, object> sortValue = t => GetValue(t, queryBuilder.SortingFilter);
                items = queryBuilder.SortOrder == SortOrder.Ascending ? items.OrderBy(sortValue) : items.OrderByDescending(sortValue);
            }

            var pagination = queryBuilder.Pagination;
            if (pagination != null)
                items = items.Skip(pagination.Page * pagination.PerPage).Take(pagination.PerPage);

            return items;
        }

        /// <summary>
        /// The value of the field or property at the dotted path (e.g. "MyClassA.Property").
        /// </summary>
        private static object GetValue(object obj, string path)
        {
            // Walks one dotted segment at a time, trying a public instance field first and then a
            // property; a null value on the way gives null, and a segment that is neither field
            // nor property throws NullReferenceException.
            foreach (var name in path.Split('.'))
            {
                if (obj == null)
                    return null;

                var field = obj.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public);
                obj = field != null ? field.GetValue(obj) : obj.GetType().GetProperty(name).GetValue(obj, null);
            }
            return obj;
        }

        private static Data<T> ToData(T item)
        {
            // Items read back are marked Saved and left unchanged, so Save on them sends nothing
            // until SetItem is called.
            return new Data<T> { Item = item, Saved = true };
        }

        #endregion

        #region Callbacks

        /// <summary>
        /// State is set last so the waiting coroutine resumes only once Success and the serialized
        /// error are in place.
        /// </summary>
        private void onDataFailed(Hub hub, ClientMessage originalMessage, FailureMessage error)
        {
            LastOpResult.Success = false;
            LastOpResult.Result = JSON.Serialize(error);
            State = Progress.ResponseReceived;
        }

        private void onDataResult(Hub hub, ClientMessage originalMessage, ResultMessage rm)
        {
            // Logged at level 2 for every answer, before it is checked.
            client.Log("op executed: " + LastOpResult.LastOp, 2);

            // A null message counts as failure with Result left as it was.
            if (rm == null)
            {
                LastOpResult.Success = false;
                State = Progress.ResponseReceived;
                return;
            }

            var result = rm.ReturnValue as Dictionary<string, object>;

            // ReturnValue is read as a dictionary with Success and Result; Result is kept, as
            // text, only on success and cleared otherwise.
            var success = bool.Parse(result["Success"].ToString());
            LastOpResult.Success = success;
            LastOpResult.Result = null;

            if (success)
                LastOpResult.Result = result["Result"] == null ? null : result["Result"].ToString();

            State = Progress.ResponseReceived;
        }

        private void ParseFindResult()
        {
            // Cleared again so only this response's matches remain.
            Result = new List<Data<T>>();

            // A failed call or an empty Result text leaves Result empty.
            if (!LastOpResult.Success || string.IsNullOrEmpty(LastOpResult.Result))
                return;

            try
            {
                Result = JSON.Deserialize<List<T>>(LastOpResult.Result).Select(ToData).ToList();
            }
            catch (Exception e)
            {
                // Unparsable JSON leaves Result empty, marks the operation failed and logs the
                // exception at level 0.
                LastOpResult.Success = false;
                client.Log("Failed to parse data from the find function", 0);
                client.Log(e, 0);
            }
        }

        #endregion
    }
}
