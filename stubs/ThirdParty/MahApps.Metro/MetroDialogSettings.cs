// Stand-in for MahApps.Metro.Controls.Dialogs.MetroDialogSettings, MetroDialogColorScheme, MessageDialogStyle and
// MessageDialogResult (MahApps.Metro): the settings a dialog is shown with, its buttons and the button pressed.
namespace MahApps.Metro.Controls.Dialogs
{
    public class MetroDialogSettings
    {
        public MessageDialogResult DefaultButtonFocus { get; set; } = MessageDialogResult.Negative;

        public bool AnimateShow { get; set; } = true;

        public bool AnimateHide { get; set; } = true;

        public MetroDialogColorScheme ColorScheme { get; set; }

        public string AffirmativeButtonText { get; set; } = "OK";

        public string NegativeButtonText { get; set; } = "Cancel";

        public string FirstAuxiliaryButtonText { get; set; }
    }

    public enum MetroDialogColorScheme
    {
        Theme = 0,
        Accented = 1,
        Inverted = 2
    }

    public enum MessageDialogStyle
    {
        Affirmative = 0,
        AffirmativeAndNegative = 1,
        AffirmativeAndNegativeAndSingleAuxiliary = 2
    }

    public enum MessageDialogResult
    {
        Canceled = -1,
        Negative = 0,
        Affirmative = 1,
        FirstAuxiliary = 2
    }
}
