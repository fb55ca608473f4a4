// Stand-in for UnitySerializer (whydoidoit's UnitySerializer plug-in, namespace Serialization): a binary round
// trip of an object graph. Each value is written with its type's name, then its content: primitives, strings
// and enums as such; arrays, lists and dictionaries by their items; other classes and structs by all their
// instance fields, public and private. Engine objects (which can't leave the process) and delegates are
// written as null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Serialization
{
    public static class UnitySerializer
    {
        public static byte[] Serialize(object item)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                BinaryWriter writer = new BinaryWriter(stream);
                Write(writer, item);
                writer.Flush();
                return stream.ToArray();
            }
        }

        public static object Deserialize(byte[] data)
        {
            using (MemoryStream stream = new MemoryStream(data))
            {
                return Read(new BinaryReader(stream));
            }
        }

        private static void Write(BinaryWriter writer, object value)
        {
            if (value == null || value is UnityEngine.Object || value is Delegate)
            {
                writer.Write(string.Empty);
                return;
            }

            Type type = value.GetType();
            writer.Write(type.AssemblyQualifiedName);

            if (type.IsEnum)
            {
                writer.Write(Convert.ToInt64(value));
                return;
            }

            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: writer.Write((bool)value); return;
                case TypeCode.Char: writer.Write((char)value); return;
                case TypeCode.SByte: writer.Write((sbyte)value); return;
                case TypeCode.Byte: writer.Write((byte)value); return;
                case TypeCode.Int16: writer.Write((short)value); return;
                case TypeCode.UInt16: writer.Write((ushort)value); return;
                case TypeCode.Int32: writer.Write((int)value); return;
                case TypeCode.UInt32: writer.Write((uint)value); return;
                case TypeCode.Int64: writer.Write((long)value); return;
                case TypeCode.UInt64: writer.Write((ulong)value); return;
                case TypeCode.Single: writer.Write((float)value); return;
                case TypeCode.Double: writer.Write((double)value); return;
                case TypeCode.Decimal: writer.Write((decimal)value); return;
                case TypeCode.String: writer.Write((string)value); return;
            }

            if (value is IDictionary)
            {
                IDictionary dictionary = (IDictionary)value;
                writer.Write(dictionary.Count);
                foreach (DictionaryEntry entry in dictionary)
                {
                    Write(writer, entry.Key);
                    Write(writer, entry.Value);
                }
                return;
            }

            if (value is IList)
            {
                IList list = (IList)value;
                writer.Write(list.Count);
                foreach (object item in list)
                {
                    Write(writer, item);
                }
                return;
            }

            // Each object is written by value, with no record of what was already written. An
            // object reached twice therefore reads back as two separate copies, whereas the
            // plug-in tracks references and restores shared ones.
            foreach (FieldInfo field in Fields(type))
            {
                Write(writer, field.GetValue(value));
            }
        }

        private static object Read(BinaryReader reader)
        {
            string typeName = reader.ReadString();
            if (typeName.Length == 0)
            {
                return null;
            }

            Type type = Type.GetType(typeName, true);

            if (type.IsEnum)
            {
                return Enum.ToObject(type, reader.ReadInt64());
            }

            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: return reader.ReadBoolean();
                case TypeCode.Char: return reader.ReadChar();
                case TypeCode.SByte: return reader.ReadSByte();
                case TypeCode.Byte: return reader.ReadByte();
                case TypeCode.Int16: return reader.ReadInt16();
                case TypeCode.UInt16: return reader.ReadUInt16();
                case TypeCode.Int32: return reader.ReadInt32();
                case TypeCode.UInt32: return reader.ReadUInt32();
                case TypeCode.Int64: return reader.ReadInt64();
                case TypeCode.UInt64: return reader.ReadUInt64();
                case TypeCode.Single: return reader.ReadSingle();
                case TypeCode.Double: return reader.ReadDouble();
                case TypeCode.Decimal: return reader.ReadDecimal();
                case TypeCode.String: return reader.ReadString();
            }

            if (type.IsArray)
            {
                Array array = Array.CreateInstance(type.GetElementType(), reader.ReadInt32());
                for (int i = 0; i < array.Length; i++)
                {
                    array.SetValue(Read(reader), i);
                }
                return array;
            }

            if (typeof(IDictionary).IsAssignableFrom(type))
            {
                IDictionary dictionary = (IDictionary)Activator.CreateInstance(type, true);
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    object key = Read(reader);
                    dictionary[key] = Read(reader);
                }
                return dictionary;
            }

            if (typeof(IList).IsAssignableFrom(type))
            {
                IList list = (IList)Activator.CreateInstance(type, true);
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    list.Add(Read(reader));
                }
                return list;
            }

            object obj = RuntimeHelpers.GetUninitializedObject(type);
            foreach (FieldInfo field in Fields(type))
            {
                field.SetValue(obj, Read(reader));
            }
            return obj;
        }

        /// <summary>
        /// Takes every instance field of the type and its bases, with no check for attributes. The
        /// plug-in writes public fields and properties by default and skips members marked
        /// DoNotSerialize.
        /// </summary>
        private static List<FieldInfo> Fields(Type type)
        {
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                fields.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            }
            return fields;
        }
    }
}
