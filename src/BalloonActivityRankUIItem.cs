/*
 * Fills one rank-list row from a rank entry: ranks 1 to 3 get their own badge and box, later ranks
 * show the number instead, and the entry sets the head icon and name itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class BalloonActivityRankUIItem : MonoBehaviour
{
    public GameObject rankingFirst;
    public GameObject rankingSecond;
    public GameObject rankingThird;
    public Text rankingNumber;

    public Image headIcon;
    public Text userName;
    public Text collectNum;

    public GameObject boxGold;
    public GameObject boxSilver;
    public GameObject boxBronze;
    public GameObject boxWooden;

    private BalloonActivityUserModel.RankListItemData _data;
    public void SetData(BalloonActivityUserModel.RankListItemData data)
    {
        _data = data;

        // Exactly one of badge or number shows for ranks 1 and up; rank 0 or below shows neither.
        rankingFirst.SetActive(data.rank == 1);
        rankingSecond.SetActive(data.rank == 2);
        rankingThird.SetActive(data.rank == 3);
        rankingNumber.gameObject.SetActive(data.rank > 3);
        rankingNumber.text = data.rank.ToString();
        collectNum.text = data.bombCount.ToString();

        boxGold.SetActive(data.rank == 1);
        boxSilver.SetActive(data.rank == 2);
        boxBronze.SetActive(data.rank == 3);
        // The wooden box covers ranks 4 to 15, so rank 16 and beyond, like rank 0 or below, shows
        // no box.
        boxWooden.SetActive(data.rank > 3 && data.rank <= 15);

        data.SetHeadIconAndName(headIcon, userName);
    }

    public BalloonActivityUserModel.RankListItemData GetData()
    {
        return _data;
    }
}
