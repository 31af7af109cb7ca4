/*
 * Carries the texts, callbacks and display flags for a yes/no popup; the exit button and tapping
 * the dim to close both default to enabled.
 */
namespace PRIDALIN.ArenaStars
{
    public class YesNoContent
    {
        public string title;
        public string message;
        public string yes;
        public string no;
        public System.Action yesCallback;
        public System.Action noCallback;
        public bool removeBackButtonMask;
        public bool removeProfileMask;
        public bool showExitButton = true;
        public bool tapDimToClose = true;
    }
}
