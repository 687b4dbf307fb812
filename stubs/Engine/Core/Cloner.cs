// Stand-in for the Unity engine: Object.Instantiate. Clones a whole hierarchy and copies each
// component's serialized fields the way Unity's serializer would, remapping references that point
// into the original hierarchy to the clone's counterparts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

#pragma warning disable SYSLIB0050 // NotSerialized / Serializable flags: what Unity's serializer goes by

namespace UnityEngine
{
    internal static class Cloner
    {
        const int MaxDepth = 10;

        internal static Object Instantiate(Object original, Transform parent)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            // The scripts instantiate only GameObjects and components.
            GameObject source = original as GameObject ?? ((Component)original).gameObject;

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<GameObject> sources = Scene.Hierarchy(source);
            foreach (GameObject go in sources)
            {
                var clone = new GameObject(go.name, false) { m_Active = go.m_Active };
                map[go] = clone;
                map[go.m_Transform] = clone.m_Transform;
                foreach (Component c in go.components)
                {
                    if (c is Transform) continue;
                    var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                    clone.Attach(cc);
                    map[c] = cc;
                }
            }
            foreach (GameObject go in sources)
            {
                if (ReferenceEquals(go, source)) continue;
                var t = (Transform)map[go.m_Transform];
                t.m_Parent = (Transform)map[go.m_Transform.m_Parent];
                t.m_Parent.m_Children.Add(t);
            }
            foreach (GameObject go in sources)
                foreach (Component c in go.components)
                    CopyFields(c, map[c], map, 0);

            var root = (GameObject)map[source];
            root.name = source.name + "(Clone)";
            if (parent is null) Scene.roots.Add(root);
            else
            {
                root.m_Transform.m_Parent = parent;
                parent.m_Children.Add(root.m_Transform);
            }
            // Awake runs on every active clone component once the whole hierarchy is there.
            if (root.ActiveInScene) Scene.Activate(root);
            return (Object)map[original];
        }

        // Types of this assembly: every field not [NonSerialized]. Others (the game's): public and
        // [SerializeField] fields, as Unity serializes them.
        internal static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool ours = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || !IsSerializable(f.FieldType)) continue;
                    if (!ours && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth));
                }
            }
        }

        static object CopyValue(object v, Type type, Dictionary<object, object> map, int depth)
        {
            if (v is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            if (v == null)
            {
                // Unity's serializer has no null for arrays, lists and serializable classes.
                if (depth >= MaxDepth) return null;
                if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
                if (IsList(type) || IsPlainClass(type) && !type.IsAbstract) return Create(type);
                return null;
            }
            if (v is string || v.GetType().IsValueType) return v;
            if (depth >= MaxDepth) return null;
            if (v is Array a)
            {
                Type et = a.GetType().GetElementType();
                Array copy = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), et, map, depth + 1), i);
                return copy;
            }
            if (IsList(v.GetType()))
            {
                Type et = v.GetType().GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (object e in (IList)v) copy.Add(CopyValue(e, et, map, depth + 1));
                return copy;
            }
            if (IsPlainClass(v.GetType()))
            {
                // Built as the value's runtime type, whereas Unity's serializer without
                // [SerializeReference] goes by the field's declared type, so there a derived
                // instance comes back as the base class.
                object copy = Create(v.GetType());
                CopyFields(v, copy, map, depth + 1);
                return copy;
            }
            return null;
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t.IsByRef) return false;
            // Any struct passes here and is then copied whole, so Object references inside it stay
            // on the original; Unity serializes only [Serializable] structs and its own value
            // types, and remaps such references.
            if (t.IsValueType) return true;
            // Unity serializes no nested containers such as jagged arrays or lists of lists; here
            // the element type gets the same test as a field, so such fields are cloned.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (IsList(t)) return IsSerializable(t.GetGenericArguments()[0]);
            return IsPlainClass(t);
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        // A [Serializable] class of the game or of this stand-in (not a framework type).
        static bool IsPlainClass(Type t) =>
            t.IsClass && (t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Delegate).IsAssignableFrom(t)
            && t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System");

        static object Create(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }
    }
}
