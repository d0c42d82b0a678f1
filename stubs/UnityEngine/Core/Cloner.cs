// Stand-in for Unity's Instantiate: copies an object tree with its components and their serialized fields; references into
// the copied tree are remapped to the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const int MaxDepth = 10;

        static readonly HashSet<Type> coreTypes = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject),
            typeof(Transform), typeof(RectTransform), typeof(object)
        };

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject;
            if (source == null && original is Component) source = ((Component)original).gameObject;
            if (source == null)
            {
                Object copy;
                if (original is ScriptableObject)
                {
                    copy = (Object)Activator.CreateInstance(original.GetType(), true);
                    CopyFields(original, copy, map, 0, true);
                }
                else
                {
                    copy = original.CloneAsset();
                }
                copy.name = original.name + "(Clone)";
                var so = copy as ScriptableObject;
                if (so != null) so.Wake();
                return copy;
            }

            GameObject clone;
            Lifecycle.suspended++;
            try
            {
                var pairs = new List<KeyValuePair<Component, Component>>();
                clone = CloneObject(source, map, pairs);
                foreach (KeyValuePair<Component, Component> pair in pairs)
                    CopyFields(pair.Key, pair.Value, map, 0, true);
                clone.name = source.name + "(Clone)";
                Transform t = clone.transform;
                Transform st = source.transform;
                if (parent != null)
                {
                    t.parentTransform = parent;
                    parent.children.Add(t);
                }
                clone.SetSceneRecursively(parent != null ? parent.gameObject.sceneData : SceneManagement.SceneManager.ActiveSceneData);
                if (position.HasValue)
                {
                    t.position = position.Value;
                    t.rotation = rotation.Value;
                }
                else if (parent == null || worldSpace)
                {
                    Vector3 scale = st.lossyScale;
                    Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
                    t.position = st.position;
                    t.rotation = st.rotation;
                    t.localScale = new Vector3(ps.x == 0f ? 0f : scale.x / ps.x, ps.y == 0f ? 0f : scale.y / ps.y, ps.z == 0f ? 0f : scale.z / ps.z);
                }
            }
            finally
            {
                Lifecycle.suspended--;
            }
            Lifecycle.SyncTree(clone);
            return (Object)map[original];
        }

        static GameObject CloneObject(GameObject source, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var rect = source.transform as RectTransform;
            var go = rect != null ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            go.activeSelfFlag = source.activeSelfFlag;
            go.layer = source.layer;
            go.tag = source.tag;
            go.transform.CopyPoseFrom(source.transform);
            if (rect != null) ((RectTransform)go.transform).CopyRectFrom(rect);
            map[source] = go;
            map[source.transform] = go.transform;
            for (int i = 1; i < source.components.Count; i++)
            {
                Component sc = source.components[i];
                if (sc.destroyed) continue;
                var c = (Component)Activator.CreateInstance(sc.GetType(), true);
                go.AttachComponent(c);
                Lifecycle.Register(c);
                var sb = sc as Behaviour;
                if (sb != null) ((Behaviour)c).enabledFlag = sb.enabledFlag;
                map[sc] = c;
                pairs.Add(new KeyValuePair<Component, Component>(sc, c));
            }
            foreach (Transform child in source.transform.children)
            {
                if (child.destroyed) continue;
                GameObject cc = CloneObject(child.gameObject, map, pairs);
                cc.transform.parentTransform = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }

        static bool IsEngineType(Type t)
        {
            string ns = t.Namespace ?? string.Empty;
            return ns == "UnityEngine" || ns.StartsWith("UnityEngine.") || ns == "TMPro" || ns.StartsWith("TMPro.");
        }

        // Game types: public and [SerializeField] fields (Unity's rule). Engine stand-in components: all their fields.
        static void CopyFields(object source, object target, Dictionary<object, object> map, int depth, bool topLevel)
        {
            for (Type t = source.GetType(); t != null && !coreTypes.Contains(t); t = t.BaseType)
            {
                bool all = topLevel && IsEngineType(t);
                foreach (FieldInfo f in t.GetFields(FieldFlags))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!all && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    object copied;
                    if (TryCopy(f.GetValue(source), map, depth, out copied)) f.SetValue(target, copied);
                }
            }
        }

        static bool TryCopy(object value, Dictionary<object, object> map, int depth, out object result)
        {
            result = value;
            if (value == null) return true;
            var o = value as Object;
            if (o != null)
            {
                object mapped;
                if (map.TryGetValue(o, out mapped)) result = mapped;
                return true;
            }
            Type t = value.GetType();
            if (t.IsValueType || value is string) return true;
            if (value is Delegate) return false;
            // Past ten levels of nesting, the copy shares the original's object. Unity's
            // serializer stops at a depth of ten and never shares plain class instances between
            // the original and the clone.
            if (depth >= MaxDepth) return true;
            var array = value as Array;
            if (array != null)
            {
                // Arrays with more than one dimension are shared with the copy. Unity does not
                // serialize them, so its clone keeps whatever its own constructor set.
                if (array.Rank != 1) return true;
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object item;
                    copy.SetValue(TryCopy(array.GetValue(i), map, depth + 1, out item) ? item : array.GetValue(i), i);
                }
                result = copy;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object element in (IList)value)
                {
                    object item;
                    list.Add(TryCopy(element, map, depth + 1, out item) ? item : element);
                }
                result = list;
                return true;
            }
            bool hasDefaultCtor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
            var dictionary = value as IDictionary;
            // Dictionaries are copied entry by entry here. Unity does not serialize dictionaries,
            // so its clone keeps the value its constructor set.
            if (dictionary != null)
            {
                if (!hasDefaultCtor) return true;
                var copy = (IDictionary)Activator.CreateInstance(t, true);
                foreach (DictionaryEntry e in dictionary)
                {
                    object item;
                    copy[e.Key] = TryCopy(e.Value, map, depth + 1, out item) ? item : e.Value;
                }
                result = copy;
                return true;
            }
            bool serializable = t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? string.Empty).StartsWith("System");
            if ((serializable || IsEngineType(t)) && hasDefaultCtor && !t.IsAbstract)
            {
                object copy = Activator.CreateInstance(t, true);
                CopyFields(value, copy, map, depth + 1, false);
                result = copy;
                return true;
            }
            // Other class instances, such as types without [Serializable], are shared with the
            // copy. Unity leaves such fields as the clone's constructor set them.
            return true;
        }
    }
}
