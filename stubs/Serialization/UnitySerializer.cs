// Stand-in for Unity Serializer (UnitySerializer): a compact binary object-graph format of its own, and JSON.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace Serialization
{
    // Graph format: each value is a tag byte (0 null, 1 back reference, 2 new value, 3 engine object by path),
    // types are named once per stream and referred to by index; all instance fields except delegates are kept.
    public static class UnitySerializer
    {
        public static byte[] Serialize(object item)
        {
            var ms = new MemoryStream();
            using (var w = new BinaryWriter(ms)) new Writer { w = w }.Write(item);
            return ms.ToArray();
        }

        public static T Deserialize<T>(byte[] data) where T : class
        {
            try
            {
                using var r = new BinaryReader(new MemoryStream(data));
                return new Reader { r = r }.Read() as T;
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("Deserialize: " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// System.Text.Json with default options writes only public properties and skips fields, so
        /// this JSON leaves out the fields the binary format keeps; Unity Serializer's JSON covers
        /// the same members as its binary form.
        /// </summary>
        public static string JSONSerialize(object item) => JsonSerializer.Serialize(item, item.GetType());

        public static T JSONDeserialize<T>(string json) => JsonSerializer.Deserialize<T>(json);

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>
        /// Every instance field, public or private, is kept whether or not the class has
        /// [SerializeAll], and properties are never read; Unity Serializer saves public fields and
        /// properties by default and adds private fields only for [SerializeAll].
        /// </summary>
        static FieldInfo[] Fields(Type t)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(t, out var f)) return f;
                var list = new List<FieldInfo>();
                for (var b = t; b != null && b != typeof(object) && b != typeof(ValueType); b = b.BaseType)
                    list.AddRange(b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => !x.IsDefined(typeof(NonSerializedAttribute)) && !typeof(Delegate).IsAssignableFrom(x.FieldType) && !x.FieldType.IsPointer && x.FieldType != typeof(IntPtr)));
                return fieldCache[t] = list.ToArray();
            }
        }

        static bool IsUnityObject(Type t) => typeof(UnityEngine.Object).IsAssignableFrom(t);

        class Writer
        {
            public BinaryWriter w;
            readonly Dictionary<object, int> refs = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
            readonly Dictionary<Type, int> types = new Dictionary<Type, int>();

            void WriteType(Type t)
            {
                if (types.TryGetValue(t, out int i)) { w.Write(i); return; }
                w.Write(types[t] = types.Count);
                w.Write(t.AssemblyQualifiedName);
            }

            public void Write(object o)
            {
                if (o == null || o is Delegate || (o is UnityEngine.Object u && u == null)) { w.Write((byte)0); return; }
                var t = o.GetType();
                if (!t.IsValueType && refs.TryGetValue(o, out int id)) { w.Write((byte)1); w.Write(id); return; }
                if (!t.IsValueType) refs[o] = refs.Count;
                if (o is UnityEngine.Object uo) { w.Write((byte)3); WriteType(t); w.Write(ObjectPaths.PathOf(uo)); return; }
                w.Write((byte)2); WriteType(t);
                if (o is Type ty) { w.Write(ty.AssemblyQualifiedName); return; }
                if (t.IsEnum) { w.Write(Convert.ToInt64(o)); return; }
                switch (Type.GetTypeCode(t))
                {
                    case TypeCode.String: w.Write((string)o); return;
                    case TypeCode.Boolean: w.Write((bool)o); return;
                    case TypeCode.Single: case TypeCode.Double: w.Write(Convert.ToDouble(o)); return;
                    case TypeCode.Decimal: w.Write((decimal)o); return;
                    case TypeCode.DateTime: w.Write(((DateTime)o).ToBinary()); return;
                    case TypeCode.UInt64: w.Write((ulong)o); return;
                    case TypeCode.Char: case TypeCode.SByte: case TypeCode.Byte: case TypeCode.Int16: case TypeCode.UInt16:
                    case TypeCode.Int32: case TypeCode.UInt32: case TypeCode.Int64: w.Write(Convert.ToInt64(o)); return;
                }
                if (o is Array a)
                {
                    w.Write(a.Length);
                    if (o is byte[] bytes) w.Write(bytes); else foreach (var e in a) Write(e);
                }
                else if (o is IDictionary d)
                {
                    w.Write(d.Count);
                    foreach (DictionaryEntry e in d) { Write(e.Key); Write(e.Value); }
                }
                else if (o is IList l)
                {
                    w.Write(l.Count);
                    foreach (var e in l) Write(e);
                }
                else foreach (var f in Fields(t)) Write(f.GetValue(o));
            }
        }

        class Reader
        {
            public BinaryReader r;
            readonly List<object> refs = new List<object>();
            readonly List<Type> types = new List<Type>();

            Type ReadType()
            {
                int i = r.ReadInt32();
                if (i < types.Count) return types[i];
                var name = r.ReadString();
                var t = Type.GetType(name) ?? throw new TypeLoadException("unknown type " + name);
                types.Add(t);
                return t;
            }

            int Reserve(Type t) { if (t.IsValueType) return -1; refs.Add(null); return refs.Count - 1; }

            T Keep<T>(int slot, T o) { if (slot >= 0) refs[slot] = o; return o; }

            public object Read()
            {
                byte tag = r.ReadByte();
                if (tag == 0) return null;
                if (tag == 1) return refs[r.ReadInt32()];
                if (tag > 3) throw new InvalidDataException("bad tag " + tag);
                var t = ReadType();
                int slot = Reserve(t);
                if (tag == 3) return Keep(slot, ObjectPaths.Find(r.ReadString(), t));
                if (typeof(Type).IsAssignableFrom(t)) return Keep(slot, Type.GetType(r.ReadString()));
                if (t.IsEnum) return Enum.ToObject(t, r.ReadInt64());
                switch (Type.GetTypeCode(t))
                {
                    case TypeCode.String: return Keep(slot, r.ReadString());
                    case TypeCode.Boolean: return r.ReadBoolean();
                    case TypeCode.Single: return (float)r.ReadDouble();
                    case TypeCode.Double: return r.ReadDouble();
                    case TypeCode.Decimal: return r.ReadDecimal();
                    case TypeCode.DateTime: return DateTime.FromBinary(r.ReadInt64());
                    case TypeCode.UInt64: return r.ReadUInt64();
                    case TypeCode.Char: case TypeCode.SByte: case TypeCode.Byte: case TypeCode.Int16: case TypeCode.UInt16:
                    case TypeCode.Int32: case TypeCode.UInt32: case TypeCode.Int64: return Convert.ChangeType(r.ReadInt64(), t);
                }
                if (t.IsArray)
                {
                    int n = r.ReadInt32();
                    if (t == typeof(byte[])) return Keep(slot, r.ReadBytes(n));
                    var a = Keep(slot, Array.CreateInstance(t.GetElementType(), n));
                    for (int i = 0; i < n; i++) a.SetValue(Read(), i);
                    return a;
                }
                var o = Keep(slot, Create(t));
                if (o is IDictionary d)
                {
                    int n = r.ReadInt32();
                    for (int i = 0; i < n; i++) { var k = Read(); d[k] = Read(); }
                }
                else if (o is IList l)
                {
                    int n = r.ReadInt32();
                    for (int i = 0; i < n; i++) l.Add(Read());
                }
                else foreach (var f in Fields(t)) f.SetValue(o, Read());
                return o;
            }

            static object Create(Type t)
            {
                if (t.IsValueType) return RuntimeHelpers.GetUninitializedObject(t);
                if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null)
                {
                    try { return Activator.CreateInstance(t, true); }
                    catch (TargetInvocationException) { }
                }
                return RuntimeHelpers.GetUninitializedObject(t);
            }
        }
    }
}
