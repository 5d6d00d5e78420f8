using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public static class ObjectCopier
{
    /// <summary>
    /// Perform a deep copy of the object via serialization.
    /// </summary>
    /// <typeparam name="T">The type of object being copied.</typeparam>
    /// <param name="source">The object instance to copy.</param>
    /// <returns>A deep copy of the object.</returns>
    public static T Clone<T>(T source)
    {
        // This checks only T's own Serializable flag. A field of a non-serializable type makes
        // Serialize throw instead.
        if (!typeof(T).IsSerializable)
            throw new ArgumentException("The type must be serializable.", "source");

        // Don't serialize a null object, simply return the default for that object
        if (Object.ReferenceEquals(source, null)) return default(T);
        
        IFormatter formatter = new BinaryFormatter();
        Stream stream = new MemoryStream();
        using (stream)
        {
            formatter.Serialize(stream, source);
            // Rewinds to the start so Deserialize reads back everything written. The stream is
            // disposed once the copy is returned.
            stream.Seek(0, SeekOrigin.Begin);
            return (T)formatter.Deserialize(stream);
        }
    }
}
