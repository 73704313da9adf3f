using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace GiraffeUtilities
{
	//One value to and from its own byte[], as the IByteable data holds them.
	public static class ByteConverter
	{
		public static byte[] ToBytes(object value)
		{
			MemoryStream stream = new MemoryStream();
			new BinaryFormatter().Serialize(stream, value);
			return stream.ToArray();
		}

		public static object FromBytes(byte[] data)
		{
			return new BinaryFormatter().Deserialize(new MemoryStream(data));
		}
	}
}
