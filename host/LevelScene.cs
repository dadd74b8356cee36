using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// The level: its camera, the level controller with the board (the grid and the cover shown
        /// while a prop is chosen), the level's UI canvas (the goals and moves bar, the props bar,
        /// the settings bar and the layer of UI effects), the effect canvases over the grid and the
        /// tester's level robot.
        /// </summary>
        private static GameObject[] BuildLevelScene()
        {
            GameObject camera = MainCamera();
            camera.AddComponent(GameType("GridCamera"));
            GameObject grid = Obj("Grid", GameType("Grid"), GameType("GridMask"), GameType("Finger"));
            Link(grid, "toucher", grid);
            GameObject board = Obj("Board", GameType("GridMaskForUseProp")).With(grid, Obj("mask"));
            Link(board, "mask", board.transform.Find("mask").gameObject);
            board.transform.Find("mask").gameObject.SetActive(false);
            GameObject effects = UI("UIEffects", GameType("EffectController"));
            Link(effects, "uiEffectsHolder", effects.transform);
            GameObject uiRoot = UI("LevelUI", typeof(Canvas)).With(TopBar(), BottomBar(), SettingsBar(), effects);
            GameObject controller = Obj("LevelController", GameType("LevelController")).With(board);
            Link(controller, "board", board.transform);
            Link(controller, "currGridView", grid);
            Link(controller, "gridCamera", camera);
            Link(controller, "gridMask", grid);
            Link(controller, "gridMaskForUseProp", board);
            Link(controller, "uiRoot", uiRoot);
            GameObject effContainer = Obj("LevelUIEffContainer", GameType("LevelUIEffContainer")).With(
                UI("canvasAboveGrid_50", typeof(Canvas)),
                UI("canvasDefault_1", typeof(Canvas)));
            Link(effContainer, "canvasAboveGrid_50", effContainer.transform.Find("canvasAboveGrid_50"));
            Link(effContainer, "canvasDefault_1", effContainer.transform.Find("canvasDefault_1"));
            var roots = new System.Collections.Generic.List<GameObject> { camera, Obj("EventSystem", typeof(UnityEngine.EventSystems.EventSystem)), controller, uiRoot, effContainer };
            // The robot keeps itself across scenes, so one kept from an earlier level stands for the scene's.
            if ((Object)GameType("LevelRobot").GetProperty("Instance").GetValue(null) == null)
            {
                roots.Add(LevelRobot());
            }
            return roots.ToArray();
        }

        /// <summary>
        /// The tester panel's level robot, hidden until the panel shows it: its play or stop button,
        /// the level it plays, the auto next level and always win switches and the time scale slider.
        /// </summary>
        private static GameObject LevelRobot()
        {
            GameObject root = UI("Root").With(
                UI("PlayOrStop", typeof(Image), typeof(Button)).With(UI("Text", typeof(Text))),
                UI("LevelId", typeof(Text)),
                UI("AutoNextLevel", typeof(Image), typeof(Toggle)),
                UI("AlwaysWin", typeof(Image), typeof(Toggle)),
                UI("TimeScale", typeof(Slider)));
            GameObject robot = UI("LevelRobot", typeof(Canvas), GameType("LevelRobot")).With(root);
            foreach (string toggle in new[] { "AutoNextLevel", "AlwaysWin" })
            {
                Empty(root.transform.Find(toggle).gameObject, "m_Group");
            }
            Link(robot, "_rootObj", root);
            Link(robot, "_playOrStopButton", root.transform.Find("PlayOrStop").gameObject);
            Link(robot, "_stopOrPlayText", root.transform.Find("PlayOrStop/Text").gameObject);
            Link(robot, "_levelIdText", root.transform.Find("LevelId").gameObject);
            Link(robot, "_autoNextLevel", root.transform.Find("AutoNextLevel").gameObject);
            Link(robot, "_alwayWin", root.transform.Find("AlwaysWin").gameObject);
            Link(robot, "_sliderTimeScale", root.transform.Find("TimeScale").gameObject);
            return robot;
        }

        /// <summary>
        /// The top bar: the score bar, the moves panel (a skeleton per digit), four goal slots, the
        /// coin counter of the savings event and the place of the level's progress icon. The old
        /// moves label is kept hidden; the digits show the moves.
        /// </summary>
        private static GameObject TopBar()
        {
            GameObject targets = UI("Targets");
            var requires = new GameObject[4];
            for (int i = 0; i < requires.Length; i++)
            {
                GameObject require = UI("Require" + (i + 1), GameType("Require")).With(
                    UI("Content").With(UI("Icon", typeof(Image)), UI("Num", typeof(Text)), UI("Complete", typeof(Image))));
                Link(require, "icon", require.transform.Find("Content/Icon").gameObject);
                Link(require, "numText", require.transform.Find("Content/Num").gameObject);
                Link(require, "completeMark", require.transform.Find("Content/Complete").gameObject);
                targets.With(require);
                requires[i] = require;
            }
            GameObject moves = UI("MovesPanel", GameType("TopBarMovesPanel")).With(
                UI("Tens", GameType("Spine.Unity.SkeletonGraphic")),
                UI("Ones", GameType("Spine.Unity.SkeletonGraphic")));
            Link(moves, "tensSpine", moves.transform.Find("Tens").gameObject);
            Link(moves, "onesSpine", moves.transform.Find("Ones").gameObject);
            GameObject coin = UI("Coin").With(UI("CoinGraphic", GameType("Spine.Unity.SkeletonGraphic")), UI("LabelCoinCount", typeof(Text)));
            GameObject bar = UI("LevelTopBar", GameType("LevelTopBar")).With(
                UI("ScoreSlider", GameType("ProgressBar")).With(UI("Fill", typeof(Image))),
                UI("StepLeftLabel", typeof(Text)),
                UI("PlankNumText", typeof(Text)),
                moves,
                targets,
                coin,
                UI("Progress"));
            Link(bar.transform.Find("ScoreSlider").gameObject, "fillImage", bar.transform.Find("ScoreSlider/Fill").gameObject);
            Link(bar, "scoreSlider", bar.transform.Find("ScoreSlider").gameObject);
            Link(bar, "stepLeftLabel", bar.transform.Find("StepLeftLabel").gameObject);
            bar.transform.Find("StepLeftLabel").gameObject.SetActive(false);
            Link(bar, "_plankNumText", bar.transform.Find("PlankNumText").gameObject);
            bar.transform.Find("PlankNumText").gameObject.SetActive(false);
            Link(bar, "movesPanel", moves);
            Link(bar, "requires", requires);
            Link(bar, "CoinGO", coin.transform);
            Link(bar, "CoinGraphic", coin.transform.Find("CoinGraphic").gameObject);
            Link(bar, "LabelCoinCount", coin.transform.Find("LabelCoinCount").gameObject);
            Link(bar, "_progressTrans", bar.transform.Find("Progress"));
            return bar;
        }

        /// <summary>
        /// The props bar: a slot for each in-level prop (its icon, count, plus sign and locked backs),
        /// the prop's note and the cover over the other props while one is chosen.
        /// </summary>
        private static GameObject BottomBar()
        {
            GameObject bar = UI("LevelBottomBar", GameType("LevelBottomBar"));
            foreach (string type in new[] { "Spoon", "Cross", "ColorBomb", "Add5Moves" })
            {
                GameObject item = UI(type, GameType("LevelBottomBarItem"), typeof(Image), typeof(Button)).With(
                    UI("daojuImage", typeof(Image)),
                    UI("LockedBG", typeof(Image)),
                    UI("LockedHalfBG", typeof(Image)).With(UI("Num", typeof(Text))),
                    UI("numBg", typeof(Image)).With(UI("numText", typeof(Text))),
                    UI("plusIcon", typeof(Image)));
                item.GetComponent<Button>().onClick.AddListener(() => Call(item, "OnCliked"));
                Link(item, "type", System.Enum.Parse(GameType("PropsType"), type));
                Link(item, "daojuImage", item.transform.Find("daojuImage").gameObject);
                Link(item, "LockedBG", item.transform.Find("LockedBG").gameObject);
                Link(item, "LockedHalfBG", item.transform.Find("LockedHalfBG").gameObject);
                Link(item, "numBg", item.transform.Find("numBg").gameObject);
                Link(item, "numText", item.transform.Find("numBg/numText").gameObject);
                Link(item, "plusIcon", item.transform.Find("plusIcon").gameObject);
                bar.With(item);
            }
            bar.With(UI("PropIntroBox").With(UI("PropContent", typeof(Text))), UI("PropMask", typeof(Image)));
            Link(bar, "PropIntroBox", bar.transform.Find("PropIntroBox").gameObject);
            Link(bar, "PropContent", bar.transform.Find("PropIntroBox/PropContent").gameObject);
            Link(bar, "PropMask", bar.transform.Find("PropMask").gameObject);
            return bar;
        }

        /// <summary>
        /// The settings bar: the toggle that opens it, and the music, sound and exit buttons it shows.
        /// </summary>
        private static GameObject SettingsBar()
        {
            GameObject bar = UI("SettingsBar", GameType("SettingsBar"), typeof(Animator)).With(
                UI("bg", typeof(Image)),
                UI("BtSetting", typeof(Image), typeof(Toggle)),
                UI("BtBGM", typeof(Image), typeof(Toggle)),
                UI("BtSounds", typeof(Image), typeof(Toggle)),
                UI("BtExit", typeof(Image), typeof(Button)),
                UI("uid", typeof(Text)));
            foreach (string toggle in new[] { "BtSetting", "BtBGM", "BtSounds" })
            {
                Empty(bar.transform.Find(toggle).gameObject, "m_Group");
            }
            Toggle setting = bar.transform.Find("BtSetting").GetComponent<Toggle>();
            setting.isOn = true;
            setting.onValueChanged.AddListener(on => Call(bar, "OnBtSettingClick"));
            bar.transform.Find("BtBGM").GetComponent<Toggle>().onValueChanged.AddListener(on => Call(bar, "OnMusic"));
            bar.transform.Find("BtSounds").GetComponent<Toggle>().onValueChanged.AddListener(on => Call(bar, "OnSound"));
            bar.transform.Find("BtExit").GetComponent<Button>().onClick.AddListener(() => Call(bar, "OnBtExitClick"));
            Link(bar, "bg", bar.transform.Find("bg").gameObject);
            Link(bar, "btSetting", bar.transform.Find("BtSetting").gameObject);
            Link(bar, "btBGM", bar.transform.Find("BtBGM").gameObject);
            Link(bar, "btSounds", bar.transform.Find("BtSounds").gameObject);
            Link(bar, "btExit", bar.transform.Find("BtExit").gameObject);
            Link(bar, "uid", bar.transform.Find("uid").gameObject);
            bar.transform.Find("bg").gameObject.SetActive(false);
            bar.transform.Find("uid").gameObject.SetActive(false);
            return bar;
        }
    }
}
