// Stand-in for the Unity engine (written from the game's calls): the serializer's rules (which fields
// are serialized and how) used by Instantiate and JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class SerializedData
    {
        const int MaxDepth = 10;
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, bool> s_Plain = new Dictionary<Type, bool>();

        /// <summary>Fields Unity serializes: instance, public or [SerializeField], not [NonSerialized],
        /// not readonly/const, of a serializable type; base class fields first.</summary>
        internal static FieldInfo[] GetSerializedFields(Type type)
        {
            if (s_Fields.TryGetValue(type, out FieldInfo[] fields)) return fields;
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                 && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(ValueType); t = t.BaseType)
                chain.Insert(0, t);
            List<FieldInfo> list = new List<FieldInfo>();
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerializedField(f)) list.Add(f);
            fields = list.ToArray();
            s_Fields[type] = fields;
            return fields;
        }

        static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
            return IsSerializableFieldType(f.FieldType);
        }

        internal static bool IsSerializableFieldType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
            if (IsList(t)) return IsSerializableElement(t.GetGenericArguments()[0]);
            return IsSerializableElement(t);
        }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        static bool IsSerializableElement(Type t)
        {
            if (t.IsArray || IsList(t)) return false;
            if (t.IsPrimitive) return t != typeof(IntPtr) && t != typeof(UIntPtr);
            if (t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            return IsCustomSerializable(t);
        }

        /// <summary>Engine types the serializer handles although they carry no [Serializable].</summary>
        static readonly HashSet<Type> s_Builtin = new HashSet<Type>
        {
            typeof(Vector2), typeof(Vector3), typeof(Vector4), typeof(Quaternion), typeof(Color), typeof(Color32),
            typeof(Rect), typeof(RectOffset), typeof(AnimationCurve), typeof(Keyframe)
        };

        internal static bool IsCustomSerializable(Type t)
        {
            if (s_Builtin.Contains(t)) return true;
            return !t.IsAbstract && !t.IsInterface && !t.IsPointer && !t.ContainsGenericParameters
                && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t)
                && t.Assembly != typeof(object).Assembly && t.IsDefined(typeof(SerializableAttribute), false);
        }

        internal static bool IsObjectReference(Type t)
        {
            if (t.IsArray) t = t.GetElementType();
            else if (IsList(t)) t = t.GetGenericArguments()[0];
            return typeof(Object).IsAssignableFrom(t);
        }

        internal static object CreateInstance(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        /// <summary>Copies the serialized fields of src into dst. Object references found in map are re-pointed;
        /// plain data is copied deep; nulls become what Unity's deserializer makes of them ("" strings, empty
        /// arrays and lists, new instances of [Serializable] classes).</summary>
        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in GetSerializedFields(dst.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth));
        }

        /// <summary>Gives an object's serialized fields the form they have after Unity deserialized it.</summary>
        internal static void Normalize(object obj) { CopyFields(obj, obj, null, 0); }

        static object CopyValue(object v, Type t, Dictionary<Object, Object> map, int depth)
        {
            if (t.IsArray)
            {
                Type e = t.GetElementType();
                Array a = v as Array;
                Array r = Array.CreateInstance(e, a == null ? 0 : a.Length);
                for (int i = 0; i < r.Length; i++) r.SetValue(CopyValue(a.GetValue(i), e, map, depth), i);
                return r;
            }
            if (IsList(t))
            {
                Type e = t.GetGenericArguments()[0];
                IList r = (IList)Activator.CreateInstance(t);
                if (v is IList l) foreach (object item in l) r.Add(CopyValue(item, e, map, depth));
                return r;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                Object o = v as Object;
                if (!(o is null) && map != null && map.TryGetValue(o, out Object mapped)) return mapped;
                return o;
            }
            if (t == typeof(string)) return v ?? "";
            if (t.IsPrimitive || t.IsEnum) return v;
            if (IsPlain(t)) return v ?? Activator.CreateInstance(t);
            if (depth >= MaxDepth) return t.IsValueType ? Activator.CreateInstance(t) : null;
            object copy = CreateInstance(t);
            CopyFields(v ?? copy, copy, map, depth + 1);
            return copy;
        }

        static bool IsPlain(Type t)
        {
            if (!t.IsValueType) return false;
            if (s_Plain.TryGetValue(t, out bool plain)) return plain;
            plain = true;
            foreach (FieldInfo f in GetSerializedFields(t))
                if (!f.FieldType.IsPrimitive && !f.FieldType.IsEnum) plain = false;
            s_Plain[t] = plain;
            return plain;
        }
    }

    /// <summary>Object.Instantiate.</summary>
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return CloneTree(go, parent, worldPositionStays, position, rotation, null);
            if (original is Component component)
            {
                Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
                CloneTree(component.gameObject, parent, worldPositionStays, position, rotation, map);
                return map[component];
            }
            if (original is ScriptableObject so)
            {
                ScriptableObject clone = (ScriptableObject)SerializedData.CreateInstance(so.GetType());
                Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance) { { so, clone } };
                SerializedData.CopyFields(so, clone, map, 0);
                clone.m_Name = so.name + "(Clone)";
                PlayerLoopRunner.AssetCreated(clone);
                return clone;
            }
            Object copy = original.CloneNative();
            copy.m_Name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CloneTree(GameObject original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation, Dictionary<Object, Object> map)
        {
            if (map == null) map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = null;
            PlayerLoopRunner.BuildObjects(() =>
            {
                List<Component> originals = new List<Component>();
                root = CreateClone(original, map, originals);
                foreach (Component c in originals)
                {
                    Component clone = (Component)map[c];
                    if (c is Transform t) ((Transform)clone).CopyFrom(t);
                    else
                    {
                        if (c is Behaviour b) ((Behaviour)clone).m_Enabled = b.m_Enabled;
                        SerializedData.CopyFields(c, clone, map, 0);
                    }
                }
                root.m_Name = original.name + "(Clone)";
                if (!(parent is null)) root.transform.SetParent(parent, false);
                if (position.HasValue)
                {
                    root.transform.position = position.Value;
                    root.transform.rotation = rotation.Value;
                }
                else if (worldPositionStays && !(parent is null)) root.transform.position = original.transform.position;
                PlayerLoopRunner.HierarchyChanged(root);
            });
            return root;
        }

        static GameObject CreateClone(GameObject original, Dictionary<Object, Object> map, List<Component> originals)
        {
            GameObject clone = new GameObject(original.name);
            clone.tag = original.tag;
            clone.layer = original.layer;
            clone.m_ActiveSelf = original.m_ActiveSelf;
            map[original] = clone;
            foreach (Component c in original.m_Components)
            {
                if (c.m_Destroyed) continue;
                Component cc = c is Transform ? clone.AddComponentInternal(c.GetType(), false) ?? clone.transform : clone.AddComponentInternal(c.GetType(), false);
                map[c] = cc;
                originals.Add(c);
            }
            foreach (Transform child in original.transform.m_Children)
            {
                GameObject childClone = CreateClone(child.gameObject, map, originals);
                childClone.transform.m_Parent = clone.transform;
                clone.transform.m_Children.Add(childClone.transform);
            }
            return clone;
        }
    }
}
