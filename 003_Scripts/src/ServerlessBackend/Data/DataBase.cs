using System;

namespace ServerlessBackend.Data
{
    /// <summary>
    /// Base of the classes kept in the data storage.
    /// </summary>
    [Serializable]
    public abstract class DataBase
    {
        /// <summary>
        /// The storage's id of the item, set when it is saved.
        /// </summary>
        public string _id;

        /// <summary>
        /// The key that identifies the item: saving an item with the key of a stored one updates it.
        /// </summary>
        public abstract object GetKey();
    }
}
