namespace GiraffeUtilities
{
	//Something whose state can be kept as bytes and loaded back.
	public interface IByteable
	{
		byte[][] GetData();
		void Load(byte[][] data);
	}
}
