using UnityEngine;
using Spine.Unity;
using CinemaDirector;

/// <summary>
/// Loads the game's assets by path: a path the asset bundles hold (a full Assets/Art/AbResources
/// path or its short form under AbResources) comes from the bundles, any other from Resources.
/// Prefab instances can come from and go back to the object pool. The Create* helpers name the
/// folders of the icons, curves, characters and level elements.
/// </summary>
public static class AssetUtility
{
    private const string CURVE_TEMPLATE_FOLDER = "CurveTemplates/";
    private const string ICON_FOLDER = "Icons/";
    private const string SYSTEM_ITEM_FOLDER = "SystemItems/";
    private const string GAME_PROP_FOLDER = "GameProps/";
    private const string START_PROP_FOLDER = "StartProps/";
    private const string TASK_ICON_FOLDER = "TaskIcons/";
    private const string SKIN_ICON_FOLDER = "SkinIcons/";
    private const string EDITOR_VIEW_ICON_FOLDER = "EditorViewIcons/";
    private const string TUTOR_IMAGE_FOLDER = "TutorImages/";
    private const string CHARACTER_FOLDER = "Characters/";
    private const string MAIL_PHOTO_FOLDER = "MailPhotos/";
    private const string CUTSCENE_FOLDER = "Cutscenes/";
    private const string BUBBLE_PREFAB = "Level/Elements/Bubble";

    public static T LoadAsset<T>(string path) where T : Object
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }
        AssetBundleManager bundleManager = QuabeRex.Singleton<AssetBundleManager>.Instance;
        if (bundleManager.IsBundleAsset(path))
        {
            return bundleManager.LoadAsset<T>(path);
        }
        return Resources.Load<T>(path);
    }

    /// <summary>
    /// An instance of the prefab at path (taken from the object pool when usePool and the path is
    /// pooled), made active or not; with instantiate false the loaded prefab itself.
    /// </summary>
    public static GameObject InstantiatePrefab(string path, bool usePool = true, bool active = true, bool instantiate = true)
    {
        if (!instantiate)
        {
            return LoadAsset<GameObject>(path);
        }

        GameObject instance = usePool ? ObjectPool.PoolInstantiate(path) : null;
        if (instance == null)
        {
            GameObject prefab = LoadAsset<GameObject>(path);
            if (prefab == null)
            {
                MTDebug.LogError("[AssetUtility]InstantiatePrefab: missing prefab " + path);
                return null;
            }
            instance = Object.Instantiate(prefab);
            instance.name = prefab.name;
        }
        instance.SetActive(active);
        return instance;
    }

    /// <summary>
    /// Removes the object after delay seconds: back into the object pool, or destroyed when
    /// usePool is false.
    /// </summary>
    public static void PoolDestroy(GameObject go, float delay, bool usePool = true)
    {
        if (go == null)
        {
            return;
        }
        if (usePool)
        {
            ObjectPool.PoolDestroy(go, delay);
        }
        else
        {
            Object.Destroy(go, delay);
        }
    }

    public static CurveTemplate CreateCurveTemplate(string name)
    {
        GameObject go = InstantiatePrefab(CURVE_TEMPLATE_FOLDER + name);
        return go != null ? go.GetComponent<CurveTemplate>() : null;
    }

    /// <summary>
    /// A new instance of the cutscene: cutsceneName is its asset path, or a bare cutscene id of
    /// the Cutscenes folder.
    /// </summary>
    public static Cutscene GetCutscene(string cutsceneName)
    {
        if (string.IsNullOrEmpty(cutsceneName))
        {
            return null;
        }
        string path = cutsceneName.Contains("/") ? cutsceneName : CUTSCENE_FOLDER + cutsceneName;
        GameObject go = InstantiatePrefab(path, false);
        Cutscene cutscene = go != null ? go.GetComponent<Cutscene>() : null;
        if (cutscene != null)
        {
            // The players of a cutscene know it by the name they played it with.
            cutscene.path = cutsceneName;
        }
        return cutscene;
    }

    public static SkeletonGraphic CreateCharacterSkeletonGraphic(string characterId)
    {
        GameObject go = InstantiatePrefab(CHARACTER_FOLDER + characterId, false);
        if (go == null)
        {
            return null;
        }
        go.name = characterId;
        return go.GetComponent<SkeletonGraphic>();
    }

    public static Element CreateElement(ElementModel model)
    {
        GameObject go = InstantiatePrefab(model.prefabPath);
        if (go == null)
        {
            return null;
        }
        Element element = go.GetComponent<Element>();
        element.Init(model);
        return element;
    }

    public static GameObject CreateBubble(bool usePool)
    {
        return InstantiatePrefab(BUBBLE_PREFAB, usePool);
    }

    #region Sprites
    /// <summary>
    /// The icon of that name, or the default icon when it is missing.
    /// </summary>
    public static Sprite CreateIconImage(string name, string defaultName = "")
    {
        Sprite sprite = LoadAsset<Sprite>(ICON_FOLDER + name);
        if (sprite == null && !string.IsNullOrEmpty(defaultName))
        {
            sprite = LoadAsset<Sprite>(ICON_FOLDER + defaultName);
        }
        return sprite;
    }

    /// <summary>
    /// The icon of an award: the one of its sub type if there is one, else the type's.
    /// </summary>
    public static Sprite CreateSystemItem(SysteItemType type, object subType = null)
    {
        Sprite sprite = null;
        string subTypeName = subType != null ? subType.ToString() : string.Empty;
        if (!string.IsNullOrEmpty(subTypeName))
        {
            sprite = LoadAsset<Sprite>(SYSTEM_ITEM_FOLDER + type + "_" + subTypeName);
        }
        return sprite != null ? sprite : LoadAsset<Sprite>(SYSTEM_ITEM_FOLDER + type);
    }

    public static Sprite CreateGamePropImage(PropsType type)
    {
        return LoadAsset<Sprite>(GAME_PROP_FOLDER + type);
    }

    public static Sprite CreateStartPropImage(StartPropType type)
    {
        return LoadAsset<Sprite>(START_PROP_FOLDER + type);
    }

    public static Sprite CreateTaskIcon(string icon)
    {
        return LoadAsset<Sprite>(TASK_ICON_FOLDER + icon);
    }

    public static Sprite CreateSkinImage(string icon)
    {
        return LoadAsset<Sprite>(SKIN_ICON_FOLDER + icon);
    }

    public static Sprite CreateEditorViewIcon(string icon)
    {
        return LoadAsset<Sprite>(EDITOR_VIEW_ICON_FOLDER + icon);
    }

    public static Sprite CreateTutorImage(string name)
    {
        return LoadAsset<Sprite>(TUTOR_IMAGE_FOLDER + name);
    }

    /// <summary>
    /// A sprite of one language's folder (MultiLanguage/&lt;lang&gt;/...); null when that language
    /// has none.
    /// </summary>
    public static Sprite CreateMultiLangSprite(string path)
    {
        return LoadAsset<Sprite>(path);
    }

    /// <summary>
    /// Starts loading the photo of a local mail.
    /// </summary>
    public static ResourceRequest CreateLocalMailPhoto(string name)
    {
        return Resources.LoadAsync<Texture>(MAIL_PHOTO_FOLDER + name);
    }
    #endregion
}
