// Stand-in for the framework's protobuf packers.
using Google.Protobuf;
using org.ElvoMex.Internal.Packets.Tools;

namespace org.ElvoMex.Internal.Packets.Tools
{
	public interface IPacker<T>
	{
		byte[] Pack(T message);
	}

	public interface IUnPacker<T>
	{
		T UnPack(byte[] data);
	}
}

namespace org.ElvoMex.Internal.Tools
{
	public class SimplePacker<T> : IPacker<T> where T : IMessage
	{
		public byte[] Pack(T message) => message.ToByteArray();
	}

	public class SimpleUnPacker<T> : IUnPacker<T> where T : IMessage<T>, new()
	{
		public T UnPack(byte[] data)
		{
			var message = new T();
			message.MergeFrom(data);
			return message;
		}
	}
}
