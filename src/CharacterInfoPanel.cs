/*
 * Popup showing a character's localized name, relationship, biography and large head icon, looked
 * up by the cid passed in the show data, plus the character's unlocked fun facts. The config
 * supplies texts and fun fact keys, and the user's CharacterInfoUserModel supplies which fun facts
 * are unlocked. One template fun fact object is reused for the first entry and cloned for each
 * later one.
 */
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Show data for the panel; cid keys both the config and the user unlock data.
/// </summary>
public class CharacterInfoBoxData
{
    public string cid;
    public bool highLight;

    public CharacterInfoBoxData(string cid, bool highLight)
    {
        this.cid = cid;
        this.highLight = highLight;
    }
}

public class CharacterInfoPanel : PopupPanel
{
    [SerializeField] private UITextLanguage fullName;

    [SerializeField] private Text relation;

    [SerializeField] private Text biography;

    [SerializeField] private Image headIcon;

    [SerializeField] private GameObject funFact;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        // Expects the show data to be a CharacterInfoBoxData, whose cid drives every lookup below.
        var charInfoBoxData = _popupPanelAnimInfo.data as CharacterInfoBoxData;
        var langConfig = LangConfig.Current;
        var characterConfig = CharacterInfoConfig.Current;
        CharacterInfoItem charInfoItem;
        // A cid missing from config leaves the name, texts and icon as they were.
        if (characterConfig.characterInfos.TryGetValue(charInfoBoxData.cid, out charInfoItem))
        {
            fullName.langKey = charInfoItem.fullName;
            fullName.Refresh();
            relation.text = langConfig.GetLangByKey(charInfoItem.relationship);
            biography.text = langConfig.GetLangByKey(charInfoItem.biography);

            // The icon asset path uses the cid as a folder name.
            headIcon.sprite = Singleton<AssetBundleManager>.Instance.LoadAsset<Sprite>(
                string.Format("Assets/Art/AbResources/HopUI/Character/{0}/LargeHeadIcon.png", charInfoBoxData.cid));
        }


        var unlockedChar = GameManager.Instance.User.GetDataModel<CharacterInfoUserModel>().unlockedCharacters;
        CharacterInfoUserModel.CharacterItemModel unlockedCharItem;
        // A character that is not unlocked leaves the fun fact template untouched.
        if (unlockedChar.TryGetValue(charInfoBoxData.cid, out unlockedCharItem))
        {
            if (unlockedCharItem.unlockedFunFacts.Count > 0)
            {
                for (int i = 0; i < unlockedCharItem.unlockedFunFacts.Count; i++)
                {
                    FunFactItem funFactItem = null;
                    characterConfig.funfacts.TryGetValue(unlockedCharItem.unlockedFunFacts[i], out funFactItem);
                    // A missing config entry is logged and skipped. If that is entry 0, the
                    // template keeps its previous text while later entries still clone it.
                    if (funFactItem == null)
                    {
                        MTDebug.LogError("Can't get fun fact config:" + unlockedCharItem.unlockedFunFacts[i]);
                        continue;
                    }
                    string funFactTextKey = funFactItem.text;
                    string funFactText = langConfig.GetLangByKey(funFactTextKey);

                    // Entry 0 writes into the template itself. Each later entry clones it under
                    // the same parent with z set to 0, rotation cleared and scale 1, so three
                    // facts give the template plus two clones.
                    var tempFunFact = funFact;
                    if (i > 0)
                    {
                        var clone = Instantiate(funFact);
                        clone.transform.SetParent(funFact.transform.parent);
                        clone.transform.localPosition = new Vector3(clone.transform.localPosition.x,
                                                                    clone.transform.localPosition.y, 0);
                        clone.transform.localRotation = Quaternion.Euler(Vector3.zero);
                        clone.transform.localScale = Vector3.one;
                        tempFunFact = clone;
                    }

                    tempFunFact.GetComponentInChildren<Text>().text = funFactText;
                }
            }
            else
            {
                // With no unlocked fun facts the template is hidden.
                funFact.SetActive(false);
            }
        }
    }

    public void OnClose()
    {
        PopupPanelManager.Current.HideCharacterInfoBox(this);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        OnClose();
        return true;
    }
}
