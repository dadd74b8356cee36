using QuabeRex;
using UnityEngine;

/// <summary>
/// Character walking on the home map. Its looks are the children of its "Skins" child; it walks
/// to points it is sent to while the map is not paused, and shows its water effect (child
/// "WaterEffect") while it wades. A tap on a character the player has met opens its info box.
/// </summary>
public class MapCharactorObject : MapObject
{
    public const string CharactorLoadedEvent = "On_Charactor_Loaded_Event";

    private const string SKINS_NODE = "Skins";
    private const string WATER_EFFECT_NODE = "WaterEffect";

    public float walkSpeed = 1.5f;

    private Transform _skinsRoot;
    private Transform _waterEffect;
    private int _currentSkinIndex = -1;
    private bool _isMoving;
    private Vector3 _moveTarget;

    protected override GameObject AnimTarget
    {
        get
        {
            Transform skins = SkinsRoot;
            if (skins != null && _currentSkinIndex >= 0 && _currentSkinIndex < skins.childCount)
            {
                return skins.GetChild(_currentSkinIndex).gameObject;
            }
            return gameObject;
        }
    }

    private Transform SkinsRoot
    {
        get
        {
            if (_skinsRoot == null)
            {
                _skinsRoot = transform.Find(SKINS_NODE);
            }
            return _skinsRoot;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        _waterEffect = transform.Find(WATER_EFFECT_NODE);
        if (_waterEffect != null)
        {
            _waterEffect.gameObject.SetActive(false);
        }
    }

    private void Start()
    {
        EventManager.ExecuteEvent<GameObject>(CharactorLoadedEvent, gameObject);
    }

    public void SetSkin(int index)
    {
        Transform skins = SkinsRoot;
        if (skins == null)
        {
            _currentSkinIndex = index;
            return;
        }
        int count = skins.childCount;
        for (int i = 0; i < count; i++)
        {
            skins.GetChild(i).gameObject.SetActive(i == index);
        }
        _currentSkinIndex = index >= 0 && index < count ? index : -1;
    }

    /// <summary>
    /// The box is told whether the character has news the player has not seen; from then on it
    /// counts as seen.
    /// </summary>
    public override void OnClick()
    {
        base.OnClick();
        CharacterInfoUserModel.CharacterItemModel character = Singleton<GameManager>.Instance.User.GetDataModel<CharacterInfoUserModel>().GetCharacterById(id);
        if (character != null)
        {
            PopupPanelManager.Current.ShowCharacterInfoBox(new CharacterInfoBoxData(id, character.NewInfoToCheck));
            character.NewInfoToCheck = false;
        }
    }

    public bool IsPuase()
    {
        return MapManager.Current == null || MapManager.Current.IsPause();
    }

    /// <summary>
    /// Walks to the point keeping the character's own depth.
    /// </summary>
    public void MoveTo(Vector3 position)
    {
        _moveTarget = new Vector3(position.x, position.y, transform.position.z);
        _isMoving = true;
    }

    public void SetWaterEffectVisiable(bool visiable)
    {
        if (_waterEffect != null)
        {
            _waterEffect.gameObject.SetActive(visiable);
        }
    }

    public void SetWaterEffectHeight(float height)
    {
        if (_waterEffect != null)
        {
            Vector3 position = _waterEffect.position;
            _waterEffect.position = new Vector3(position.x, height, position.z);
        }
    }

    private void Update()
    {
        if (!_isMoving || IsPuase())
        {
            return;
        }
        Vector3 position = transform.position;
        Vector3 offset = _moveTarget - position;
        float step = walkSpeed * Time.deltaTime;
        if (offset.magnitude <= step)
        {
            transform.position = _moveTarget;
            _isMoving = false;
        }
        else
        {
            transform.position = position + offset.normalized * step;
        }
    }
}
