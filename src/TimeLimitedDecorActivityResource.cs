/*
 * Asset paths for the time-limited room decor activity's prefabs, images, grey material and
 * cutscenes, all stored in one activity folder and its Cutscenes subfolder.
 */
using UnityEngine;

/// <summary>
/// 进入活动资源
/// </summary>
public class TimeLimitedDecorActivityResource
{
    public const string ENTRY_PREFAB_PATH = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/TimeLimitedEntry.prefab";

    /// <summary>
    /// A single PNG icon, unlike the prefab entries around it.
    /// </summary>
    public const string DECO_ASSET_PATH = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/TimeLimitedLvDecoIcon.png";

    public const string OPEN_MAIL_UI_PREFAB_PATH = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/TimeLimitedStartLetter.prefab";

    public const string HOUSE_BRIEF_UI_PREFAB_PATH = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/TimeLimitedRoomIntro.prefab";

    public const string ACTIVITY_RULE_UI_PREFAB_PATH = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/TimeLimitedRuleDescription.prefab";

    public const string MAP_UI_PREFAB_PATH = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/TimeLimitedUINormal.prefab";

    public const string ADD_INSPIRATION_PROMPT_UI_PREFAB_PATH = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/TimeLimitedAddInspiration.prefab";

    public const string ACTIVITY_END_PROMPT_UI_PREFAB_PATH = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/TimeLimitedEndPromptPanel.prefab";

    /// <summary>
    /// 物品展示UI预制体
    /// </summary>
    public const string INSPIRATION_PROP_VIEW_PREFAB = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/TimeLimitedInspirationInfo.prefab";
    
    /// <summary>
    /// 房子情绪路径：传入情绪key转成键值
    /// </summary>
    public const string HOUSE_MOOD_IMAGE_PATH_FORMATTER = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/{0}.png";

    /// <summary>
    /// 敬请期待图片
    /// </summary>
    public const string COMMINGSOON_IMAGE_PATH = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/TimeLimited_Commingsoon.png";

    /// <summary>
    /// 灰色材质通用材质
    /// </summary>
    public const string GREY_IMAGE_MATERIAL_PATH = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/grey_image.mat";

    /// <summary>
    /// 钥匙图片路径
    /// </summary>
    public const string HOUSE_KEY_IMAGE_PATH_FORMATTER = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/{0}.png";

    /// <summary>
    /// 过场动画路径
    /// </summary>
    public const string CUTSCENE_PATH_FORMATOR = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/Cutscenes/{0}.prefab";

    
}
