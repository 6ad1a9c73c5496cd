using System;
using System.Threading;
using System.Windows.Forms;

namespace Otamangle.Tests
{
    // Shows a MainForm on a thread of its own, as Program.Main does, and runs the test's steps there.
    public static class Ui
    {
        public static void Run(Action<MainForm> steps)
        {
            Exception failure = null;
            var thread = new Thread(() =>
            {
                try
                {
                    using (var form = new MainForm())
                    {
                        form.Show();
                        Application.DoEvents();
                        steps(form);
                    }
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (failure != null)
                throw new Exception("UI test failed", failure);
        }

        public static T Find<T>(this Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }
    }
}
