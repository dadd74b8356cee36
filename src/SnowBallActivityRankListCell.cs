/*
 * Fills one row of the snowball rank list from a RankListItemData. Ranks 1 to 3 show their own
 * badge and gift box, ranks 4 to 15 share one numbered badge and gift box, and rank 16 and above
 * show a plain number only. Score, head icon and name are set for every row.
 */
using UnityEngine;
using UnityEngine.UI;

public class SnowBallActivityRankListCell : ActivityMagicRankList.ItemUIBase
{
    public GameObject firstRankObj;
    public GameObject secondRankObj;
    public GameObject thirdRankObj;
    public GameObject fifteenRankObj;
    public GameObject fifteenRankText;
    public Text otherRankObj;
    public Text scoreText;
    public Image headIcon;
    public Text userName;
    public GameObject firstGiftBox;
    public GameObject secondGiftBox;
    public GameObject thirdGiftBox;
    public GameObject fifteenGiftBox;
    private SnowBallActivityUserModel.RankListItemData _data;

    
    public override void SetData(ActivityMagicRankList.ItemDataBase data)
    {
        // Expects SnowBallActivityUserModel.RankListItemData; any other type gives null here.
        _data = data as SnowBallActivityUserModel.RankListItemData;
        firstRankObj.SetActive(_data.rank == 1);
        firstGiftBox.SetActive(_data.rank == 1);
        secondRankObj.SetActive(_data.rank == 2);
        secondGiftBox.SetActive(_data.rank == 2);
        thirdRankObj.SetActive(_data.rank == 3);
        thirdGiftBox.SetActive(_data.rank == 3);
        if (_data.rank >= 4 && _data.rank <= 15)
        {
            fifteenRankObj.SetActive(true);
            fifteenRankText.GetComponent<Text>().text = _data.rank.ToString();
            fifteenGiftBox.SetActive(true);
        }
        else
        {
            fifteenRankObj.SetActive(false);
            fifteenGiftBox.SetActive(false);
        }

        // Example: rank 16 shows only this text, while rank 0 or below leaves every rank marker
        // hidden.
        if (_data.rank >= 16)
        {
            otherRankObj.gameObject.SetActive(true);
            otherRankObj.text = _data.rank.ToString();
        }
        else
        {
            otherRankObj.gameObject.SetActive(false);
        }

        scoreText.text = _data.scoreCount.ToString();

        _data.SetHeadIconAndName(headIcon, userName);
    }

    public override ActivityMagicRankList.ItemDataBase GetData()
    {
        return _data;
    }
}
