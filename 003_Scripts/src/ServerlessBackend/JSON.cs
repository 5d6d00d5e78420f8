namespace ServerlessBackend
{
    public class JSON
    {
        /// <summary>
        /// Converter used to serialize and deserialize json objects
        /// </summary>
        static IJson converter = null;

        /// <summary>
        /// Gets the converter
        /// </summary>
        static IJson Converter
        {
            get
            {
                // Every Serialize and Deserialize call throws until SetJsonConverter has been
                // given a converter.
                if (converter == null)
                    throw new System.Exception("Json converter not set. Use ServerlessBackend.JSON.SetJsonConverter method");
                return converter;
            }
        }
        
        /// <summary>
        /// Serializes the object to json
        /// </summary>
        /// <param name="obj"> Object to seriliaze</param>
        /// <returns> Returns the serialized object</returns>
        public static string Serialize(object obj)
        {
            return Converter.Serialize(obj);
        }

        /// <summary>
        /// Deserializes the given string to the given object type
        /// </summary>
        /// <typeparam name="T"> The type of the object to deserialize the given string to</typeparam>
        /// <param name="json"> The json string</param>
        /// <returns></returns>
        public static T Deserialize<T>(string json)
        {
            return Converter.Deserialize<T>(json);
        }

        /// <summary>
        /// Sets the json converter
        /// </summary>
        /// <param name="converter"> The converter</param>
        public static void SetJsonConverter(IJson converter)
        {
            // Replaces the one converter used by all callers. Passing null makes later calls throw
            // again.
            JSON.converter = converter;
        }
    }
}
