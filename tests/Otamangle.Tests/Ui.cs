using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

// Windows Forms under Mono draws through libraries that are not safe to use from two tests at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Otamangle.Tests
{
    // Shows a MainForm on a thread of its own, as Program.Main does, and runs the test's steps there.
    public static class Ui
    {
        /// <summary>
        /// An exception on the UI thread would not fail the test. It is kept and rethrown here
        /// after Join.
        /// </summary>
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
                        // Lets the form handle its show and load messages before the steps touch
                        // it.
                        Application.DoEvents();
                        steps(form);
                    }
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
            });
            // Windows Forms drag and drop and dialogs need a single-threaded apartment. This must
            // be set before Start.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (failure != null)
                throw new Exception("UI test failed", failure);
        }

        public static T Find<T>(this Form form, string name) where T : Control
        {
            // Searches nested controls too. A missing name throws rather than giving null.
            return (T)form.Controls.Find(name, true)[0];
        }

        // Drops the paths on the page list, as the desktop does.
        public static DragEventArgs Drop(this MainForm form, params string[] paths)
        {
            var list = form.Find<ListBox>("lstDragTarget");
            // Effect starts as None, so a result of All can only come from the form's handlers.
            var e = new DragEventArgs(new DataObject(DataFormats.FileDrop, paths), 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
            // The enter handler sets Effect. The drop handler then adds the pages, as with a real
            // drag.
            Raise(list, "OnDragEnter", e);
            Raise(list, "OnDragDrop", e);
            return e;
        }

        // Drops the paths on the page list and creates a book of them, leaving the Convert tab shown.
        public static void CreateBook(this MainForm form, string name, params string[] paths)
        {
            var tabs = form.Find<TabControl>("tabContainer");
            tabs.SelectedIndex = 0;
            form.Drop(paths);
            form.Find<TextBox>("txtBookName").Text = name;
            form.Find<Button>("cmdBookCreate").PerformClick();
            tabs.SelectedIndex = 1;
        }

        private static void Raise(Control control, string method, EventArgs e)
        {
            // These handlers are protected, so they are called by reflection.
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
        }

        public static string[] Texts(this ListBox list)
        {
            return list.Items.Cast<object>().Select(i => i.ToString()).ToArray();
        }

        // Waits on another thread for the next message box, closes it and gives its text.
        public static Task<string> CloseNextMessageBox()
        {
            return Task.Run(() =>
            {
                var box = NextForm("MessageBoxForm");
                // MessageBoxForm, DialogForm and these field names are private to Mono's Windows
                // Forms, and are found by name.
                var text = (string)Field(box, "msgbox_text");
                // The box belongs to the UI thread, so it is closed there.
                box.BeginInvoke(new Action(box.Close));
                return text;
            });
        }

        // Waits on another thread for the next folder dialog, chooses the folder in it and clicks OK.
        public static Task ChooseInNextFolderDialog(string folder)
        {
            return Task.Run(() =>
            {
                var dialog = Field(NextForm("DialogForm"), "owner");
                var tree = Field(dialog, "folderBrowserTreeView");
                var ok = (Button)Field(dialog, "okButton");
                ok.Invoke(new Action(() =>
                {
                    tree.GetType().GetProperty("SelectedPath").SetValue(tree, folder);
                    ok.PerformClick();
                }));
            });
        }

        private static Form NextForm(string typeName)
        {
            // Gives up after 600 tries of 50 ms, about 30 seconds.
            for (var i = 0; i < 600; i++)
            {
                // A copy, because the UI thread may open or close forms during the search.
                var form = Application.OpenForms.Cast<Form>().ToList().FirstOrDefault(f => f.GetType().Name == typeName && f.Visible);
                if (form != null)
                    return form;
                Thread.Sleep(50);
            }
            throw new TimeoutException(typeName + " did not open");
        }

        private static object Field(object target, string name)
        {
            return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        // Lets the form handle its messages until the condition holds.
        public static void PumpUntil(Func<bool> condition)
        {
            // Gives up after 1200 tries of 50 ms, about 60 seconds. The assertion then fails if
            // the condition still does not hold.
            for (var i = 0; i < 1200 && !condition(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            Assert.True(condition());
        }
    }
}
