using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CpkTest;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WelveRa.Tests
{
    /// <summary> Drives FormMain as the program joins it, on a UI thread of its own </summary>
    static class Ui
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        public static string ExeDir
        {
            get { return Path.GetDirectoryName(typeof(FormMain).Assembly.Location); }
        }

        /// <summary> Runs body with a shown FormMain, on fresh settings </summary>
        public static void Run(Action<FormMain> body)
        {
            File.Delete(Path.Combine(ExeDir, "WelveRa.settings"));
            File.Delete(Path.Combine(ExeDir, "WelveRaExcludedFiles.txt"));
            OnUiThread(() => Use(Start(), body));
        }

        public static void OnUiThread(Action body)
        {
            Exception error = null;
            Thread t = new Thread(() =>
            {
                try { body(); }
                catch (Exception e) { error = e; }
            });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            t.Join();
            if (error != null) throw new Exception("On the UI thread: " + error, error);
        }

        public static FormMain Start()
        {
            FormMain f = new FormMain();
            f.Show();
            Pump(() => Field<object>(f, "m_form") != null);
            return f;
        }

        /// <summary> Runs body, then closes the form as the user would </summary>
        public static void Use(FormMain f, Action<FormMain> body)
        {
            try { body(f); }
            finally
            {
                FileSystemWatcher w = Field<FileSystemWatcher>(f, "m_watcher");
                if (w != null) w.Dispose();
                f.Close();
                f.Dispose();
            }
        }

        public static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, Any).GetValue(o);
        }

        public static void Call(object o, string name, params object[] args)
        {
            o.GetType().GetMethod(name, Any).Invoke(o, args);
        }

        /// <summary> Calls a handler as its control's click does </summary>
        public static void Click(object o, string handler)
        {
            Call(o, handler, null, EventArgs.Empty);
        }

        public static string Status(FormMain f, string label = "toolStripStatusLabel_message")
        {
            return Field<ToolStripStatusLabel>(f, label).Text;
        }

        public static ListView List(FormMain f)
        {
            return Field<ListView>(f, "listView_contentsList");
        }

        public static void Pump(Func<bool> until, int ms = 20000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (!until())
            {
                if (DateTime.Now > end) throw new TimeoutException();
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        /// <summary> Answers the first window that matches, from inside its modal loop </summary>
        public static void Answer(Func<Form, bool> match, Action<Form> act)
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 50;
            timer.Tick += (s, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().ToList().FirstOrDefault(x => x.Visible && match(x));
                if (form == null) return;
                timer.Stop();
                act(form);
            };
            timer.Start();
        }

        public static void Answer<T>(Action<T> act) where T : Form
        {
            Answer(x => x is T, x => act((T)x));
        }

        /// <summary> Answers a MessageBox and hands on its text </summary>
        public static void AnswerBox(DialogResult result, Action<string> seen = null)
        {
            Answer(x => x.GetType().Name == "MessageBoxForm", x =>
            {
                if (seen != null) seen(Field<string>(x, "msgbox_text"));
                x.DialogResult = result;
            });
        }

        /// <summary> Answers the next FormMessage and returns a getter of its title and text </summary>
        public static Func<string> AnswerMessage()
        {
            string seen = null;
            Answer<FormMessage>(m =>
            {
                seen = m.Text + "|" + Field<TextBox>(m, "textBox_message").Text;
                m.DialogResult = DialogResult.OK;
            });
            return () => seen;
        }

        /// <summary> Answers a folder, open or save dialog with OK </summary>
        public static void AnswerDialog(string title, Action<Form> fill = null)
        {
            Answer(x => x.Text == title, x =>
            {
                if (fill != null) fill(x);
                x.DialogResult = DialogResult.OK;
            });
        }

        public static IEnumerable<Control> Controls(Control c)
        {
            foreach (Control x in c.Controls)
            {
                yield return x;
                foreach (Control y in Controls(x)) yield return y;
            }
        }

        /// <summary> A folder of three files: text, compressible and random </summary>
        public static string Data()
        {
            string dir = Path.Combine(Path.GetTempPath(), "welvera-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "base", "sub"));
            File.WriteAllText(Path.Combine(dir, "base", "a.txt"), "hello");
            File.WriteAllText(Path.Combine(dir, "base", "sub", "n.txt"), string.Join("\n", Enumerable.Range(0, 3000)));
            byte[] random = new byte[3000];
            new Random(1).NextBytes(random);
            File.WriteAllBytes(Path.Combine(dir, "base", "sub", "r.bin"), random);
            return dir;
        }

        public static void Register(FormMain f, string dir)
        {
            Field<FolderBrowserDialog>(f, "folderBrowserDialog").SelectedPath = dir;
            AnswerDialog("Browse For Folder");
            Click(f, "toolStripButton_openPackingFolder_Click");
        }

        /// <summary> Starts a build through the Build dialog </summary>
        public static void StartBuild(FormMain f, string cpk, Action<FormSave> choose = null)
        {
            Answer<FormSave>(s =>
            {
                Field<ComboBox>(s, "comboBox_cpkFilePath").Text = cpk;
                if (choose != null) choose(s);
                Field<Button>(s, "button_startToBuilding").PerformClick();
            });
            Click(f, "button_buildCpkFile_Click");
        }

        /// <summary> Builds; returns the "Complete" window's title and text </summary>
        public static string Build(FormMain f, string cpk, Action<FormSave> choose = null)
        {
            Func<string> done = AnswerMessage();
            StartBuild(f, cpk, choose);
            Pump(() => done() != null);
            return done();
        }

        /// <summary> Extracts the opened CPK into a folder; returns what the box asked and the closing window </summary>
        public static string Extract(FormMain f, string folder)
        {
            string asked = null;
            AnswerDialog("Browse For Folder", d => Field<FolderBrowserDialog>(f, "folderBrowserDialog_extractFile").SelectedPath = folder);
            AnswerBox(DialogResult.Yes, text => asked = text);
            Func<string> done = AnswerMessage();
            Click(f, "button_extract_file_Click");
            return asked + "|" + done();
        }

        /// <summary> Opens a file as a drop on the window does </summary>
        public static void Drop(FormMain f, string path)
        {
            DataObject data = new DataObject(DataFormats.FileDrop, new string[] { path });
            Call(f, "FormMain_DragDrop", f, new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.All));
        }

        public static void Select(FormMain f, string name)
        {
            ListViewItem item = List(f).Items.Cast<ListViewItem>().First(x => x.SubItems[2].Text == name);
            item.Selected = true;
            Application.DoEvents();
        }
    }
}
