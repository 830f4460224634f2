using System.Reflection;

namespace ApplicationLifetime
{
    /// <summary>
    /// Shutdown handshake between the UI thread and the worker threads: the form sets AppIsClosing,
    /// a worker that sees it sets AppCanBeClosed and stops at its next loop step.
    /// </summary>
    public static class Status
    {
        /// <summary>
        /// if application is closing/ending it is true
        /// </summary>
        public static volatile bool AppIsClosing = false;
        /// <summary>
        /// if AppIsClosing and AppCanBeClosed == true applikation will close
        /// </summary>
        public static volatile bool AppCanBeClosed = false;

        /// <summary>
        /// Builds the window title from the assembly name and version, so the title follows the
        /// assembly version rather than the designer text.
        /// </summary>
        public static string GetApplicationNameAndVersion()
        {
            string info = Assembly.GetExecutingAssembly().GetName().Name +
            " (will remove diacritics from file/directory names)" + "       " +
            "Version" + " " + Assembly.GetExecutingAssembly().GetName().Version +
            "       " + "by Ing. John Doe" + "    " + "john.doe@mail.example";

            return info;
        }
    }
}
