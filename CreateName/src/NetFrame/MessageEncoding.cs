/*
 * Turns a SocketModel into one length-prefixed frame and back. Encode writes the header fields,
 * then the message as its type name plus JSON, and then patches in the leading length. Read takes
 * one frame off a stream through ReadFully before Decode rebuilds the model. Decode resolves type
 * names only against the protocol assembly and the core library, and it rejects any type that is
 * outside the protocol assembly unless it is a primitive or string.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace NetFrame.auto
{
    /// <summary>
    /// 长度前缀的消息编解码: [int 长度][byte type][int area][int command][string 类型名][string JSON]
    /// BinaryFormatter 在 net10 中已不可用, 消息体以类型名加 JSON 传输, 空消息类型名为空
    /// </summary>
    public static class MessageEncoding
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        static readonly Assembly Protocol = typeof(GameProtocol.dto.AccountInfoDTO).Assembly;

        public static byte[] Encode(SocketModel model)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms, Encoding.UTF8);
            // Placeholder for the length, overwritten once the full size is known.
            bw.Write(0);
            bw.Write(model.type);
            bw.Write(model.area);
            bw.Write(model.command);
            if (model.message == null)
            {
                bw.Write(string.Empty);
                bw.Write(string.Empty);
            }
            else
            {
                Type t = model.message.GetType();
                // BinaryWriter.Write(string) puts the text's 7-bit-encoded byte length in front of
                // it, which ReadString uses to read it back.
                bw.Write(t.FullName + ", " + t.Assembly.GetName().Name);
                bw.Write(JsonSerializer.Serialize(model.message, t, options));
            }
            bw.Flush();
            byte[] data = ms.ToArray();
            // The prefix counts only the bytes after itself, so a 30-byte frame stores 26.
            // BitConverter uses the machine's byte order, so both ends need the same one.
            BitConverter.GetBytes(data.Length - 4).CopyTo(data, 0);
            return data;
        }

        public static SocketModel Decode(byte[] body)
        {
            BinaryReader br = new BinaryReader(new MemoryStream(body), Encoding.UTF8);
            SocketModel model = new SocketModel();
            model.type = br.ReadByte();
            model.area = br.ReadInt32();
            model.command = br.ReadInt32();
            string typeName = br.ReadString();
            string json = br.ReadString();
            if (typeName != string.Empty)
            {
                // 类型名来自网络: 只认协议库中的类型和基本类型 (int, bool, string ...)
                Type t = Type.GetType(typeName, name => name.Name == Protocol.GetName().Name ? Protocol : typeof(string).Assembly, null, true);
                if (t.Assembly != Protocol && !t.IsPrimitive && t != typeof(string))
                {
                    throw new InvalidDataException("不是协议中的消息类型: " + typeName);
                }
                model.message = JsonSerializer.Deserialize(json, t, options);
            }
            return model;
        }

        /// <summary>
        /// 从流中读出一条消息, 流结束时返回 null
        /// </summary>
        public static SocketModel Read(Stream stream)
        {
            byte[] head = ReadFully(stream, 4);
            if (head == null)
            {
                return null;
            }
            byte[] body = ReadFully(stream, BitConverter.ToInt32(head, 0));
            return body == null ? null : Decode(body);
        }

        static byte[] ReadFully(Stream stream, int length)
        {
            byte[] buffer = new byte[length];
            int read = 0;
            while (read < length)
            {
                int n = stream.Read(buffer, read, length - read);
                // Read returning 0 means the stream has ended. A frame cut short counts as end of
                // stream and gives null.
                if (n <= 0)
                {
                    return null;
                }
                read += n;
            }
            return buffer;
        }
    }
}
