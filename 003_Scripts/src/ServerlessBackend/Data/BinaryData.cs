using System;

namespace ServerlessBackend.Data
{
    /// <summary>
    /// Bytes kept in the data storage (e.g. pictures).
    /// </summary>
    [Serializable]
    public class BinaryData : DataBase
    {
        public byte[] Data;

        /// <summary>
        /// Keyed by the storage id, so saving updates the item that has this id.
        /// </summary>
        public override object GetKey()
        {
            return _id;
        }
    }
}
