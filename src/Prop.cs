/*
 * Drives one pre-level booster slot. SetModel stores a copy of a StartPropModel, marks
 * hideUnlimited from the tutorial state, writes the count label and calls UpdateView. UpdateView
 * switches backgrounds, icon shading and overlays by lock state, unlimited time, count and use.
 * Update refreshes the unlimited countdown each frame and redraws once the countdown runs out.
 * Clicks go to the single registered handler.
 */
using UnityEngine;
using UnityEngine.UI;
using System;


public class Prop : MonoBehaviour
{
    [HideInInspector]
    public int uiIndex;

    [SerializeField]
    Material grayScaleMat;

    [SerializeField]
    GameObject bgGray;
    [SerializeField]
    GameObject bgNormal;
    [SerializeField]
    GameObject bgUnlimited;
    [SerializeField]
    GameObject lockImg;
    [SerializeField]
    Image propIcon;
    [SerializeField]
    Text numLabel;
    [SerializeField]
    GameObject numView;
    [SerializeField]
    GameObject addView;
    [SerializeField]
    GameObject selectedView;
    [SerializeField]
    GameObject unlimitedObj;
    [SerializeField]
    Text unlimitedRemainTime;
    public StartPropDes description;

    /// <summary>
    /// Holds one handler. RegistTouchHander replaces any earlier one.
    /// </summary>
    Action<Prop> touchHander;
    [HideInInspector]
    public StartPropModel model;

    [SerializeField]
    TutorialedObj totor;

    /// <summary>
    /// While true, SetModel sets hideUnlimited. unlimitedRemainTime then reads 0 and the slot is
    /// drawn without its unlimited timer.
    /// </summary>
    bool _isInTutorial = false;

    void Awake()
    {
        totor.onBegin += OnTutorialBegin;
        totor.onBegin += OnTutorialEnd;
    }

    void OnDestroy()
    {
        // Removes the handlers added in Awake, so the tutorial object keeps no reference to this
        // destroyed slot.
        totor.onBegin -= OnTutorialBegin;
        totor.onBegin -= OnTutorialEnd;
    }

    void GrayImage(Image image)
    {
        if (grayScaleMat != null)
            image.material = grayScaleMat;
    }

    void UnGrayImage(Image image)
    {
        // Puts back the Image's default material, which undoes GrayImage.
        image.material = image.defaultMaterial;
    }

    void OnTutorialBegin()
    {
        // Re-applies the current model so its hideUnlimited flag follows the new tutorial state.
        // This is skipped while the type is None, which means no model has been set.
        _isInTutorial = true;
        if (model.type != StartPropType.None)
        {
            SetModel(model);
        }

    }

    void OnTutorialEnd()
    {
        _isInTutorial = false;
    }

    void Update()
    {
        // A type of None means no model has been set yet, so there is nothing to refresh.
        if(model.type == StartPropType.None)
        {
            return;
        }
        if (model.unlimitedRemainTime > 0)
        {
            unlimitedRemainTime.text = UserInfo.FormatUnlimitedTime((int)model.unlimitedRemainTime);
        }
        else
        {
            // When the timer reaches 0 while the unlimited overlay is still on, UpdateView runs
            // once. Every branch without a timer turns unlimitedObj off, so this happens only
            // once.
            if (unlimitedObj.activeSelf) UpdateView();
        }
    }

    /// <summary>
    /// Locked slots get the gray icon and gray background and are never shown as selected. They
    /// then show the timer, the count or the lock icon, in that priority. Unlocked slots show the
    /// unlimited background and timer, or else the normal background with the selected mark, the
    /// add button or the count.
    /// </summary>
    public void UpdateView()
    {
        description.Hide();

        if (model.locked)
        {
            GrayImage(propIcon);
            bgGray.SetActive(true);
            bgNormal.SetActive(false);
            bgUnlimited.SetActive(false);

            selectedView.SetActive(false);

            // A locked slot with time left still shows its icon and timer, but the icon stays
            // grayed.
            if (model.unlimitedRemainTime > 0)
            {
                lockImg.SetActive(false);
                addView.SetActive(false);
                numView.SetActive(false);
                unlimitedObj.SetActive(true);
                propIcon.gameObject.SetActive(true);
            }
            else if (model.num > 0)
            {
                lockImg.SetActive(false);
                unlimitedObj.SetActive(false);
                addView.SetActive(false);
                numView.SetActive(true);
                propIcon.gameObject.SetActive(true);
            }
            else
            {
                lockImg.SetActive(true);
                propIcon.gameObject.SetActive(false);

                unlimitedObj.SetActive(false);
                addView.SetActive(false);
                numView.SetActive(false);
            }

        }
        else
        {

            UnGrayImage(propIcon);

            lockImg.SetActive(false);
            bgGray.SetActive(false);
            bgNormal.SetActive(false);
            propIcon.gameObject.SetActive(true);

            if (model.unlimitedRemainTime > 0)
            {
                unlimitedObj.SetActive(true);
                bgUnlimited.SetActive(true);
                bgNormal.SetActive(false);

                selectedView.SetActive(false);
                addView.SetActive(false);
                numView.SetActive(false);
                propIcon.gameObject.SetActive(true);
            }
            else
            {
                unlimitedObj.SetActive(false);

                bgNormal.SetActive(true);
                bgUnlimited.SetActive(false);

                if (model.isUsed)
                {
                    selectedView.SetActive(true);
                    addView.SetActive(false);
                    numView.SetActive(false);
                }
                else
                {
                    selectedView.SetActive(false);
                    // A count of zero or below shows the add button in place of the count.
                    if (model.num <= 0)
                    {
                        addView.SetActive(true);
                        numView.SetActive(false);
                    }
                    else
                    {
                        numView.SetActive(true);
                        addView.SetActive(false);
                    }
                }
            }
        }
    }

    public void SetModel(StartPropModel model)
    {
        this.model = model;
        // StartPropModel is a struct, so this change affects only the stored copy and not the
        // caller's value.
        this.model.hideUnlimited = _isInTutorial;
        // Passing true lets GetComponentInChildren find the label even while numView is inactive.
        numView.GetComponentInChildren<Text>(true).text = model.num.ToString();
        UpdateView();
    }

    public void RegistTouchHander(Action<Prop> onTouch)
    {
        this.touchHander = onTouch;
    }

    public void OnClick()
    {
        if (touchHander != null) touchHander(this);
    }
}
