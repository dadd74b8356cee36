using QuabeRex.Utils;

/// <summary>
/// An announcement from the server, shown as a letter; a lower Priority is more urgent.
/// </summary>
public class ImportantMessageData : MailData
{
    public int Priority { get; private set; }

    /// <summary>
    /// Reads one message: "id", "title", "content", "priority", "sendTime", "attachment" and
    /// "urlList".
    /// </summary>
    public static ImportantMessageData CreateImportantMailFromServer(MTJSONObject json)
    {
        ImportantMessageData mail = new ImportantMessageData();
        mail.ID = json.GetString("id", string.Empty);
        mail.FromUid = string.Empty;
        mail.FromFbId = string.Empty;
        mail.FromName = string.Empty;
        mail.SendTime = json.GetInt("sendTime", 0);
        mail.mailType = EMailType.ImportantMesage;
        mail._title = GameConfig.FormateString(json.GetString("title", string.Empty), null);
        mail.content = GameConfig.FormateString(json.GetString("content", string.Empty), null);
        mail.Attachment = json.GetString("attachment", string.Empty);
        mail.Priority = json.GetInt("priority", 0);
        MTJSONObject urls = json.Get("urlList");
        mail.urlList = new string[urls != null && urls.isList ? urls.count : 0];
        for (int i = 0; i < mail.urlList.Length; i++)
        {
            mail.urlList[i] = urls[i].s;
        }
        mail.receiveTime = (int)TimeUtil.GetUTCTimestamp(true);
        mail.IsNew = true;
        return mail;
    }
}
