/*
 * Reads one grid result from JSON: extra moves, a cutscene type, a skin and an optional award.
 * SerializeToJson writes the same keys back, so the result can be read again by this constructor.
 */
using QuabeRex;
using QuabeRex.Utils;

/// <summary>
/// マスの設定。
/// </summary>
public class BoardGameActivityRandomGridConfig
{
    public BoardGameActivityRandomGridConfig(MTJSONObject json)
    {
        // A missing move or cutscene becomes -1.
        AddMove = json.GetInt("move", -1);
        Cutscene = json.GetInt("cutscene", -1);
        Skin = json.GetString("skin");

        // The award is built only when the key exists; otherwise it stays null.
        if (json.Get("award") == null)
        {
            Award = null;
        }
        else
        {
            Award = new SystemAwardItem(json.Get("award"));
        }
    }

    /// <summary>
    /// 追加移動回数。
    /// </summary>
    public int AddMove { get; private set; }

    /// <summary>
    /// 指定回ロール・Cutscene。
    /// </summary>
    public int Cutscene { get; private set; }

    /// <summary>
    /// ロール報酬。
    /// </summary>
    public SystemAwardItem Award { get; private set; }

    /// <summary>
    /// スキン。
    /// </summary>
    public string Skin { get; private set; }

    /// <summary>
    /// JSONのシリアライズ。
    /// </summary>
    public MTJSONObject SerializeToJson()
    {
        MTJSONObject jsonObj = MTJSONObject.CreateDict();
        jsonObj.Set("move", AddMove);
        jsonObj.Set("cutscene", Cutscene);
        jsonObj.Set("skin", Skin);
        // Without an award the key is left out, so reading back gives null again.
        if (Award != null)
        {
            jsonObj.Set("award", Award.SerializeToJson());
        }

        return jsonObj;
    }

    public override string ToString()
    {
        return string.Format("move = {0}, cutscene = {1}, skin = {2}, award = {3}",
            AddMove, Cutscene, Skin, Award);
    }
}
