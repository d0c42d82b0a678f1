using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The engine scene UIWorkflow is not written, so tests build it as the scene holds it: the event system, input, audio
/// and camera managers, and UIManager with every screen it registers. Each game component's inspector fields are set to
/// objects of their declared types (one object per screen or manager type, shared by every field that names it), and
/// the prefab fields get inactive prefabs holding the component the code takes from their copies.
/// </summary>
public static class UIWorkflowScene
{
    /// <summary>Prefab field name -> the component its copies hold. Tests may add their own before Load.</summary>
    public static readonly Dictionary<string, Type> Prefabs = new Dictionary<string, Type>
    {
        { "_settingsPopupSteamPrefab", typeof(UISettingsPopup) },
        { "_settingsPopupHandHeldPrefab", typeof(UISettingsPopup) },
        { "_titleScreenSteamPrefab", typeof(UITitleScreenSteam) },
        { "_titleScreenHandHeldPrefab", typeof(UITitleScreen) },
        { "_buyWeaponPackItemPrefab", typeof(UIBuyWeaponPacksItem) },
        { "_unmaskButtonPrefab", typeof(UICharacterSelectUnmaskButton) },
        { "_scrollViewItemPrefab", typeof(UICharacterSelectAlbumCoverItem) },
        { "_cloudSyncCardPrefab", typeof(UICloudSyncCard) },
        { "_countdownMarkerPrefab", typeof(RectTransform) },
        { "_bloodLustMeterPrefab", typeof(UIBloodLustMeter) },
        { "_lockedEpisodePrefab", typeof(UILockedEpisodePanel) },
        { "_deathMarkerPrefab", typeof(UIDeathMarker) },
        { "_levelSelectListItemPrefab", typeof(UILevelSelectListItem) },
        { "_comboBoxListItemPrefab", typeof(UISettingsComboBoxListItem) },
        { "_sliderListItemPrefab", typeof(UISettingsSliderListItem) },
        { "_toggleListItemPrefab", typeof(UISettingsToggleListItem) },
        { "_goreToggleListItemPrefab", typeof(UISettingsGoreToggleListItem) },
        { "_weaponSelectTradeItemPrefab", typeof(UIWeaponSelectTradeItem) },
        { "_weaponSelectAlbumCoverItemPrefab", typeof(UIWeaponSelectAlbumCoverItem) },
        { "_weaponGridItemPrefab", typeof(UIWeaponSelectGridItem) },
        { "UIScrollRectSnap._gridDotPrefab", typeof(UIWeaponSelectAlbumCoverGridDot) },
        { "StreakRoot._prefab", typeof(UIDailyDeathScreen_StreakMark) },
    };

    /// <summary>Prefabs saved inactive: the code activates their copies after setting them up.</summary>
    public static readonly HashSet<string> InactivePrefabs = new HashSet<string> { "_buyWeaponPackItemPrefab" };

    /// <summary>Field name -> the value the scene gives it, where the declared default would not do.</summary>
    public static readonly Dictionary<string, object> Values = new Dictionary<string, object>
    {
        { "_itemCountPerPage", 8 },
    };

    /// <summary>List field name -> the number of entries the scene gives it, each made as a single field would be.</summary>
    public static readonly Dictionary<string, int> ListSizes = new Dictionary<string, int>
    {
        { "_streakMarkRoots", 13 }, { "_killEmotes", 3 }, { "_audioSources", 1 },
    };

    /// <summary>Screen type -> the screen whose object also holds it (shown and hidden with it).</summary>
    public static readonly Dictionary<Type, Type> SameObject = new Dictionary<Type, Type>
    {
        { typeof(UIMotherMessageSkipLevelController), typeof(UIMotherMessagePopup) },
    };

    const int MaxDepth = 4;
    static Dictionary<Type, Component> _shared;
    static GameObject _prefabRoot;

    /// <summary>Loads the scene as the game does after its boot: every object awakes, then one frame runs Start.</summary>
    public static UIManager Load()
    {
        _shared = new Dictionary<Type, Component>();
        _prefabRoot = new GameObject("Prefabs");
        _prefabRoot.SetActive(false);

        var root = new GameObject("UIWorkflow");
        root.SetActive(false);
        Create(typeof(EventSystem), root.transform, "EventSystem", 0);
        Create(typeof(InputManager), root.transform, "InputManager", 0);
        Create(typeof(AudioManagerBehaviour), root.transform, "AudioManager", 0);
        Create(typeof(CameraManager), root.transform, "CameraManager", 0);
        var manager = (UIManager)Create(typeof(UIManager), root.transform, "UIManager", 0);
        manager._canvas.worldCamera = new GameObject("UICamera").AddComponent<Camera>();
        root.SetActive(true);
        EngineLoop.RunFrame();
        return manager;
    }

    /// <summary>The one object of a screen or manager type in the scene.</summary>
    public static T Get<T>() where T : Component
    {
        return (T)_shared[typeof(T)];
    }

    static readonly string[] EngineNamespaces = { "UnityEngine", "TMPro", "DG", "Rewired" };

    static bool IsGameType(Type type)
    {
        return type.Assembly == typeof(UIManager).Assembly
            && (type.Namespace == null || !EngineNamespaces.Any(n => type.Namespace.StartsWith(n)));
    }

    static bool IsShared(Type type)
    {
        return typeof(UIPopup).IsAssignableFrom(type) || type == typeof(UIManager) || type == typeof(InputManager)
            || type == typeof(AudioManagerBehaviour) || type == typeof(CameraManager) || type == typeof(EventSystem);
    }

    static Component Create(Type type, Transform parent, string name, int depth)
    {
        Component existing;
        if (IsShared(type) && _shared.TryGetValue(type, out existing))
        {
            return existing;
        }
        Type host;
        if (SameObject.TryGetValue(type, out host))
        {
            var added = Create(host, parent, name, depth).gameObject.AddComponent(type);
            _shared[type] = added;
            Fill(added, depth + 1);
            return added;
        }
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent);
        // The screens and popups are kept inactive in the scene until UIManager shows them.
        go.SetActive(!typeof(UIPopup).IsAssignableFrom(type));
        var component = type == typeof(Transform) ? go.transform : go.GetComponent(type) ?? go.AddComponent(type);
        if (IsShared(type))
        {
            _shared[type] = component;
        }
        if (IsGameType(type) && depth < MaxDepth)
        {
            Fill(component, depth + 1);
        }
        // The pager's pages are the contents of its scroll view.
        var snap = component as UIScrollRectSnap;
        if (snap != null && depth < MaxDepth)
        {
            snap._contentsRoot = snap._scrollRect.content;
        }
        var scrollRect = component as UnityEngine.UI.ScrollRect;
        if (scrollRect != null)
        {
            scrollRect.content = (RectTransform)new GameObject("Content", typeof(RectTransform)).transform;
            scrollRect.content.SetParent(go.transform);
            scrollRect.viewport = (RectTransform)new GameObject("Viewport", typeof(RectTransform)).transform;
            scrollRect.viewport.SetParent(go.transform);
        }
        return component;
    }

    static void Fill(Component component, int depth)
    {
        _owners.Push(component);
        Fill(component, component.transform, depth);
        _owners.Pop();
    }

    /// <summary>The components being filled: a part's field of its owner's type refers to that owner.</summary>
    static readonly Stack<Component> _owners = new Stack<Component>();

    /// <summary>Fields the scene leaves empty, for the code to set.</summary>
    public static readonly HashSet<string> Unset = new HashSet<string> { "_draggedItem", "_itemToDrag", "UIWeaponSelectDragHandler._dropHandler" };

    /// <summary>Sets the inspector fields of a game component, or of a serializable object it holds.</summary>
    static void Fill(object target, Transform parent, int depth)
    {
        for (var type = target.GetType(); type != null && IsGameType(type); type = type.BaseType)
        {
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!field.IsPublic && !field.IsDefined(typeof(SerializeField)) || field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute)))
                {
                    continue;
                }
                var value = field.GetValue(target);
                object set;
                if (Values.TryGetValue(field.Name, out set))
                {
                    field.SetValue(target, set);
                    continue;
                }
                if (value is IList)
                {
                    FillList(field, (IList)value, parent, depth);
                    continue;
                }
                if (value is UnityEngine.Object && (UnityEngine.Object)value != null || value is string || Unset.Contains(field.Name) || Unset.Contains(type.Name + "." + field.Name))
                {
                    continue;
                }
                var made = Make(field, field.FieldType, parent, depth);
                if (made != null)
                {
                    field.SetValue(target, made);
                }
            }
        }
    }

    /// <summary>Fills the empty slots of a sized array, and gives a listed list field its entries.</summary>
    static void FillList(FieldInfo field, IList list, Transform parent, int depth)
    {
        var elementType = list.GetType().IsArray ? list.GetType().GetElementType() : list.GetType().GetGenericArguments().FirstOrDefault();
        int size;
        if (elementType == null || !ListSizes.TryGetValue(field.Name, out size) && !list.GetType().IsArray)
        {
            return;
        }
        for (var i = 0; i < (list.IsFixedSize ? list.Count : size); i++)
        {
            if (list.IsFixedSize && list[i] != null && !list[i].Equals(null))
            {
                continue;
            }
            var made = elementType.IsEnum ? Enum.GetValues(elementType).GetValue(i) : Make(field, elementType, parent, depth);
            if (list.IsFixedSize) list[i] = made; else list.Add(made);
        }
    }

    static object Make(FieldInfo field, Type type, Transform parent, int depth)
    {
        Type prefabComponent;
        if (Prefabs.TryGetValue(_owners.Peek().GetType().Name + "." + field.Name, out prefabComponent)
            || Prefabs.TryGetValue(field.DeclaringType.Name + "." + field.Name, out prefabComponent) || Prefabs.TryGetValue(field.Name, out prefabComponent))
        {
            var prefab = Create(prefabComponent, _prefabRoot.transform, field.Name, depth);
            if (InactivePrefabs.Contains(field.Name))
            {
                prefab.gameObject.SetActive(false);
            }
            return type == typeof(GameObject) ? (object)prefab.gameObject : prefab;
        }
        if (type == typeof(GameObject))
        {
            var go = new GameObject(field.Name, typeof(RectTransform));
            go.transform.SetParent(parent);
            return go;
        }
        if (type == typeof(string))
        {
            return field.Name;
        }
        var owner = _owners.Skip(1).FirstOrDefault(o => type.IsInstanceOfType(o));
        if (owner != null && !IsShared(type))
        {
            return owner;
        }
        if (typeof(Component).IsAssignableFrom(type))
        {
            if (type.IsAbstract)
            {
                type = typeof(UIManager).Assembly.GetTypes().SingleOrDefault(t => type.IsAssignableFrom(t) && !t.IsAbstract);
            }
            return type == null ? null : Create(type, parent, field.Name, depth);
        }
        if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
        {
            return ScriptableObject.CreateInstance(type);
        }
        if (typeof(UnityEngine.Object).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
        {
            return Activator.CreateInstance(type);
        }
        if (typeof(IList).IsAssignableFrom(type))
        {
            return type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : Activator.CreateInstance(type);
        }
        if (type.IsClass && IsGameType(type) && type.IsDefined(typeof(SerializableAttribute)) && depth < MaxDepth
            && type.GetConstructor(Type.EmptyTypes) != null && !typeof(Delegate).IsAssignableFrom(type))
        {
            var held = Activator.CreateInstance(type);
            Fill(held, parent, depth + 1);
            return held;
        }
        return null;
    }
}
