/// <summary>
/// 单例监听画面。
/// </summary>
using System.Collections;
using UnityEngine;
using QuabeRex;
using QuabeRex.Actions;

/// <summary>
/// Finds loaded textures whose names contain a searched string and logs those found in the wrong
/// scene. It can also walk map and level scenes in turn to run the check.
/// </summary>
public class ResourceCheckManager : Singleton<ResourceCheckManager>
{
    private bool _shouldInMap;
    private bool _finishCheck;
    private bool _init;
    /// <summary>
    /// Fields are split by '|'. A first field of "0" means the textures belong to the map only, and
    /// the last field is the substring searched for in texture names.
    /// </summary>
    private string _textureName = string.Empty;

    private int _beginLevel = 1;

    public void Init(string texName)
    {
        Reset();
        _textureName = texName;
        StopCoroutine("DelayRunRobot");
    }
    public void RunRobot(int beginLevel)
    {
        Reset();
        _beginLevel = beginLevel;
        StartCoroutine(DelayRunRobot());
    }

    /// <summary>
    /// Runs the check at once, then clears _finishCheck, so the robot loop waits for a later check.
    /// </summary>
    private void Reset()
    {
        _init = true;
        DelayCheckTextureInMemory();
        _finishCheck = false;
    }

    /// <summary>
    /// For each level from _beginLevel up to the highest opened one, loads the map and then that
    /// level. Each time it waits until a check sets _finishCheck, plus one second.
    /// </summary>
    private IEnumerator DelayRunRobot()
    {
        if (string.IsNullOrEmpty(_textureName)) yield break;

        while (_beginLevel <= LevelSetConfig.Current.MaxOpenedLevel)
        {
            _finishCheck = false;
            GameManager.Instance.GotoMapScene(TrackChangeMapActionType.FreshScene);
            while (!_finishCheck)
            {
                yield return null;
            }
            yield return new WaitForSeconds(1f);
            _finishCheck = false;
            GameManager.Instance.GotoLevelScene(_beginLevel);
            while (!_finishCheck)
            {
                yield return null;
            }
            yield return new WaitForSeconds(1f);
            _beginLevel++;
        }
    }

    /// <summary>
    /// Runs the check three seconds after the call.
    /// </summary>
    public void CheckTextureInMemory()
    {
        base.gameObject.RunActions(new MTDelayTime(3f), new MTCallFunc(DelayCheckTextureInMemory));
    }

    private void DelayCheckTextureInMemory()
    {
        if (!_init || string.IsNullOrEmpty( _textureName)) return;
        string[] fields = _textureName.Split('|');
        _shouldInMap = (fields[0] == "0") ? true : false;
        string searchingPath = fields[fields.Length - 1];

        string curScene = GameManager.Instance.isMapScene() ? "Map" : "Level";
        var objs = Resources.FindObjectsOfTypeAll(typeof(UnityEngine.Texture));
        
        foreach (var item in objs)
        {
            string name = item.name;
            if (name.Contains(searchingPath))
            {
                if (_shouldInMap && curScene == "Level")
                {
                    MTDebug.LogErrorFormat("{0} should not in Level.........", name);
                }
                else if (!_shouldInMap && curScene == "Map")
                {
                    MTDebug.LogErrorFormat("{0} should not in Map.........", name);
                }
            }
        }

        _finishCheck = true;
    }
}
