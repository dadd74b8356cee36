using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// The local mail table (localMails): the mails the game sends itself, by id; the columns are
/// KeylocalMailsEnum.
/// </summary>
public class LocalMailsConfig
{
    private static LocalMailsConfig _instance;
    public static LocalMailsConfig Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LocalMailsConfig();
            }
            return _instance;
        }
    }

    private Dictionary<string, MTJSONObject> _mails = new Dictionary<string, MTJSONObject>();

    private LocalMailsConfig()
    {
    }

    public void Init(bool fromEditorConfig)
    {
        Dictionary<string, MTJSONObject> rows = ConfigTableReader.GetRows(LocalMailsEnumsFileEnum.localMails.ToString(), fromEditorConfig);
        if (rows == null)
        {
            MTDebug.LogError("LocalMailsConfig::Init: Config is null.");
            _mails = new Dictionary<string, MTJSONObject>();
            return;
        }
        _mails = rows;
    }

    /// <summary>
    /// The row of the mail; null when the table has no such mail.
    /// </summary>
    public MTJSONObject GetLocalMailData(string id)
    {
        MTJSONObject mail;
        if (id != null && _mails.TryGetValue(id, out mail))
        {
            return mail;
        }
        return null;
    }
}
