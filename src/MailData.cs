/*
 * Mail model that covers server mail, social requests and locally configured mail, with a factory
 * for each source and a JSON round trip for local caching. Server mail goes through
 * CreateMailFromServer, which parses a pipe-delimited content string into a title and a body.
 * Local mail is built from config ids, and cached mail is restored by CreateMailFromJson from the
 * keys that SerializeToJson writes. Display text is resolved when read: local mail translates
 * stored language keys, and social types fill localized templates with the filtered sender name.
 * The reward attached to a mail is built on demand from its type and attachment string.
 */
using UnityEngine;
using QuabeRex;
using System;
using QuabeRex.Utils;

public class MailData
{
    /// <summary>
    /// Values are stored as ints in JSON. MtMail is 0, so a missing type reads as MtMail, and the
    /// unnumbered members that follow take the values 1 to 5.
    /// </summary>
    public enum EMailType
    {
        LocalMail = -1,
        MtMail = 0,
        FriendRequest,   // friend request
        ReceiveLive,          // receive live
        AskForLive,          // request for live 
        BestFriendNotify, // notify choose best friend
        ImportantMesage, //important message
    };

    // 从服务器来的邮件数据
    public MailData.EMailType mailType { get; protected set; } // 邮件类型#=======此处为后面扩展的type
    public string ID { get; protected set;} // 邮件ID
    public string FromUid { get; protected set; } // 发送者的uid
    public string FromFbId { get; protected set; } // FromFbId
    public string FromName { get; protected set; } // 发送玩家的昵称名字
    public int SendTime { get; protected set; }  // 发送时间
    /// <summary>
    /// Reward descriptor passed to SystemAwardItem; when it is empty, the reward-bearing types
    /// return no award.
    /// </summary>
    public string Attachment ; // 附件 圣诞活动没有使用 随便填     
    public int AvatarId;//头像
    // 以上是所有邮件公共的数据
    public int receiveTime { get; protected set; }
    public string[] urlList {get; protected set;}

    /// <summary>
    /// For the cn, zh and ja language codes, spaces in the sender name become non-breaking spaces.
    /// The name then goes through the swear-word filter and fills a localized template chosen by
    /// type. For local mail, _title is itself a language key whose text serves as the template; the
    /// other types return _title as stored.
    /// </summary>
    public string title
    {
        get 
        {
            string name = FromName;
            if (FromName != null)
            {
                if (LangConfig.Current.CurLangCode == "cn" || 
                    LangConfig.Current.CurLangCode == "zh" ||
                    LangConfig.Current.CurLangCode == "ja")
                {
                name = name.Replace(' ', '\u00A0');
                }
            }
            
            string fromName = SwearWordsConfig.Current.SwearWordsFilter(name);
            switch (mailType) 
            {
            case EMailType.FriendRequest: {
                    string msgTemplate = LangConfig.Current.GetLangByKey("Letter.FriendRequest");
                    return string.Format(msgTemplate, fromName);
                }
            case EMailType.ReceiveLive: {
                    string msgTemplate = LangConfig.Current.GetLangByKey("Letter.GiveLife");
                    return string.Format(msgTemplate, fromName);
                }
            case EMailType.AskForLive: {
                    string msgTemplate = LangConfig.Current.GetLangByKey("Letter.AskforLife");
                    return string.Format(msgTemplate, fromName);
                }
            case EMailType.BestFriendNotify: {
                    string msgTemplate = LangConfig.Current.GetLangByKey("Letter.addBestFriend");
                    return string.Format(msgTemplate, fromName);
                }
            case EMailType.LocalMail: {
                    string title = LangConfig.Current.GetLangByKey(_title);
                    return string.Format(title, fromName);
                } 
            }
            return _title;
        }
    }
    protected string _title;
    private int _maxNum;
    public int maxNum
    {
        get { return _maxNum; }
        set { _maxNum = value; }
    }
    private string _content;
    /// <summary>
    /// Local mail stores a language key here and returns its translation. contentLangKey always
    /// exposes the raw stored value.
    /// </summary>
    public string content
    {
        get {
            if (mailType == EMailType.LocalMail)
            {
                return LangConfig.Current.GetLangByKey(_content);
            }
            return _content;
        }
        protected set { _content = value; }
    }
    public string contentLangKey
    {
        get { return _content; }
    }
    public bool IsLocalMail
    {
        get { return mailType == EMailType.LocalMail; }
    }
    /// <summary>
    /// True only for MtMail, local and important-message mail; the four social types return false.
    /// </summary>
    public bool HaveContent
    {
        get { return mailType == EMailType.MtMail || 
                mailType == EMailType.LocalMail || mailType == EMailType.ImportantMesage;}
    }

    /// <summary>
    /// Maps the mail type to a tracking source. Received-life mail always yields a fixed energy
    /// award and ignores Attachment. Friend request, ask-for-life and best-friend mail return null,
    /// as do the other types when Attachment is empty.
    /// </summary>
    public SystemAwardItem systemAwardItem
    {
        get
        {
            TrackGotSource source = TrackGotSource.none;
            switch (mailType)
            {
                case MailData.EMailType.LocalMail:
                    {
                        source = TrackGotSource.MailLocal;
                        break;
                    }
                case MailData.EMailType.MtMail:
                    {
                        source = TrackGotSource.MailMt;
                        break;
                    }
                case EMailType.ReceiveLive:
                    {
                        source = TrackGotSource.MailSend;
                        return new SystemAwardItem(SysteItemType.Energy, 0, 1)
                        {
                            trackSource = source
                        };
                    }
                case EMailType.ImportantMesage:
                    {
                        source = TrackGotSource.ImportantMsg;
                        break;
                    }
                default:
                    break;
            }

            if (source == TrackGotSource.none || string.IsNullOrEmpty(Attachment))
            {
                return null;
            }
            return new SystemAwardItem(Attachment, source);
        }
    }

    /// <summary>
    /// Starts as true, and this value is also the fallback when cached JSON has no isNew key.
    /// </summary>
    private bool _isNew = true;
    public bool IsNew
    {
        get { return _isNew; }
        set { _isNew = value; }
    }

    /// <summary>
    /// Protected, so instances come only from the static factories below or from subclasses.
    /// </summary>
    protected MailData() { }
    #region Json 序列化与反序列化
    /// <summary>
    /// Reads the same keys SerializeToJson writes. AvatarId, isNew and maxNum keep their current
    /// values when their key is missing.
    /// </summary>
    public void DeserializeFromJson(MTJSONObject curJson)
    {
        ID = curJson.GetString("id", string.Empty);
        FromUid = curJson.GetString("fromUid", string.Empty);
        FromFbId = curJson.GetString("fromfbId", string.Empty);
        FromName = curJson.GetString("name", string.Empty);
        SendTime = curJson.GetInt("sendTime", 0);
        mailType = (EMailType)curJson.GetInt("type", 0);
        // 以上是所有邮件公共的数据
        _title = curJson.GetString("title", string.Empty);
        _content = curJson.GetString("content", string.Empty);
        Attachment = curJson.GetString("attachment", string.Empty);
        AvatarId = curJson.GetInt("avatarId", AvatarId);
        _isNew = curJson.GetBool("isNew", _isNew);
        _maxNum = curJson.GetInt("maxNum", _maxNum);
        var urls = curJson.Get("urlList").list;
        urlList = new string[urls.Count];
        // The loop runs backwards but fills by index, so the list keeps its original order.
        for (int i = urls.Count - 1; i >= 0; i--)
        {
            urlList[i] = urls[i].s;
        }
        receiveTime = curJson.GetInt("receiveTime", 0);
    }
    /// <summary>
    /// Writes the stored fields rather than the resolved properties. Local mail therefore keeps its
    /// language keys and is translated again after it is reloaded.
    /// </summary>
    public MTJSONObject SerializeToJson()
    {
        // ！！注意 object~ 这几个字段与C#类里几个 protected字段 不完全相同..处理的时候 需要注意
        MTJSONObject mailDataSerialize = MTJSONObject.CreateDict();
        mailDataSerialize.Set("id", ID);
        mailDataSerialize.Set("fromUid", FromUid);
        mailDataSerialize.Set("fromfbId", FromFbId);
        mailDataSerialize.Set("name", FromName);
        mailDataSerialize.Set("sendTime", SendTime);
        // 以上是所有邮件公共的数据
        mailDataSerialize.Set("type", (int)mailType);
        mailDataSerialize.Set("sendTime", SendTime);
        mailDataSerialize.Set("title", _title);
        mailDataSerialize.Set("content",_content);
        mailDataSerialize.Set("attachment",Attachment);
        mailDataSerialize.Set("sendTime",SendTime);
        mailDataSerialize.Set("avatarId", AvatarId);
        mailDataSerialize.Set("isNew", _isNew);
        mailDataSerialize.Set("maxNum", _maxNum);
        var urls = MTJSONObject.CreateList();
        // urlList is null when the server or config gave no list; it is then written as an
        // empty list.
        foreach (var item in urlList ?? new string[0])
        {
            urls.Add(item);
        }
        mailDataSerialize.Set("urlList", urls);
        mailDataSerialize.Set("receiveTime", receiveTime);
        return mailDataSerialize;
    }
    #endregion
    #region 读服务器邮件 本地缓存邮件 测试用邮件
    public static MailData CreateMailFromServer(MTJSONObject JsonFromServer)
    {
        MailData mail = new MailData();

        mail.ID = JsonFromServer.GetString("id", string.Empty);
        mail.FromUid = JsonFromServer.GetString("fromUid", string.Empty);
        mail.FromFbId = JsonFromServer.GetString("fromfbId", string.Empty);
        mail.FromName = JsonFromServer.GetString("name", string.Empty);
        mail.SendTime = JsonFromServer.GetInt("sendTime", 0);
        mail.mailType = (EMailType)JsonFromServer.GetInt("type", 0);
        // 以上是所有邮件公共的数据
        mail.Attachment = JsonFromServer.GetString("attachment", string.Empty);
        mail.AvatarId = JsonFromServer.GetInt("avatarId", mail.AvatarId);
        string contentStr = JsonFromServer.GetString("newContent", string.Empty);
        // A triple pipe is rewritten as '#||'. The first segment then contains '#' and is split on
        // '#' instead of '|'.
        if (contentStr.Contains("|||")) {
            contentStr = contentStr.Replace("|||", "#||");
        }
        // Example: "Hi|Body\n||Line2" splits into ["Hi|Body\n", "Line2"], and the first segment
        // splits into ["Hi", "Body\n"]. The title becomes "Hi" and the content "Body". The loop
        // below then appends "|Line2", giving "Body|Line2".
        var split = contentStr.Split(new string[] {"||"}, StringSplitOptions.None);
        var split1 = split[0].Split(new char[] {'|'});
        if (split[0].Contains("#")) {
            split1 = split[0].Split(new char[] {'#'});
        }
        // When the first segment has no separator, the title is empty and the whole segment
        // becomes the content. A single trailing newline is dropped from each segment.
        if (split1.Length>1) {
            mail._title = split1[0];
            if (split1[1].EndsWith("\n"))
            {
                mail.content = mail.content + split1[1].Substring(0, split1[1].Length - 1);
            } else {
                mail.content = mail.content + split1[1];
            }
        } else {
            mail._title = string.Empty;
            if (split1[0].EndsWith("\n")) {
                mail.content = mail.content + split1[0].Substring(0, split1[0].Length - 1);
            } else {
                mail.content = mail.content + split1[0];
            }
        }
        for (int i = 1; i < split.Length; i++) {
            if (split[i].EndsWith("\n")) {
                mail.content = mail.content + "|" + split[i].Substring(0, split[i].Length - 1);
            } else {
                mail.content = mail.content + "|" + split[i];
            }
        }
        mail._title = GameConfig.FormateString(mail._title, null);
        mail.content = GameConfig.FormateString(mail.content, null);
        // A null list leaves urlList null, which SerializeToJson writes as an empty list.
        var urls = JsonFromServer.Get("urlList").list;
        if (urls!=null) {
            mail.urlList = new string[urls.Count];
            for (int i = urls.Count - 1; i >= 0; i--) {
                mail.urlList[i] = urls[i].s;
            }
        }
        // The receive time is stamped locally at creation, and every server mail starts as new
        // with maxNum 0.
        mail.receiveTime = (int)TimeUtil.GetUTCTimestamp(true);
        mail.IsNew = true;
        mail.maxNum = 0;
        return mail;
    }
    public static MailData CreateMailFromJson(MTJSONObject JsonFromLocal)
    {
        MailData mail = new MailData();
        mail.DeserializeFromJson(JsonFromLocal);
        return mail;
    }
    // 创建本地邮件
    public static MailData CreateMailFromConfig(string _id)
    {
        // Returns null for an id that LocalMailsConfig does not know.
        MTJSONObject mailConfig = LocalMailsConfig.Instance.GetLocalMailData(_id);
        if (mailConfig == null)
        {
            return null;
        }
        MailData mail = new MailData();
        mail.ID = _id;
        // With two or more parts, the first is the title key, the second the content key, and any
        // further parts are ignored. A single part, including an empty Content string, serves as
        // both.
        string[] contentStr = mailConfig.GetString("Content", string.Empty).Split(new char[] { '|' });
        if (contentStr.Length>3) {
            mail._title = contentStr[0];
            mail.content = contentStr[1];
        }else if (contentStr.Length>2) {
            mail._title = contentStr[0];
            mail.content = contentStr[1];
        }else if (contentStr.Length>1) {
            mail._title = contentStr[0];
            mail.content = contentStr[1];
        }else if (contentStr.Length>0) {
            mail.content = contentStr[0];
            mail._title = contentStr[0];
        }
        mail.Attachment = mailConfig.GetString("Attachment", string.Empty);
        mail.maxNum = mailConfig.GetInt("maxNum", 0);
        var urls = mailConfig.Get("Photo").list;
        if (urls!=null) {
            mail.urlList = new string[urls.Count];
            for (int i = urls.Count - 1; i >= 0; i--) {
                mail.urlList[i] = urls[i].s;
            }
        }
        mail.receiveTime = (int)TimeUtil.GetUTCTimestamp(true);
        mail.SendTime = mail.receiveTime;
        mail.mailType = EMailType.LocalMail;
        mail.IsNew = true; 
        return mail;
    }
    /// <summary>
    /// The id takes the counter's value before the increment, and receiveTime adds the value after
    /// it. The first call gives testMail_1000 with a time of now plus 1001, so successive test
    /// mails get increasing times.
    /// </summary>
    public static MailData CreateMailForTest(EMailType type)
    {
        MailData mail = new MailData();
        mail.ID = "testMail_" + (testID++);
        mail._title = "title_" + mail.ID;
        mail.content = "content_" + mail.ID;
        mail.Attachment = "5-1-30";
        mail.urlList = new string[2];
        mail.urlList[0] = "http://v1.qzone.cc/pic/201303/19/14/18/5148034b557ab512.jpg%21600x600.jpg";
        mail.urlList[1] = "http://img3.3lian.com/2013/c3/68/d/55.jpg";
        mail.receiveTime = (int)TimeUtil.GetUTCTimestamp(true) + testID;
        mail.SendTime = mail.receiveTime;
        mail.mailType = type;
        return mail;
    }

    public static MailData CreateMailForCheat(EMailType type, string title, string content)
    {
        MailData mail = new MailData();
        mail.ID = "CheatMail_" + (testID++);
        // Literal backslash-n pairs typed into the content become real newlines.
        content = content.Replace("\\n", "\n");
        mail._title = "[CheatMail] " + title;
        mail.content = content;
        mail.urlList = new string[2];
        mail.urlList[0] = "http://v1.qzone.cc/pic/201303/19/14/18/5148034b557ab512.jpg%21600x600.jpg";
        mail.urlList[1] = "http://img3.3lian.com/2013/c3/68/d/55.jpg";
        mail.receiveTime = (int)TimeUtil.GetUTCTimestamp(true);
        mail.SendTime = mail.receiveTime;
        mail.mailType = type;
        return mail;
    }
    /// <summary>
    /// Shared counter for test and cheat mail ids, starting at 1000. Being static and unsaved, it
    /// restarts at 1000 each run.
    /// </summary>
    static int testID = 1000;
    #endregion

}
