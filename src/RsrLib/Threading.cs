using System.Windows.Forms;

namespace RsrLib.Threading
{
    public static class ControlExtensions
    {
        /// <summary>
        /// Runs the method on the thread that owns the control and waits until it is done; where
        /// no invoke is required it runs the method directly.
        /// </summary>
        public static void SyncInvoke(this Control control, MethodInvoker method)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(method);
            }
            else
            {
                method();
            }
        }
    }
}
