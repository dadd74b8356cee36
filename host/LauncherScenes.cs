using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// The launcher loader with its view: the ask panel, hidden until a permission is missing
        /// (the notice, the ask button and the quit button, each text carrying its own languages, as
        /// the game's texts are not loaded yet), and the expansion file's download text and bar.
        /// </summary>
        private static GameObject LauncherLoader()
        {
            GameObject loader = UI("LauncherLoader", GameType("LauncherLoader"));
            GameObject notice = LocalText("notice",
                "READ_EXTERNAL_STORAGE.first", "The game keeps its files on your device's storage. Please allow it to use the storage.",
                "READ_EXTERNAL_STORAGE", "The game cannot start without the storage. Please allow it in the app's settings.");
            GameObject askText = LocalText("askText", "button.first", "Allow", "button", "Settings");
            GameObject quitText = LocalText("quitText", "quit.game", "Quit");
            GameObject ask = UI("ask").With(notice, LoaderButton(loader, "AskButton", "OnAsk", askText), LoaderButton(loader, "QuitButton", "OnQuit", quitText));
            GameObject downloadText = LocalText("obbDownloadText", "common.downloading", "Downloading");
            GameObject bar = UI("obbDownloadProgressBar", GameType("ProgressBar")).With(UI("fillImage", typeof(Image)));
            loader.With(ask, downloadText, bar);
            ask.SetActive(false);
            bar.SetActive(false);
            Link(loader, "ask", ask);
            Link(loader, "notice", notice);
            Link(loader, "askText", askText);
            Link(loader, "quitText", quitText);
            Link(loader, "obbDownloadText", downloadText);
            Link(loader, "obbDownloadProgressBar", bar);
            Link(bar, "fillImage", bar.transform.Find("fillImage").gameObject);
            return loader;
        }

        /// <summary>
        /// The loading screen: its own canvas, over which the curtain and its tips show.
        /// </summary>
        private static GameObject LoadingTips()
        {
            GameObject tips = UI("LoadingTips", typeof(Canvas), GameType("LoadingTips"));
            Link(tips, "_uiCanvas", tips);
            return tips;
        }

        /// <summary>
        /// The tester entry over the game, live only for a tester the cheat server authorises: its
        /// button to the tester panel, its info line and the speech bubble tester.
        /// </summary>
        private static GameObject CheatEntry()
        {
            GameObject button = UI("CheatButton", typeof(Image), typeof(Button)).With(UI("Text", typeof(Text)));
            button.transform.Find("Text").GetComponent<Text>().text = "Cheat";
            GameObject bubble = UI("TestSpeechBubble", typeof(Image), typeof(Button), GameType("TestSpeechBubble")).With(UI("Text", typeof(Text)));
            bubble.GetComponent<Button>().onClick.AddListener(() => Call(bubble, "TestBubbles"));
            Link(bubble, "text", bubble.transform.Find("Text").gameObject);
            GameObject view = UI("View").With(button, UI("Info", typeof(Text)), bubble);
            GameObject cheat = UI("Cheat", typeof(Canvas), GameType("Cheat")).With(view);
            Link(cheat, "_view", view);
            Link(cheat, "_cheatButton", button);
            Link(cheat, "_info", view.transform.Find("Info").gameObject);
            return cheat;
        }

        private static GameObject LoaderButton(GameObject loader, string name, string method, GameObject text)
        {
            GameObject go = UI(name, typeof(Image), typeof(Button)).With(text);
            go.GetComponent<Button>().onClick.AddListener(() => Call(loader, method));
            return go;
        }

        /// <summary>
        /// A text with its contents by key, in English: pairs of key and text.
        /// </summary>
        private static GameObject LocalText(string name, params string[] keysAndTexts)
        {
            GameObject go = UI(name, typeof(Text), GameType("UITextLocalLanguage"));
            for (int i = 0; i + 1 < keysAndTexts.Length; i += 2)
            {
                UITextLocalLanguageInfo info = go.AddComponent<UITextLocalLanguageInfo>();
                info.key = keysAndTexts[i];
                info.infos = new[] { new LocalLanguageInfo { code = "en", content = keysAndTexts[i + 1] } };
            }
            return go;
        }
    }
}
