namespace LevelEditor
{
    /// <summary>
    /// State the level editor hands over when it is entered or when it starts a test play: the
    /// level to edit, the level and seed under test, and whether a test play is tracked like a
    /// normal one.
    /// </summary>
    public class LevelEditorController
    {
        public static int editLevel;

        /// <summary>
        /// Level played from the editor; null in normal play.
        /// </summary>
        public static LevelConfig testLevelConf;

        public static int testLevelSeed;

        public static bool forceSendTrack;
    }
}
