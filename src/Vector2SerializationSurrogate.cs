/*
 * Lets formatters that accept surrogates store a Vector2 as two named floats, x and y.
 */
using System.Runtime.Serialization;
using UnityEngine;

internal sealed class Vector2SerializationSurrogate : ISerializationSurrogate
{
	public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
	{
		Vector2 vector = (Vector2)obj;
		info.AddValue("x", vector.x);
		info.AddValue("y", vector.y);
	}

	public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
	{
		// Fills a copy of the unboxed struct, so the result is in the returned value; the keys
		// must match those written in GetObjectData.
		Vector2 vector = (Vector2)obj;
		vector.x = (float)info.GetValue("x", typeof(float));
		vector.y = (float)info.GetValue("y", typeof(float));
		return vector;
	}
}
