/*
 * Loads the tutorial table into a list sorted by tutoIndex and shows at most one step at a time.
 * CheckActive and TutoDone pick a step with FindStep and hand it to ShowStepLater, which sets
 * _current at once and starts a coroutine that waits the summed delays. The coroutine then
 * resolves the step's object names through the registered TutorObj sources and instantiates a
 * TutorLayer from Resources. Because _current is set before the layer exists, a step counts as
 * running during its wait, and CheckActive without force is refused then. CloseCurrent stops the
 * wait and destroys the layer; UnRegist triggers it when a screen the step depends on goes away.
 */
using System.Collections;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine;

/// <summary>
/// Runs the tutorial steps of the "tutoConf" table. A step belongs to a scene (0 map, 1 level
/// start box, 2 level) and a level; screens register the objects the steps may highlight
/// (TutorObj) and ask CheckActive for their scene. One step shows at a time in a TutorLayer; it
/// ends with TutoDone (or a tap, when its trigger is 0), and a step with actNext goes on with its
/// nextIndex step. Steps marked isShowOnce are remembered on the device and not shown again.
/// </summary>
public class TutorManager : Singleton<TutorManager>
{
    public const string CONF_NAME = "tutoConf";

    /// <summary>
    /// One row of the tutorial table.
    /// </summary>
    public class TutoStep
    {
        public int id;
        public int actLv;
        public int actScene;
        public int tutoIndex;
        /// <summary>
        /// Defaults to -1, which FindStep reads as "first step not yet shown" rather than a fixed
        /// index.
        /// </summary>
        public int nextIndex;
        public bool actNext;
        public float delayActive;
        public bool isBlock;
        public int trigger;
        public bool tiggermove;
        public int resetIndex;
        public bool isMask;
        /// <summary>
        /// Seconds after the layer shows (and again after its text panel slides in) during which
        /// TutorLayer ignores taps.
        /// </summary>
        public float touchDelay;
        public int tutoType;
        public float delayShow;
        /// <summary>
        /// Each entry is (row, col) as parsed by ParseCells; CheckCellHighlight compares against
        /// it.
        /// </summary>
        public List<Vector2> hightCells = new List<Vector2>();
        /// <summary>
        /// Turned into world positions for the hand; TutorLayer shows the hand only when there are
        /// at least two.
        /// </summary>
        public List<Vector2> ctrlCells = new List<Vector2>();
        /// <summary>
        /// Resolved through FindObject when the step shows; names that no source knows are dropped.
        /// </summary>
        public List<string> gameObjNames = new List<string>();
        public int introPos;
        public float introOffest;
        public bool showContinue;
        public Vector2 continuePos;
        public int arrowDir;
        public bool showCenterBox;
        public string title;
        public string desc;
        public string img;
        public int npc;
        public int npcPos;
        public bool showContinuebtn;
        public bool isShowOnce;
        public string useProp;
    }

    /// <summary>
    /// False while the level editor or a robot test plays, so no step shows.
    /// </summary>
    public bool active = true;

    /// <summary>
    /// The names under which the screens of scene 0, 1 and 2 offer their objects.
    /// </summary>
    private static readonly string[] SCENE_TUTOR_NAMES = { MapManager.TUTOR_NAME, LevelStartBase.TUTOR_START_NAME, LevelController.TUTOR_NAME };

    /// <summary>
    /// Static, so registrations made through the instance method Register stay in this one shared
    /// table. Registering the same name again replaces the earlier source.
    /// </summary>
    private static Dictionary<string, TutorObj> _tutorObjs = new Dictionary<string, TutorObj>();

    private List<TutoStep> _steps = new List<TutoStep>();
    private TutoStep _current;
    private TutorLayer _layer;
    /// <summary>
    /// Handle of the coroutine started by ShowStepLater; CloseCurrent and ShowStepLater stop it
    /// before replacing the step.
    /// </summary>
    private Coroutine _pending;

    public TutoStep CurrentStep
    {
        get { return _current; }
    }

    /// <summary>
    /// True while a step is shown.
    /// </summary>
    public static bool isTutorAct()
    {
        // Also true during the delay before the layer appears, since ShowStepLater sets _current
        // immediately.
        return Instance != null && Instance._current != null;
    }

    public static void UnRegist(string name)
    {
        _tutorObjs.Remove(name);
        // A step of the screen being left, or that shows objects of it, goes with it.
        if (Instance != null && Instance._current != null)
        {
            // CloseIfUsing reads _current's fields, so it must only run with a step set.
            Instance.CloseIfUsing(name);
        }
    }

    public void Init()
    {
        // Clearing first lets Init be called again to reload the table without duplicating steps.
        _steps.Clear();
        Dictionary<string, MTJSONObject> rows = Singleton<GameConfig>.Instance.GetConfigDic(CONF_NAME);
        if (rows != null)
        {
            foreach (KeyValuePair<string, MTJSONObject> row in rows)
            {
                _steps.Add(ParseStep(row.Key, row.Value));
            }
        }
        // Dictionary order is not defined, so the sort gives FindStep its scan order. List.Sort is
        // not stable, so steps sharing a tutoIndex may come in any order.
        _steps.Sort((a, b) => a.tutoIndex.CompareTo(b.tutoIndex));
    }

    public void Register(string name, TutorObj obj)
    {
        _tutorObjs[name] = obj;
    }

    /// <summary>
    /// Shows, after delay, the step of this scene and level with the given index, or with index -1
    /// the first one not yet shown. A running step is kept unless force is set.
    /// </summary>
    public void CheckActive(int actScene, float delay, int level, int tutoIndex, bool force)
    {
        // Either switch off blocks every step, including forced ones.
        if (!active || !Singleton<GameConfig>.Instance.enableTutor)
        {
            return;
        }
        if (_current != null && !force)
        {
            return;
        }
        TutoStep step = FindStep(actScene, level, tutoIndex);
        if (step == null)
        {
            return;
        }
        if (_current != null)
        {
            // With force, the running step and its layer go away before the new one is scheduled.
            CloseCurrent();
        }
        // For example, delay 0.5 with a step whose delayActive is 1 and delayShow is 0.2 waits 1.7
        // seconds.
        ShowStepLater(step, delay);
    }

    /// <summary>
    /// Ends the shown step, if any, and goes on with its next step when it asks for one.
    /// </summary>
    public void TutoDone()
    {
        if (_current == null)
        {
            return;
        }
        // Kept because CloseCurrent clears _current, and the next step is looked up from this
        // one's fields.
        TutoStep step = _current;
        CloseCurrent();
        if (step.actNext)
        {
            // Looked up in the same scene and level. If nextIndex is left at -1, this picks the
            // first step not yet shown rather than a fixed one.
            TutoStep next = FindStep(step.actScene, step.actLv, step.nextIndex);
            if (next != null)
            {
                // Zero extra delay, but the next step's own delayActive and delayShow still apply.
                ShowStepLater(next, 0f);
            }
        }
    }

    /// <summary>
    /// True when the shown step highlights the cell.
    /// </summary>
    public bool CheckCellHighlight(CellModel cell)
    {
        if (_current == null || cell == null)
        {
            return false;
        }
        for (int i = 0; i < _current.hightCells.Count; i++)
        {
            // The Vector2 holds whole numbers from ParseCells, so the int casts compare exactly.
            if ((int)_current.hightCells[i].x == cell.row && (int)_current.hightCells[i].y == cell.col)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Checks that the picture of every step exists; result names the missing ones.
    /// </summary>
    public bool CheckTutorImage(out string result)
    {
        List<string> missing = new List<string>();
        for (int i = 0; i < _steps.Count; i++)
        {
            string img = _steps[i].img;
            // An image already known to be missing is not loaded again. Images that exist are
            // loaded once for every step that names them.
            if (!string.IsNullOrEmpty(img) && !missing.Contains(img) && AssetUtility.CreateTutorImage(img) == null)
            {
                missing.Add(img);
            }
        }
        if (missing.Count == 0)
        {
            result = "Tutor images OK";
            return true;
        }
        result = "Tutor images missing: " + string.Join(",", missing.ToArray());
        return false;
    }

    private TutoStep FindStep(int actScene, int level, int tutoIndex)
    {
        // Steps are scanned in tutoIndex order. An explicit index returns the matching step even
        // if it was already shown once. With -1, the lowest-index step that is either not
        // isShowOnce or not yet recorded wins. For example, with index 0 (once, recorded) and
        // index 1 (once, not recorded), it returns 1.
        for (int i = 0; i < _steps.Count; i++)
        {
            TutoStep step = _steps[i];
            if (step.actScene != actScene || step.actLv != level)
            {
                continue;
            }
            if (tutoIndex >= 0)
            {
                if (step.tutoIndex == tutoIndex)
                {
                    return step;
                }
            }
            else if (!step.isShowOnce || !Singleton<GameManager>.Instance.User.HasCompletedTutorialId(step.id))
            {
                return step;
            }
        }
        return null;
    }

    private void ShowStepLater(TutoStep step, float delay)
    {
        // Only one show may be pending; an earlier step's wait is dropped in favour of this one.
        if (_pending != null)
        {
            StopCoroutine(_pending);
        }
        _current = step;
        // The total wait is the caller's delay plus the step's delayActive and delayShow.
        _pending = StartCoroutine(ShowStep(step, delay + step.delayActive + step.delayShow));
    }

    private IEnumerator ShowStep(TutoStep step, float delay)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        _pending = null;
        // If another step replaced this one during the wait, this show is abandoned.
        if (_current != step)
        {
            yield break;
        }
        // Recorded as soon as it shows, not when it ends. A once-step that gets interrupted is
        // therefore still skipped by later -1 lookups.
        if (step.isShowOnce)
        {
            Singleton<GameManager>.Instance.User.AddCompletedTutorialId(step.id);
        }

        // names and targets grow together, so TutorLayer.Show can pair names[i] with targets[i]
        // when adding mask holders.
        List<string> names = new List<string>();
        List<GameObject> targets = new List<GameObject>();
        for (int i = 0; i < step.gameObjNames.Count; i++)
        {
            GameObject obj = FindObject(step.gameObjNames[i]);
            if (obj != null)
            {
                names.Add(step.gameObjNames[i]);
                targets.Add(obj);
            }
        }

        GameObject prefab = Resources.Load<GameObject>(TutorLayer.PREFAB_PATH);
        if (prefab == null)
        {
            MTDebug.LogError("[TutorManager] Tutor layer not found: " + TutorLayer.PREFAB_PATH);
            // Clearing _current on failure makes isTutorAct false again, so a later CheckActive
            // can try another step.
            _current = null;
            yield break;
        }
        GameObject layerObj = Instantiate(prefab);
        _layer = layerObj.GetComponent<TutorLayer>();
        if (_layer == null)
        {
            MTDebug.LogError("[TutorManager] No TutorLayer on " + TutorLayer.PREFAB_PATH);
            Destroy(layerObj);
            _current = null;
            yield break;
        }
        _layer.Show(step, names, targets, GetCellPositions(step.ctrlCells));
    }

    private void CloseCurrent()
    {
        // Stopping the wait first keeps a pending ShowStep from creating a layer after the step
        // was closed.
        if (_pending != null)
        {
            StopCoroutine(_pending);
            _pending = null;
        }
        _current = null;
        if (_layer != null)
        {
            Destroy(_layer.gameObject);
            _layer = null;
        }
    }

    private void CloseIfUsing(string tutorObjName)
    {
        // actScene 0, 1 and 2 map to the map, level start box and level sources. Losing the source
        // of the step's own scene ends the step, and values past the array are skipped.
        if (_current.actScene < SCENE_TUTOR_NAMES.Length && SCENE_TUTOR_NAMES[_current.actScene] == tutorObjName)
        {
            CloseCurrent();
            return;
        }
        // UnRegist has already removed the source, so any object that can no longer be found means
        // the step loses a target and is closed.
        for (int i = 0; i < _current.gameObjNames.Count; i++)
        {
            if (FindObject(_current.gameObjNames[i]) == null)
            {
                CloseCurrent();
                return;
            }
        }
    }

    private static GameObject FindObject(string objName)
    {
        // The first source that knows the name wins. Dictionary order is not defined, so a name
        // offered by two sources may resolve to either.
        foreach (KeyValuePair<string, TutorObj> pair in _tutorObjs)
        {
            GameObject obj = pair.Value.GetObject(objName);
            if (obj != null)
            {
                return obj;
            }
        }
        return null;
    }

    /// <summary>
    /// World positions of grid cells of the running level.
    /// </summary>
    private static List<Vector3> GetCellPositions(List<Vector2> cells)
    {
        List<Vector3> positions = new List<Vector3>();
        // Outside a running level this returns an empty list, and TutorLayer then hides the hand.
        if (LevelController.Current == null || LevelController.Current.currGridView == null)
        {
            return positions;
        }
        for (int i = 0; i < cells.Count; i++)
        {
            // x is taken as row and y as column, matching ParseCells.
            positions.Add(LevelController.Current.currGridView.GetCellWorldPosition((int)cells[i].x, (int)cells[i].y));
        }
        return positions;
    }

    private static TutoStep ParseStep(string id, MTJSONObject row)
    {
        TutoStep step = new TutoStep();
        int rowId;
        // If the key is not a number, rowId stays 0 and serves only as the fallback when the row
        // has no id field.
        int.TryParse(id, out rowId);
        step.id = row.GetInt(KeytutoConfEnum.id.ToString(), rowId);
        step.actLv = row.GetInt(KeytutoConfEnum.actLv.ToString(), 0);
        step.actScene = row.GetInt(KeytutoConfEnum.actScene.ToString(), 0);
        step.tutoIndex = row.GetInt(KeytutoConfEnum.tutoIndex.ToString(), 0);
        step.nextIndex = row.GetInt(KeytutoConfEnum.nextIndex.ToString(), -1);
        step.actNext = row.GetBool(KeytutoConfEnum.actNext.ToString(), false);
        step.delayActive = row.GetFloat(KeytutoConfEnum.delayActive.ToString(), 0f);
        // isBlock and isMask default to true when the row omits them; the other flags default to
        // false.
        step.isBlock = row.GetBool(KeytutoConfEnum.isBlock.ToString(), true);
        step.trigger = row.GetInt(KeytutoConfEnum.trigger.ToString(), 0);
        step.tiggermove = row.GetBool(KeytutoConfEnum.tiggermove.ToString(), false);
        step.resetIndex = row.GetInt(KeytutoConfEnum.resetIndex.ToString(), -1);
        step.isMask = row.GetBool(KeytutoConfEnum.isMask.ToString(), true);
        step.touchDelay = row.GetFloat(KeytutoConfEnum.touchDelay.ToString(), 0f);
        step.tutoType = row.GetInt(KeytutoConfEnum.tutoType.ToString(), 0);
        step.delayShow = row.GetFloat(KeytutoConfEnum.delayShow.ToString(), 0f);
        step.hightCells = ParseCells(row.Get(KeytutoConfEnum.hightCells.ToString()));
        step.ctrlCells = ParseCells(row.Get(KeytutoConfEnum.ctrlCells.ToString()));
        MTJSONObject objNames = row.Get(KeytutoConfEnum.gameObjNames.ToString());
        if (objNames != null && objNames.isList)
        {
            for (int i = 0; i < objNames.list.Count; i++)
            {
                step.gameObjNames.Add(objNames.list[i].s);
            }
        }
        step.introPos = row.GetInt(KeytutoConfEnum.introPos.ToString(), 0);
        step.introOffest = row.GetFloat(KeytutoConfEnum.introOffest.ToString(), 0f);
        step.showContinue = row.GetBool(KeytutoConfEnum.showContinue.ToString(), false);
        MTJSONObject continuePos = row.Get(KeytutoConfEnum.continuePos.ToString());
        // With fewer than two numbers continuePos stays zero, which TutorLayer treats as "keep the
        // default position".
        if (continuePos != null && continuePos.isList && continuePos.list.Count >= 2)
        {
            step.continuePos = new Vector2(continuePos.list[0].f, continuePos.list[1].f);
        }
        step.arrowDir = row.GetInt(KeytutoConfEnum.arrowDir.ToString(), 0);
        step.showCenterBox = row.GetBool(KeytutoConfEnum.showCenterBox.ToString(), false);
        step.title = row.GetString(KeytutoConfEnum.title.ToString(), string.Empty);
        step.desc = row.GetString(KeytutoConfEnum.desc.ToString(), string.Empty);
        step.img = row.GetString(KeytutoConfEnum.img.ToString(), string.Empty);
        step.npc = row.GetInt(KeytutoConfEnum.npc.ToString(), 0);
        step.npcPos = row.GetInt(KeytutoConfEnum.npcPos.ToString(), 0);
        step.showContinuebtn = row.GetBool(KeytutoConfEnum.showContinuebtn.ToString(), false);
        step.isShowOnce = row.GetBool(KeytutoConfEnum.isShowOnce.ToString(), false);
        step.useProp = row.GetString(KeytutoConfEnum.useProp.ToString(), string.Empty);
        return step;
    }

    /// <summary>
    /// Cells are written as a list of [row, col] pairs.
    /// </summary>
    private static List<Vector2> ParseCells(MTJSONObject json)
    {
        List<Vector2> cells = new List<Vector2>();
        if (json == null || !json.isList)
        {
            return cells;
        }
        for (int i = 0; i < json.list.Count; i++)
        {
            MTJSONObject cell = json.list[i];
            // Malformed entries are skipped. For example, [[3,4],[5]] yields only the cell (3,4).
            if (cell != null && cell.isList && cell.list.Count >= 2)
            {
                cells.Add(new Vector2(cell.list[0].i, cell.list[1].i));
            }
        }
        return cells;
    }
}
