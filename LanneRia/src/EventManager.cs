using Microsoft.Xna.Framework;

namespace LanneRia {
    /// <summary>
    /// Static holder of one-shot event lists; each Run method invokes every handler added since the
    /// last run and then empties the list, so a handler fires once per subscription.
    /// </summary>
    public class EventManager {
        /// <summary>
        /// Used for events that wait a few frames before executing
        /// </summary>
        public delegate void Delayed();
        /// <summary>
        /// Used for actions that need to be executed with a delay (like window manipulations that will result in errors if done during a cycle).
        /// </summary>
        public static event Delayed DelayedEvents;

        /// <summary>
        /// Used for events that wait until the end of the frame
        /// </summary>
        public delegate void EndOfFrame();
        /// <summary>
        /// Used for actions that need to be executed with a delay (like window manipulations that will result in errors if done during a cycle).
        /// </summary>
        public static event EndOfFrame EndOfFrameEvents;
        /// <summary>
        /// Used for events that wait until the start of the frame
        /// </summary>
        public delegate void StartOfFrame();
        /// <summary>
        /// Used for actions that need to be executed with a delay (like window manipulations that will result in errors if done during a cycle).
        /// </summary>
        public static event StartOfFrame StartOfFrameEvents;

        /// <summary>
        /// Used for events that wait till the screen has faded out
        /// </summary>
        public delegate void FadeOutToBlack();
        /// <summary>
        /// Used for actions that need to be executed with a delay (like window manipulations that will result in errors if done during a cycle).
        /// </summary>
        public static event FadeOutToBlack EventsAfterFadeOut;
        /// <summary>
        /// Used for events that wait till the screen has faded in
        /// </summary>
        public delegate void FadeInToClear();
        /// <summary>
        /// Used for actions that need to be executed with a delay (like window manipulations that will result in errors if done during a cycle).
        /// </summary>
        public static event FadeInToClear EventsAfterFadeIn;

        /// <summary>
        /// Describes the YES choice in a text input
        /// </summary>
        public delegate void YesAnswer();
        /// <summary>
        /// Describes a function that should be run when YES is selected, clears every run
        /// </summary>
        public static event YesAnswer yesAnswerEvents;

        /// <summary>
        /// Describes the NO choice in a text input
        /// </summary>
        public delegate void NoAnswer();
        /// <summary>
        /// Describes a function that should be run when NO is selected, clears every run
        /// </summary>
        public static event NoAnswer noAnswerEvents;

        /// <summary>
        /// Handlers run before the list is cleared, so one that subscribes again during its own run
        /// is wiped by the clear and never fires.
        /// </summary>
        public static void RunYesAnswerEvents() {
            if (yesAnswerEvents != null) {
                yesAnswerEvents();
                yesAnswerEvents = null;
            }
        }
        /// <summary>
        /// Same run-then-clear rule as the YES list; the two lists are independent, so pending YES
        /// handlers stay queued after a NO answer unless cleared.
        /// </summary>
        public static void RunNoAnswerEvents() {
            if (noAnswerEvents != null) {
                noAnswerEvents(); 
                noAnswerEvents = null;
            }
        }
        /// <summary>
        /// Drops pending YES handlers without running them.
        /// </summary>
        public static void ClearYesAnswerEvents() {
            yesAnswerEvents = null;
        }
        public static void ClearNoAnswerEvents() {
            noAnswerEvents = null;
        }

        /// <summary>
        /// Does nothing when no handler is queued; the null check keeps an empty list from
        /// throwing.
        /// </summary>
        public static void RunStartOfFrameEvents() {
            if (StartOfFrameEvents != null) {
                StartOfFrameEvents(); 
                StartOfFrameEvents = null;
            }
        }
        /// <summary>
        /// One pass per call; handlers added during this pass are erased by the clear that follows.
        /// </summary>
        public static void RunEndOfFrameEvents() {
            if (EndOfFrameEvents != null) {
                EndOfFrameEvents(); 
                EndOfFrameEvents = null;
            }
        }

        /// <summary>
        /// Run-then-clear, so each fade-out handler fires once.
        /// </summary>
        public static void RunEventsAfterFadingOut() {
            if (EventsAfterFadeOut != null) {
                EventsAfterFadeOut(); 
                EventsAfterFadeOut = null;
            }
        }
        public static void RunEventsAfterFadingIn() {
            if (EventsAfterFadeIn != null) {
                EventsAfterFadeIn(); 
                EventsAfterFadeIn = null;
            }
        }
        /// <summary>
        /// Drops both fade lists without running them.
        /// </summary>
        public static void ClearFadeInAndOutEvents() {
            EventsAfterFadeOut = null;
            EventsAfterFadeIn = null;
        }

        /// <summary>
        /// How many frames pass before this is called is decided by the caller; each call drains
        /// the whole list.
        /// </summary>
        public static void RunDelayedEvents() {
            if (DelayedEvents != null) {
                DelayedEvents(); 
                DelayedEvents = null;
            }
        }
        public static void ClearDelayedEvents() {
            DelayedEvents = null;
        }
    }
}
