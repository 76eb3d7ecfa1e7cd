// Stand-in for H.Formatters (the serializers H.Pipes uses): turns a message into bytes and back.
using System.IO;

namespace H.Formatters
{
    /// <summary>Turns pipe messages into bytes and back.</summary>
    public interface IFormatter
    {
        byte[] Serialize(object obj);

        T Deserialize<T>(byte[] bytes);
    }

    /// <summary>Formatter backed by the .NET Framework binary formatter; callers may set its Binder.</summary>
    public class BinaryFormatter : IFormatter
    {
        public System.Runtime.Serialization.Formatters.Binary.BinaryFormatter InternalFormatter { get; } =
            new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

        public byte[] Serialize(object obj)
        {
            if (obj == null)
            {
                return new byte[0];
            }

            using (var stream = new MemoryStream())
            {
                InternalFormatter.Serialize(stream, obj);
                return stream.ToArray();
            }
        }

        public T Deserialize<T>(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
            {
                return default;
            }

            using (var stream = new MemoryStream(bytes))
            {
                return (T)InternalFormatter.Deserialize(stream);
            }
        }
    }
}
