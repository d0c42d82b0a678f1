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
    /// <summary>
    /// Prefab field name (or "owner field name.prefab field name") -> the component its copies hold. Tests may add
    /// their own before Load.
    /// </summary>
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
        { "_countdownMarkerPrefab", typeof(UnityEngine.UI.Image) },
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
        { "_scrollRectSnap._gridDotPrefab", typeof(UILockedAlbumCoverGridDot) },
        { "_episodeSelectScrollViewScrollRectSnap._gridDotPrefab", typeof(UILockedAlbumCoverGridDot) },
        { "_weaponSelectScrollViewScrollRectSnap._gridDotPrefab", typeof(UIWeaponSelectAlbumCoverGridDot) },
        { "StreakRoot._prefab", typeof(UIDailyDeathScreen_StreakMark) },
    };

    /// <summary>Inspector values the scene sets that the code cannot do without (field name -> value).</summary>
    public static readonly Dictionary<string, object> Values = new Dictionary<string, object>
    {
        { "_itemCountPerPage", 8 },
        { "_lockedMessageLocId", "locked <BodyCount>" },
        { "_maxValue", 1f },
        { "_snapSpeed", 10f },
        { "_deathTypeLocID_Water", "death_water" },
    };

    /// <summary>"Type.field" of components the scene puts on the owner's own object.</summary>
    public static readonly HashSet<string> OnOwnObject = new HashSet<string> { "UILevelSelectListItem._toggle" };

    /// <summary>"Type.field" -> "ScreenType.field": the scene links the field to that screen's object.</summary>
    public static readonly Dictionary<string, string> Links = new Dictionary<string, string>
    {
        { "UICharacterSelectScreen._episodeScrollRectSnap", "UIEpisodeSelectScreen._episodeSelectScrollViewScrollRectSnap" },
        { "UILevelSelectScreen._episodeScrollRectSnap", "UIEpisodeSelectScreen._episodeSelectScrollViewScrollRectSnap" },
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

    /// <summary>Fields the scene leaves empty, for the code to set.</summary>
    public static readonly HashSet<string> Unset = new HashSet<string> { "_draggedItem", "_itemToDrag", "UIWeaponSelectDragHandler._dropHandler" };

    /// <summary>Prefabs stored inactive: their spawner initializes a copy, then activates it.</summary>
    public static readonly HashSet<string> InactivePrefabs = new HashSet<string> { "_buyWeaponPackItemPrefab" };

    /// <summary>Non-popup types the scene keeps hidden until their code shows them.</summary>
    public static readonly HashSet<Type> Hidden = new HashSet<Type> { typeof(UICloudSyncPopup), typeof(UICloudSyncConfirmPopup) };

    const int MaxDepth = 4;
    static Dictionary<Type, Component> _shared;
    static GameObject _prefabRoot;
    static Transform _root;

    /// <summary>Loads the scene as the game does after its boot: every object awakes, then one frame runs Start.</summary>
    public static UIManager Load()
    {
        _shared = new Dictionary<Type, Component>();
        _prefabRoot = new GameObject("Prefabs");
        _prefabRoot.SetActive(false);

        var root = new GameObject("UIWorkflow");
        _root = root.transform;
        root.SetActive(false);
        Create(typeof(EventSystem), root.transform, "EventSystem", 0);
        Create(typeof(InputManager), root.transform, "InputManager", 0);
        Create(typeof(AudioManagerBehaviour), root.transform, "AudioManager", 0);
        Create(typeof(CameraManager), root.transform, "CameraManager", 0);
        Create(typeof(CinematicManager), root.transform, "CinematicManager", 0);
        var manager = (UIManager)Create(typeof(UIManager), root.transform, "UIManager", 0);
        root.SetActive(true);
        EngineLoop.RunFrame();
        return manager;
    }

    /// <summary>Adds to the loaded scene an object of a type no field names, its fields filled as the scene sets them.</summary>
    public static T Add<T>() where T : Component
    {
        return (T)Create(typeof(T), _root, typeof(T).Name, 0);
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
            || type == typeof(AudioManagerBehaviour) || type == typeof(CameraManager) || type == typeof(EventSystem)
            || type == typeof(CinematicManager);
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
            Fill(added, 1);
            return added;
        }
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent);
        // The screens and popups are kept inactive in the scene until UIManager shows them.
        go.SetActive(!typeof(UIPopup).IsAssignableFrom(type) && !Hidden.Contains(type));
        var component = type == typeof(Transform) ? go.transform : go.GetComponent(type) ?? go.AddComponent(type);
        if (IsShared(type))
        {
            _shared[type] = component;
        }
        // A screen or manager is filled in full wherever the fields first reach it.
        if (IsGameType(type) && (depth < MaxDepth || IsShared(type)))
        {
            Fill(component, IsShared(type) ? 1 : depth + 1);
        }
        var scrollRect = component as UnityEngine.UI.ScrollRect;
        if (scrollRect != null)
        {
            scrollRect.viewport = (RectTransform)new GameObject("Viewport", typeof(RectTransform)).transform;
            scrollRect.viewport.SetParent(go.transform);
            scrollRect.content = (RectTransform)new GameObject("Content", typeof(RectTransform)).transform;
            scrollRect.content.SetParent(scrollRect.viewport);
        }
        // A snapping carousel lays its items out in its scroll view's content.
        var snap = component as UIScrollRectSnap;
        if (snap != null && snap._scrollRect != null)
        {
            snap._contentsRoot = snap._scrollRect.content;
        }
        return component;
    }

    static void Fill(Component component, int depth)
    {
        Fill(component, component.transform, depth);
    }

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
                object preset;
                if (Values.TryGetValue(field.Name, out preset))
                {
                    field.SetValue(target, preset);
                    continue;
                }
                if (field.FieldType == typeof(string))
                {
                    // Unity loads an unset serialized string as an empty one; an animator parameter is named as its field.
                    var name = field.Name.StartsWith("_anim") ? field.Name.Substring(field.Name.IndexOf('_', 1) + 1) : "";
                    field.SetValue(target, value ?? name);
                    continue;
                }
                var array = value as Array;
                if (array != null && typeof(UnityEngine.Object).IsAssignableFrom(array.GetType().GetElementType()))
                {
                    // The scene fills each slot of a sized array.
                    for (var i = 0; i < array.Length; i++)
                    {
                        if ((UnityEngine.Object)array.GetValue(i) == null)
                        {
                            array.SetValue(MakeObject(array.GetType().GetElementType(), field.Name + i, parent, depth), i);
                        }
                    }
                    continue;
                }
                int size;
                var list = value as IList;
                if (list != null && list.Count == 0 && ListSizes.TryGetValue(field.Name, out size))
                {
                    var elementType = list.GetType().GetGenericArguments()[0];
                    for (var i = 0; i < size; i++)
                    {
                        list.Add(elementType.IsEnum ? Enum.GetValues(elementType).GetValue(i) : MakeObject(elementType, field.Name + i, parent, depth));
                    }
                    continue;
                }
                if (value is UnityEngine.Object && (UnityEngine.Object)value != null || value is IList
                    || Unset.Contains(field.Name) || Unset.Contains(type.Name + "." + field.Name))
                {
                    continue;
                }
                var made = Make(field, parent, depth);
                if (made != null)
                {
                    field.SetValue(target, made);
                }
            }
        }
    }

    static object Make(FieldInfo field, Transform parent, int depth)
    {
        var type = field.FieldType;
        Type prefabComponent;
        if (Prefabs.TryGetValue(parent.name + "." + field.Name, out prefabComponent)
            || Prefabs.TryGetValue(field.DeclaringType.Name + "." + field.Name, out prefabComponent) || Prefabs.TryGetValue(field.Name, out prefabComponent))
        {
            var prefab = Create(prefabComponent, _prefabRoot.transform, field.Name, depth);
            if (InactivePrefabs.Contains(field.Name))
            {
                prefab.gameObject.SetActive(false);
            }
            return type == typeof(GameObject) ? (object)prefab.gameObject : prefab;
        }
        string link;
        if (Links.TryGetValue(field.DeclaringType.Name + "." + field.Name, out link))
        {
            var screen = Create(type.Assembly.GetType(link.Split('.')[0]), _root, link.Split('.')[0], 0);
            return screen.GetType().GetField(link.Split('.')[1]).GetValue(screen);
        }
        if (OnOwnObject.Contains(field.DeclaringType.Name + "." + field.Name))
        {
            return parent.gameObject.GetComponent(type) ?? parent.gameObject.AddComponent(type);
        }
        return MakeObject(type, field.Name, parent, depth);
    }

    static object MakeObject(Type type, string name, Transform parent, int depth)
    {
        if (type == typeof(GameObject))
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent);
            return go;
        }
        if (typeof(Component).IsAssignableFrom(type))
        {
            if (type.IsAbstract)
            {
                type = typeof(UIManager).Assembly.GetTypes().SingleOrDefault(t => type.IsAssignableFrom(t) && !t.IsAbstract);
            }
            // A game component naming the type of the object that holds it refers back to that object.
            var owner = type != null && IsGameType(type) && !IsShared(type) ? parent.gameObject.GetComponentInParent(type, true) : null;
            // Past the depth limit a game component would be left unfilled: the field stays empty instead.
            return owner ?? (type == null || IsGameType(type) && !IsShared(type) && depth >= MaxDepth ? null : Create(type, parent, name, depth));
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
