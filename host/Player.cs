using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The player's hands and eyes: runs one command a line against the live objects.
    /// </summary>
    public class Player
    {
        // Game time run after each action, so its handlers and the frames they start take effect.
        private const float ActionSettleSeconds = 0.1f;

        private readonly TextWriter _out;

        public Player(TextWriter output)
        {
            _out = output;
        }

        /// <summary>
        /// Runs one command; false once the game has quit.
        /// </summary>
        public bool Execute(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                return true;
            }
            _out.WriteLine("> " + line.Trim());
            try
            {
                switch (words[0])
                {
                    case "show":
                        Show();
                        return true;
                    case "tap":
                        Tap(Find(Rest(words, 1)));
                        break;
                    case "hold":
                        Tap(Find(words[1]), float.Parse(words[2], CultureInfo.InvariantCulture));
                        break;
                    case "swipe":
                        Swipe(Find(words[1]), words.Length > 2 ? words[2] : string.Empty);
                        break;
                    case "type":
                        Type(Find(words[1]), words.Length > 2 ? words[2] : string.Empty);
                        break;
                    case "wait":
                        EngineHost.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                        return !EngineHost.QuitRequested;
                    case "back":
                        EngineHost.PressKey(KeyCode.Escape);
                        break;
                    case "link":
                        // The device's part of an opened link: its plug-in hands the address to
                        // the game object named DeepLink.
                        GameObject deepLink = GameObject.Find("DeepLink");
                        if (deepLink != null)
                        {
                            deepLink.SendMessage("OpenURL", Rest(words, 1), SendMessageOptions.DontRequireReceiver);
                        }
                        break;
                    case "pause":
                        EngineHost.Pause(true);
                        break;
                    case "resume":
                        EngineHost.Pause(false);
                        break;
                    case "quit":
                        EngineHost.Quit();
                        return false;
                    default:
                        _out.WriteLine("unknown command: " + words[0]);
                        return true;
                }
            }
            catch (Exception e) when (e is CommandException || e is FormatException || e is IndexOutOfRangeException)
            {
                _out.WriteLine(e.Message);
                return true;
            }
            catch (Exception e)
            {
                // As the event system does, a handler's exception is logged and the game goes on.
                Debug.LogException(e);
            }
            EngineHost.Run(ActionSettleSeconds);
            return !EngineHost.QuitRequested;
        }

        private static string Rest(string[] words, int from)
        {
            return string.Join(" ", words, from, words.Length - from);
        }

        /// <summary>
        /// Prints the active objects under the UI roots (the outermost canvases) and the level's
        /// board, one path a line.
        /// </summary>
        public void Show()
        {
            foreach (GameObject root in EngineHost.RootObjects)
            {
                ShowCanvases(root.transform);
            }
        }

        private void ShowCanvases(Transform t)
        {
            if (!t.gameObject.activeInHierarchy)
            {
                return;
            }
            if (t.GetComponent<Canvas>() != null || t.GetComponent<global::Grid>() != null)
            {
                ShowTree(t);
                return;
            }
            for (int i = 0; i < t.childCount; i++)
            {
                ShowCanvases(t.GetChild(i));
            }
        }

        private void ShowTree(Transform t)
        {
            if (!t.gameObject.activeInHierarchy)
            {
                return;
            }
            string line = PathOf(t);
            Text text = t.GetComponent<Text>();
            if (text != null && !string.IsNullOrEmpty(text.text))
            {
                line += " \"" + text.text.Replace("\n", "\\n") + "\"";
            }
            Image image = t.GetComponent<Image>();
            if (image != null && image.sprite != null && !string.IsNullOrEmpty(image.sprite.name))
            {
                line += " [image " + image.sprite.name + "]";
            }
            InputField input = t.GetComponent<InputField>();
            if (input != null)
            {
                line += " [input \"" + input.text + "\"]";
            }
            Spine.Unity.SkeletonAnimation skeleton = t.GetComponent<Spine.Unity.SkeletonAnimation>();
            if (skeleton != null && skeleton.Skeleton != null && skeleton.Skeleton.Skin != null)
            {
                line += " [skin " + skeleton.Skeleton.Skin.Name + "]";
            }
            Spine.Unity.SkeletonGraphic graphic = t.GetComponent<Spine.Unity.SkeletonGraphic>();
            if (graphic != null && graphic.AnimationState != null)
            {
                Spine.TrackEntry entry = graphic.AnimationState.GetCurrent(0);
                if (entry != null && entry.Animation != null)
                {
                    line += " [anim " + entry.Animation.Name + "]";
                }
            }
            Button button = t.GetComponent<Button>();
            if (button != null && Hits(t.gameObject))
            {
                line += button.interactable ? " [button]" : " [button off]";
            }
            Toggle toggle = t.GetComponent<Toggle>();
            if (toggle != null)
            {
                line += toggle.isOn ? " [toggle on]" : " [toggle off]";
            }
            _out.WriteLine(line);
            for (int i = 0; i < t.childCount; i++)
            {
                ShowTree(t.GetChild(i));
            }
        }

        /// <summary>
        /// The names from the root down; a name that several siblings share gets "#N", its place
        /// among them, so that each object has a path of its own.
        /// </summary>
        private static string PathOf(Transform t)
        {
            string name = t.name;
            if (t.parent != null)
            {
                int same = 0, index = 0;
                for (int i = 0; i < t.parent.childCount; i++)
                {
                    Transform sibling = t.parent.GetChild(i);
                    if (sibling == t)
                    {
                        index = same;
                    }
                    if (sibling.name == t.name)
                    {
                        same++;
                    }
                }
                if (same > 1)
                {
                    name += "#" + index;
                }
            }
            return t.parent == null ? name : PathOf(t.parent) + "/" + name;
        }

        /// <summary>
        /// The first active object, in tree order, whose path ends with the given one.
        /// </summary>
        public static GameObject Find(string path)
        {
            var found = new List<GameObject>();
            foreach (GameObject root in EngineHost.RootObjects)
            {
                Collect(root.transform, path.Trim('/'), found);
            }
            if (found.Count == 0)
            {
                throw new CommandException("no active object at " + path);
            }
            return found[0];
        }

        private static void Collect(Transform t, string path, List<GameObject> found)
        {
            if (!t.gameObject.activeInHierarchy)
            {
                return;
            }
            string full = PathOf(t);
            if (full == path || full.EndsWith("/" + path, StringComparison.Ordinal))
            {
                found.Add(t.gameObject);
            }
            for (int i = 0; i < t.childCount; i++)
            {
                Collect(t.GetChild(i), path, found);
            }
        }

        /// <summary>
        /// Whether a tap reaches the object: as Unity's raycast, only through a graphic on it or on
        /// an active child.
        /// </summary>
        private static bool Hits(GameObject go)
        {
            return go.GetComponentInChildren<Graphic>() != null;
        }

        /// <summary>
        /// Clicks the object's button or toggle; on any other object, presses it, holds it for the
        /// given game time (a long press) and lets go.
        /// </summary>
        private static void Tap(GameObject go, float holdSeconds = 0f)
        {
            Button button = go.GetComponent<Button>();
            if (button != null)
            {
                if (button.interactable && Hits(go))
                {
                    button.onClick.Invoke();
                }
                return;
            }
            Toggle toggle = go.GetComponent<Toggle>();
            if (toggle != null)
            {
                if (toggle.interactable)
                {
                    toggle.isOn = !toggle.isOn;
                }
                return;
            }
            var data = new PointerEventData(EventSystem.current) { position = Vector2.zero };
            bool handled = false;
            foreach (IPointerDownHandler h in go.GetComponents<IPointerDownHandler>())
            {
                h.OnPointerDown(data);
                handled = true;
            }
            if (holdSeconds > 0f)
            {
                EngineHost.Run(holdSeconds);
            }
            foreach (IPointerUpHandler h in go.GetComponents<IPointerUpHandler>())
            {
                h.OnPointerUp(data);
                handled = true;
            }
            foreach (IPointerClickHandler h in go.GetComponents<IPointerClickHandler>())
            {
                h.OnPointerClick(data);
                handled = true;
            }
            if (!handled)
            {
                throw new CommandException(PathOf(go.transform) + " takes no tap");
            }
        }

        /// <summary>
        /// A drag of one step from the object: begin, drag and end with the step's delta.
        /// </summary>
        private static void Swipe(GameObject go, string direction)
        {
            Vector2 step;
            switch (direction)
            {
                case "up": step = Vector2.up; break;
                case "down": step = Vector2.down; break;
                case "left": step = Vector2.left; break;
                case "right": step = Vector2.right; break;
                default: throw new CommandException("swipe takes up, down, left or right");
            }
            Vector2 start = go.transform.position;
            var data = new PointerEventData(EventSystem.current) { position = start, pressPosition = start };
            foreach (IPointerDownHandler h in go.GetComponents<IPointerDownHandler>())
            {
                h.OnPointerDown(data);
            }
            foreach (IBeginDragHandler h in go.GetComponents<IBeginDragHandler>())
            {
                h.OnBeginDrag(data);
            }
            data.delta = step * 100f;
            data.position = start + data.delta;
            foreach (IDragHandler h in go.GetComponents<IDragHandler>())
            {
                h.OnDrag(data);
            }
            foreach (IEndDragHandler h in go.GetComponents<IEndDragHandler>())
            {
                h.OnEndDrag(data);
            }
            foreach (IPointerUpHandler h in go.GetComponents<IPointerUpHandler>())
            {
                h.OnPointerUp(data);
            }
        }

        private static void Type(GameObject go, string text)
        {
            InputField input = go.GetComponent<InputField>();
            if (input == null)
            {
                throw new CommandException(PathOf(go.transform) + " is no input field");
            }
            input.text = text;
            input.onEndEdit.Invoke(text);
        }
    }

    /// <summary>
    /// A command that cannot be carried out: no such object, or one that takes no such input.
    /// </summary>
    public class CommandException : ArgumentException
    {
        public CommandException(string message) : base(message)
        {
        }
    }
}
