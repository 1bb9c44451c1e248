using System;
using System.IO;
using System.Linq;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;

/// <summary>
/// 深拷贝
/// </summary>
public static class ObjectCopier
{
    /// <summary>
    /// Perform a deep Copy of the object.
    /// </summary>
    /// <typeparam name="T">The type of object being copied.</typeparam>
    /// <param name="source">The object instance to copy.</param>
    /// <returns>The copied object.</returns>
    public static T DeepClone<T>(this T source)
    {
        if (!typeof(T).IsSerializable)
        {
            throw new ArgumentException("The type must be serializable.", "source");
        }

        // Don't serialize a null object, simply return the default for that object
        if (object.ReferenceEquals(source, null))
            return default(T);

        IFormatter formatter = new BinaryFormatter();

        //由于Vector2结构体中识别Vector2(1.0f, 1.0f)==Vector2.one,会导致拖拷贝失败，因此自定义二进制序列化proxy，对Vector2,Vector3,Color进行proxy
        SurrogateSelector surrogateSelector = new SurrogateSelector();
        Vector2SerializationSurrogate v2ss = new Vector2SerializationSurrogate();
        surrogateSelector.AddSurrogate(typeof(Vector2), new StreamingContext(StreamingContextStates.All), v2ss);

        Vector3SerializationSurrogate v3ss = new Vector3SerializationSurrogate();
        surrogateSelector.AddSurrogate(typeof(Vector3), new StreamingContext(StreamingContextStates.All), v3ss);

        ColorSerializationSurrogate csd = new ColorSerializationSurrogate();
        surrogateSelector.AddSurrogate(typeof(Color), new StreamingContext(StreamingContextStates.All), csd);

        formatter.SurrogateSelector = surrogateSelector;

        Stream stream = new MemoryStream();
        using (stream)
        {
            formatter.Serialize(stream, source);
            stream.Seek(0, SeekOrigin.Begin);
            return (T)formatter.Deserialize(stream);
        }
    }
}
