using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// The dialogue close-up over the map: its content (a tap goes on to the next line), the two
        /// speakers' holders on each side and, for each side, the speech bubble with the speaker's
        /// name, the line and the continue mark.
        /// </summary>
        private static GameObject Closeup()
        {
            GameObject content = UI("Content");
            GameObject closeup = UI("Closeup", GameType("Closeup")).With(content);
            var left = new Transform[2];
            var right = new Transform[2];
            var bubbles = new SkeletonGraphic[2];
            var continues = new SkeletonGraphic[2];
            var names = new UITextLanguage[2];
            var lines = new UITextLanguage[2];
            for (int i = 0; i < 2; i++)
            {
                left[i] = UI("Left" + i).transform;
                right[i] = UI("Right" + i).transform;
                GameObject bubble = UI("Dialog" + i, typeof(SkeletonGraphic)).With(
                    UI("Name", typeof(Text), GameType("UITextLanguage")),
                    UI("Text", typeof(Text), GameType("UITextLanguage")),
                    UI("Continue", typeof(SkeletonGraphic)));
                Link(bubble.transform.Find("Text").gameObject, "langKey", "cu.");
                content.With(left[i].gameObject, right[i].gameObject, bubble);
                bubbles[i] = bubble.GetComponent<SkeletonGraphic>();
                continues[i] = bubble.transform.Find("Continue").GetComponent<SkeletonGraphic>();
                names[i] = bubble.transform.Find("Name").GetComponent<UITextLanguage>();
                lines[i] = bubble.transform.Find("Text").GetComponent<UITextLanguage>();
            }
            Link(closeup, "content", content);
            Link(closeup, "charactorLSpineHolder", left);
            Link(closeup, "charactorRSpineHolder", right);
            Link(closeup, "dialogSpine", bubbles);
            Link(closeup, "continueSpine", continues);
            Link(closeup, "nameText", names);
            Link(closeup, "dialogText", lines);
            return closeup;
        }

        /// <summary>
        /// The new-task notices: the first of the column's items (the others are cloned from it),
        /// each showing its task's icon and opening the task view on a tap. Its animator plays the
        /// item's states, whose clips move it on to the next state as they play.
        /// </summary>
        private static GameObject NewTaskPopup()
        {
            GameObject root = Button("Root", "OnClick").With(UI("Icon", typeof(Image)));
            GameObject item = UI("item1", GameType("NewTaskPopupItem"), typeof(Animator)).With(root);
            Link(item, "_rootObject", root);
            Link(item, "iconImage", root.transform.Find("Icon").gameObject);
            Link(item, "_animator", item);
            Empty(item, "container");
            item.GetComponent<Animator>().runtimeAnimatorController = NewTaskItemAnimations();
            GameObject popup = UI("NewTaskPopup", GameType("NewTaskPopup")).With(item);
            Link(popup, "_itemPrefab", item);
            Link(popup, "maxCount", 3);
            return popup;
        }

        /// <summary>
        /// A state for each value of the item's "State" parameter, entered on its "ChangeState"
        /// trigger. Sliding in ends still; moving down tells the item above to move down and then to
        /// slide in; sliding out frees its place and ends hidden.
        /// </summary>
        private static RuntimeAnimatorController NewTaskItemAnimations()
        {
            const int none = 0, still = 2, moveDownBeforeEvent2 = 5, moveDownAfterEvent = 6, slideOutAfterEvent = 8;
            var controller = new RuntimeAnimatorController
            {
                states = new[]
                {
                    State("WAITING", 1f, true),
                    State("STILL", 1f, true),
                    State("SLIDE_IN", 0.5f, false, Call(0.5f, "SetState", still)),
                    State("SLIDE_OUT", 0.5f, false, Call(0.25f, "SetState", slideOutAfterEvent), Call(0.5f, "SlideOutEvent", 0), Call(0.5f, "SetState", none)),
                    State("MOVE_DOWN", 0.5f, false, Call(0.2f, "SetState", moveDownBeforeEvent2), Call(0.3f, "SetState", moveDownAfterEvent), Call(0.5f, "SetState", still)),
                },
            };
            var transitions = new List<AnimatorControllerTransition>();
            for (int i = 0; i < controller.states.Length; i++)
            {
                transitions.Add(new AnimatorControllerTransition
                {
                    destination = controller.states[i].name,
                    conditions = new[]
                    {
                        new AnimatorCondition { parameter = "State", mode = AnimatorConditionMode.Equals, threshold = i + 1 },
                        new AnimatorCondition { parameter = "ChangeState", mode = AnimatorConditionMode.If },
                    },
                });
            }
            controller.transitions = transitions.ToArray();
            return controller;
        }

        private static AnimatorControllerState State(string name, float length, bool loop, params AnimationEvent[] events)
        {
            return new AnimatorControllerState { name = name, motion = new AnimationClip { name = name, length = length, isLooping = loop, events = events } };
        }

        private static AnimationEvent Call(float time, string function, int parameter)
        {
            return new AnimationEvent { time = time, functionName = function, intParameter = parameter };
        }
    }
}
