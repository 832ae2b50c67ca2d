// Part of the TrueSync replacement: one player's input for one tick (key to int, FP, bool or string),
// written to and read from bytes in a fixed order so that every machine decodes the same values.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace TrueSync
{
    internal class InputData
    {
        private const byte IntTag = 0;
        private const byte FPTag = 1;
        private const byte BoolTag = 2;
        private const byte StringTag = 3;

        private readonly SortedDictionary<byte, object> values = new SortedDictionary<byte, object>();

        public void Set(byte key, object value)
        {
            values[key] = value;
        }

        public T Get<T>(byte key, T missing)
        {
            return values.TryGetValue(key, out object value) && value is T typed ? typed : missing;
        }

        public byte[] ToBytes()
        {
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8))
            {
                writer.Write(values.Count);
                foreach (KeyValuePair<byte, object> pair in values)
                {
                    writer.Write(pair.Key);
                    switch (pair.Value)
                    {
                        case int number:
                            writer.Write(IntTag);
                            writer.Write(number);
                            break;
                        case FP fixedPoint:
                            writer.Write(FPTag);
                            writer.Write(fixedPoint.RawValue);
                            break;
                        case bool flag:
                            writer.Write(BoolTag);
                            writer.Write(flag);
                            break;
                        default:
                            writer.Write(StringTag);
                            writer.Write((string)pair.Value ?? string.Empty);
                            break;
                    }
                }

                writer.Flush();
                return stream.ToArray();
            }
        }

        public static InputData FromBytes(byte[] bytes)
        {
            InputData data = new InputData();
            using (BinaryReader reader = new BinaryReader(new MemoryStream(bytes), Encoding.UTF8))
            {
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    byte key = reader.ReadByte();
                    byte tag = reader.ReadByte();
                    switch (tag)
                    {
                        case IntTag:
                            data.values[key] = reader.ReadInt32();
                            break;
                        case FPTag:
                            data.values[key] = FP.FromRaw(reader.ReadInt64());
                            break;
                        case BoolTag:
                            data.values[key] = reader.ReadBoolean();
                            break;
                        default:
                            data.values[key] = reader.ReadString();
                            break;
                    }
                }
            }

            return data;
        }
    }
}
