// Stand-in for the native popup plug-in (the phone's alert dialog): prints the dialog, then
// answers as the player pressing its one button.
using System;

namespace TheNextFlow.UnityPlugins
{
    public static class MobileNativePopups
    {
        public static void OpenAlertDialog(string title, string message, string button, Action onClose)
        {
            Console.WriteLine("alert: " + title + " | " + message + " | [" + button + "]");
            if (onClose != null) onClose();
        }
    }
}
