/*
 * Pack builds a message as one byte array and Write sends it; Read takes one message off a stream
 * and returns its code and a new VarStore. WriteVar and ReadVar must stay in step: each written
 * tag is followed by exactly the bytes its case in ReadVar consumes. A VAR_TYPE handled in only
 * one of them leaves every later value in the message misread. The code and values go through
 * BinaryWriter and BinaryReader, which use little-endian order, and strings are UTF-8 with
 * BinaryWriter's own length prefix.
 */
using System;
using System.IO;
using System.Text;
using Civilization.Core.Var;
using SysUtils;

namespace ClientNet
{
    /// <summary>
    /// The framing of the game socket: each message is a 4-byte little-endian length of what
    /// follows, a 4-byte message code, then the body, a VarStore written as its value count and
    /// each value as its VAR_TYPE tag and its data. Values that cannot cross the wire (objects,
    /// engine objects, delegates) are written as VAR_TYPE_NONE.
    /// </summary>
    public static class NetMessage
    {
        /// <summary>
        /// A length above this is taken for a broken stream and the connection is dropped.
        /// </summary>
        public const int MAX_BODY_LENGTH = 16 * 1024 * 1024;

        /// <summary>
        /// Writes a zero placeholder for the length, then the code and the body, and finally
        /// patches the first four bytes with the total size minus four. For example, an empty store
        /// gives 12 bytes: a length of 8, the code, and a count of 0.
        /// </summary>
        public static byte[] Pack(int code, VarStore args)
        {
            MemoryStream body = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(body, Encoding.UTF8);
            writer.Write(0);
            writer.Write(code);
            WriteVarStore(writer, args);
            writer.Flush();
            byte[] data = body.ToArray();
            BitConverter.TryWriteBytes(new Span<byte>(data, 0, 4), data.Length - 4);
            return data;
        }

        /// <summary>
        /// Flushes after each message so it is not left waiting in a buffering stream.
        /// </summary>
        public static void Write(Stream stream, int code, VarStore args)
        {
            byte[] data = Pack(code, args);
            stream.Write(data, 0, data.Length);
            stream.Flush();
        }

        /// <summary>
        /// Reads one message; returns null at the end of the stream.
        /// </summary>
        public static VarStore Read(Stream stream, out int code)
        {
            code = 0;
            byte[] head = new byte[4];
            if (!ReadFully(stream, head, 4))
                return null;
            int length = BitConverter.ToInt32(head, 0);
            // The length covers the code and the body, so a value below 4 leaves no room for the
            // code; an empty store yields 8. A value above 16 MiB throws instead of allocating.
            if (length < 4 || length > MAX_BODY_LENGTH)
                throw new InvalidDataException("bad message length " + length);
            byte[] data = new byte[length];
            // A stream that ends inside a body is treated like a clean end and returns null.
            if (!ReadFully(stream, data, length))
                return null;
            // The body is read from its own buffer, so a value that runs past the length throws
            // EndOfStreamException instead of reading into the next message.
            BinaryReader reader = new BinaryReader(new MemoryStream(data), Encoding.UTF8);
            code = reader.ReadInt32();
            return ReadVarStore(reader);
        }

        /// <summary>
        /// Stream.Read may return fewer bytes than asked, so this loops until count bytes are in. A
        /// read of 0 means the stream ended, and the partial data is given up.
        /// </summary>
        private static bool ReadFully(Stream stream, byte[] buffer, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                    return false;
                read += n;
            }
            return true;
        }

        public static void WriteVarStore(BinaryWriter writer, VarStore args)
        {
            // A null store is written as a count of 0, which is how requests without arguments go
            // out.
            int count = args == null ? 0 : args.GetCount();
            writer.Write(count);
            for (int i = 0; i < count; i++)
            {
                WriteVar(writer, args.GetVar(i));
            }
        }

        public static void WriteVar(BinaryWriter writer, IVar var)
        {
            VAR_TYPE type = var.GetVarType();
            switch (type)
            {
                case VAR_TYPE.VAR_TYPE_BOOL:
                    writer.Write((byte)type);
                    writer.Write(var.GetBool());
                    break;
                case VAR_TYPE.VAR_TYPE_BYTE:
                    writer.Write((byte)type);
                    writer.Write(var.GetByte());
                    break;
                case VAR_TYPE.VAR_TYPE_SHORT:
                    writer.Write((byte)type);
                    writer.Write(var.GetShort());
                    break;
                case VAR_TYPE.VAR_TYPE_INT:
                    writer.Write((byte)type);
                    writer.Write(var.GetInt());
                    break;
                case VAR_TYPE.VAR_TYPE_INT64:
                    writer.Write((byte)type);
                    writer.Write(var.GetInt64());
                    break;
                case VAR_TYPE.VAR_TYPE_FLOAT:
                    writer.Write((byte)type);
                    writer.Write(var.GetFloat());
                    break;
                case VAR_TYPE.VAR_TYPE_DOUBLE:
                    writer.Write((byte)type);
                    writer.Write(var.GetDouble());
                    break;
                case VAR_TYPE.VAR_TYPE_STRING:
                case VAR_TYPE.VAR_TYPE_WIDESTR:
                    writer.Write((byte)type);
                    // Both string kinds share one encoding; only the tag tells ReadVar whether to
                    // add a string or a wide string.
                    writer.Write(var.GetString());
                    break;
                case VAR_TYPE.VAR_TYPE_UNITYID:
                    {
                        UniqueID id = var.GetUniqueID();
                        writer.Write((byte)type);
                        // Ident first, then serial, the order in which ReadVar reads them back.
                        writer.Write(id.nIdent);
                        writer.Write(id.nSerial);
                    }
                    break;
                case VAR_TYPE.VAR_TYPE_BYTES:
                    {
                        // A null byte array goes out with length 0 and comes back as an empty
                        // array, not as null.
                        byte[] bytes = var.GetBytes() ?? new byte[0];
                        writer.Write((byte)type);
                        // The byte length is written first because the bytes themselves carry no
                        // end marker.
                        writer.Write(bytes.Length);
                        writer.Write(bytes);
                    }
                    break;
                case VAR_TYPE.VAR_TYPE_VECTOR3:
                    {
                        UnityEngine.Vector3 v = var.GetVector3();
                        writer.Write((byte)type);
                        writer.Write(v.x);
                        writer.Write(v.y);
                        writer.Write(v.z);
                    }
                    break;
                default:
                    // Only the tag is written, with no data, so the value count still matches and
                    // ReadVar turns the entry into a null value.
                    writer.Write((byte)VAR_TYPE.VAR_TYPE_NONE);
                    break;
            }
        }

        public static VarStore ReadVarStore(BinaryReader reader)
        {
            VarStore args = VarStore.CreateVarStore();
            // Each pass consumes one tagged value; a count larger than the body can hold ends in
            // EndOfStreamException from the reader.
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                ReadVar(reader, args);
            }
            return args;
        }

        /// <summary>
        /// Reads one value and adds it to args.
        /// </summary>
        public static void ReadVar(BinaryReader reader, VarStore args)
        {
            // The tag is one byte, matching the (byte) cast in WriteVar.
            VAR_TYPE type = (VAR_TYPE)reader.ReadByte();
            switch (type)
            {
                case VAR_TYPE.VAR_TYPE_BOOL: args.AddBool(reader.ReadBoolean()); break;
                case VAR_TYPE.VAR_TYPE_BYTE: args.AddByte(reader.ReadByte()); break;
                case VAR_TYPE.VAR_TYPE_SHORT: args.AddShort(reader.ReadInt16()); break;
                case VAR_TYPE.VAR_TYPE_INT: args.AddInt(reader.ReadInt32()); break;
                case VAR_TYPE.VAR_TYPE_INT64: args.AddInt64(reader.ReadInt64()); break;
                case VAR_TYPE.VAR_TYPE_FLOAT: args.AddFloat(reader.ReadSingle()); break;
                case VAR_TYPE.VAR_TYPE_DOUBLE: args.AddDouble(reader.ReadDouble()); break;
                case VAR_TYPE.VAR_TYPE_STRING: args.AddString(reader.ReadString()); break;
                case VAR_TYPE.VAR_TYPE_WIDESTR: args.AddWideStr(reader.ReadString()); break;
                case VAR_TYPE.VAR_TYPE_UNITYID:
                    {
                        uint ident = reader.ReadUInt32();
                        uint serial = reader.ReadUInt32();
                        args.AddUniqueID(new UniqueID(ident, serial));
                    }
                    break;
                case VAR_TYPE.VAR_TYPE_BYTES:
                    {
                        int length = reader.ReadInt32();
                        args.AddBytes(reader.ReadBytes(length));
                    }
                    break;
                case VAR_TYPE.VAR_TYPE_VECTOR3:
                    {
                        float x = reader.ReadSingle();
                        float y = reader.ReadSingle();
                        float z = reader.ReadSingle();
                        args.AddVector3(new UnityEngine.Vector3(x, y, z));
                    }
                    break;
                default:
                    // VAR_TYPE_NONE, and any tag without a case, reads no data and adds a null
                    // entry, which keeps the store's count equal to the count that was sent.
                    args.AddVar(null);
                    break;
            }
        }
    }
}
