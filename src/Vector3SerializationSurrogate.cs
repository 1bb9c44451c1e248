/*
 * Lets formatters that accept surrogates store a Vector3 as three named floats, x, y and z.
 */
using System.Runtime.Serialization;
using UnityEngine;

internal sealed class Vector3SerializationSurrogate : ISerializationSurrogate
{
	public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
	{
		Vector3 vector = (Vector3)obj;
		info.AddValue("x", vector.x);
		info.AddValue("y", vector.y);
		info.AddValue("z", vector.z);
	}

	public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
	{
		// Fills a copy of the unboxed struct, so the result is in the returned value and not in
		// obj; the keys must match GetObjectData.
		Vector3 vector = (Vector3)obj;
		vector.x = (float)info.GetValue("x", typeof(float));
		vector.y = (float)info.GetValue("y", typeof(float));
		vector.z = (float)info.GetValue("z", typeof(float));
		return vector;
	}
}
