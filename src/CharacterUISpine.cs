/*
 * Shows a character's Spine skeleton graphic in UI, created on demand as a child of this object.
 * The graphic is destroyed and rebuilt when the character part of the skin id changes. OnEnable
 * applies the inspector skin and animation only until a successful UpdateView has run.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using QuabeRex;

public class CharacterUISpine : MonoBehaviour {

    public string initSkinId;
    public string initAnimationName;
    public bool loop;

    Spine.Unity.SkeletonGraphic _sg;
    string _currCharacterId = string.Empty;

    bool _init = false;
    void OnEnable()
    {
        if(!_init)
        {
            UpdateView(initSkinId, initAnimationName, loop);
        }
    }

    public bool UpdateView(string skinId_, string animationName_, bool loop_)
    {
        if(string.IsNullOrEmpty(skinId_) || string.IsNullOrEmpty(animationName_))
        {
            return false;
        }

        // The character id is the text before the first underscore: "hero_red" gives "hero".
        // Another skin of the same character reuses the existing graphic.
        int pos = skinId_.IndexOf('_');
        string characterId = skinId_.Substring(0, pos);

        if (_sg != null && _currCharacterId != characterId)
        {
            GameObject.Destroy(_sg.gameObject);
            _sg = null;
            _currCharacterId = string.Empty;
        }

        if (_sg == null)
        {
            _sg = AssetUtility.CreateCharacterSkeletonGraphic(characterId);
            if (_sg == null)
                return false;

            _currCharacterId = characterId;

            _sg.transform.SetParent(transform, false);
        }

        // A valid graphic is set to the skin and posed on the animation right away. Otherwise the
        // values are stored as its starting skin and animation, for Spine to apply when it
        // initialises.
        if (_sg.IsValid)
        {
            _sg.Skeleton.SetSkin(skinId_);

            var animation = _sg.SkeletonData.FindAnimation(animationName_);
            _sg.AnimationState.SetAnimation(0, animation, loop_);
            _sg.Skeleton.PoseWithAnimation(animation);
        }
        else
        {
            _sg.initialSkinName = skinId_;
            _sg.startingAnimation = animationName_;
            _sg.startingLoop = loop_;
        }

        // Set only on success, so an empty skin or animation, or a failed creation, lets the next
        // OnEnable try the inspector values again.
        _init = true;
        return true;
    }
}
