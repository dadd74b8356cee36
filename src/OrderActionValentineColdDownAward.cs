/// <summary>
/// When the Valentine bird's countdown ran out before the fifth day's award was claimed, the missed
/// award is sent as a local mail and its letter is shown; the bird then leaves the map.
/// </summary>
public class OrderActionValentineColdDownAward : IOrderAction
{
    public OrderActionValentineColdDownAward()
    {
    }

    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.ValentineColdDownAward;
    }

    public bool Execute()
    {
        ValentineSaleMapBirdController bird = ValentineSaleMapBirdController.Instance;
        if (bird == null || !bird.needGotFifthAward)
        {
            return false;
        }
        if (!GameManager.Instance.IsActiveMainMapScene() || MapManager.Current == null || MapManager.Current.IsPause())
        {
            return false;
        }
        bird.needGotFifthAward = false;
        BirdLoginUserModel model = BirdLoginController.Instance.GetUserModel();
        if (model.fifthGet)
        {
            bird.gameObject.SetActive(false);
            return false;
        }
        model.fifthGet = true;
        bird.gameObject.SetActive(false);
        MailData md = MailManager.current.AddLocalMail(ValentineSaleMapBirdController.MissingMaxAwardMailId);
        GameManager.Instance.SaveData();
        if (md == null)
        {
            return false;
        }
        MailManager.current.ShowMailLetterPaper(md, true);
        return true;
    }
}
