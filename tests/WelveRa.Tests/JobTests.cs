/*
 * xUnit tests that each drive one job of FormMain end to end, using statically imported helpers,
 * against fixture folders and real files on disk. Most tests register a base folder holding a.txt,
 * sub/n.txt and sub/r.bin, and then build, drop or extract a CPK and check the list, the status
 * texts and the files written. Dialogs are answered before the click that opens them, and waits
 * poll with Pump rather than sleeping. Settings and the excluded list are written beside the
 * executable, which all tests share.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CpkTest;
using Xunit;
using static WelveRa.Tests.Ui;

namespace WelveRa.Tests
{
    /// <summary> One test a job of shared/JOBS.md, through FormMain </summary>
    public class JobTests
    {
        [Fact]
        public void Job01_StartShowsVersionsAndAToolbarBoxThatFollowsTheWindow()
        {
            Run(f =>
            {
                Assert.Equal("WelveRa Ver.1.00.00", f.Text);
                Assert.StartsWith("CpkMaker.dll Ver.", Status(f));
                Assert.EndsWith("  Drop a folder to pack or a CPK file to check.", Status(f));
                ToolStrip bar = Field<ToolStrip>(f, "toolStripBase");
                Assert.Equal("Base Directory", bar.Items[0].Text);
                Assert.All(bar.Items.Cast<ToolStripItem>(), x => Assert.True(x.Visible && x.Bounds.Width > 0));
                ToolStripItem box = bar.Items[1];
                int width = box.Bounds.Width;
                Assert.True(width > 300);
                // Widening the window by 100 must widen the box by exactly 100, so the box takes
                // all the extra width; Pump waits for the relayout.
                f.Width += 100;
                Pump(() => box.Bounds.Width == width + 100);
            });
        }

        [Fact]
        public void Job02_CtrlHeldStartsSafeModeWithExternalBuffers()
        {
            // Ctrl is pressed through xdotool on a focused helper window and confirmed through
            // Control.ModifierKeys before Start, so the new form is created while Ctrl is held.
            OnUiThread(() =>
            {
                Form helper = new Form();
                helper.Text = "ctrl-helper";
                helper.Show();
                Pump(() => helper.Created);
                Process.Start("xdotool", "search --name ctrl-helper windowfocus --sync keydown ctrl").WaitForExit();
                try
                {
                    Pump(() => (Control.ModifierKeys & Keys.Control) != 0);
                    Use(Start(), f =>
                    {
                        Assert.EndsWith("  ### Safe mode ###", f.Text);
                        Assert.NotNull(Field<object>(f, "m_extbuf"));
                    });
                }
                finally
                {
                    // Releasing Ctrl in finally keeps a failed assertion from leaving the key down
                    // for the tests that run after this one.
                    Process.Start("xdotool", "keyup ctrl").WaitForExit();
                    helper.Dispose();
                }
            });
        }

        [Fact]
        public void Job03_FolderButtonRegistersEveryFile()
        {
            string dir = Path.Combine(Data(), "base");
            Run(f =>
            {
                Register(f, dir);
                // Each row becomes its subitem texts; the asserts read column 2 as the name, 3 as
                // the folder, 5 as the size in N0 form and 7 as the full path.
                string[][] rows = List(f).Items.Cast<ListViewItem>()
                    .Select(x => x.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToArray();
                Assert.Equal(new[] { "a.txt", "n.txt", "r.bin" }, rows.Select(r => r[2]).OrderBy(x => x));
                string[] n = rows.Single(r => r[2] == "n.txt");
                Assert.Equal("sub", n[3]);
                Assert.Equal(new FileInfo(Path.Combine(dir, "sub", "n.txt")).Length.ToString("N0"), n[5]);
                Assert.Equal(Path.Combine(dir, "sub", "n.txt"), n[7]);
                Assert.StartsWith("Total File size : ", Status(f));
                // Nothing is excluded yet, so the count is zero, and registering files enables
                // Build.
                Assert.Equal("0 file(s) excluded.", Status(f, "toolStripStatusLabel_rightMessage"));
                Assert.Equal("3 file(s) registered.", Status(f, "toolStripStatusLabel_fileCount"));
                Assert.True(Field<Button>(f, "button_buildCpkFile").Enabled);
            });
        }

        [Fact]
        public void Job04_ExcludedFilesAreSavedAndMatchedByWildcardsUnderTheFolder()
        {
            string dir = Path.Combine(Data(), "base");
            // These files are created before Register, so the first scan lists them and the
            // exclusions then remove some.
            File.WriteAllText(Path.Combine(dir, "old.bak"), "x");
            File.WriteAllText(Path.Combine(dir, "sub", "x1.dat"), "x");
            File.WriteAllText(Path.Combine(dir, "x2.dat"), "x");
            File.WriteAllText(Path.Combine(dir, "[draft] plan.txt"), "x");
            Run(f =>
            {
                Register(f, dir);
                string asked = null;
                // A blank line must not exclude everything; "?", "[" and a folder in the pattern count.
                Answer<FormEditor>(e => { e.textBox_editText.Text = "*.bak\r\n\r\nsub/x?.dat\r\n[draft]*"; e.DialogResult = DialogResult.OK; });
                AnswerBox(DialogResult.Yes, text => asked = text);
                Click(f, "button_editExcludeFiles_Click");
                Assert.Equal("Updates a contents list by new excluded list ?", asked);
                // Of the four new files, *.bak removes old.bak, sub/x?.dat removes sub/x1.dat but
                // not the top-level x2.dat, and [draft]* removes "[draft] plan.txt", so brackets
                // match literally; that makes the 3 excluded.
                Assert.Equal(new[] { "a.txt", "n.txt", "r.bin", "x2.dat" },
                    List(f).Items.Cast<ListViewItem>().Select(x => x.SubItems[2].Text).OrderBy(x => x));
                Assert.Equal("3 file(s) excluded.", Status(f, "toolStripStatusLabel_rightMessage"));
                Assert.Contains("sub/x?.dat", File.ReadAllText(Path.Combine(ExeDir, "WelveRaExcludedFiles.txt")));

                FormEditor seen = null;
                Answer<FormEditor>(e => { seen = e; e.DialogResult = DialogResult.Cancel; });
                Click(f, "button_editExcludeFiles_Click");
                // Reopening the editor shows the saved list with the blank line dropped and each
                // pattern ended by CRLF.
                Assert.Equal("*.bak\r\nsub/x?.dat\r\n[draft]*\r\n", seen.textBox_editText.Text);
            });
        }

        [Fact]
        public void Job05_BuildWritesTheCpkAndTheHeaderAndShowsTheResult()
        {
            string root = Data();
            string cpk = Path.Combine(root, "out.cpk");
            Run(f =>
            {
                Register(f, Path.Combine(root, "base"));
                int ticks = 0;
                // This counts status changes that show build progress; a three-file build is
                // expected to give at least three.
                Field<ToolStripStatusLabel>(f, "toolStripStatusLabel_message").TextChanged += (s, e) =>
                {
                    if (Status(f).StartsWith("Building... ")) ticks++;
                };
                // The path is typed as out.bin, and leaving the path box is expected to turn it
                // into out.cpk, the name the later asserts check; out.h is written beside it.
                string done = Build(f, Path.Combine(root, "out.bin"), s =>
                {
                    Call(s, "comboBox_cpkFilePath_Leave", null, EventArgs.Empty);
                    Field<ComboBox>(s, "comboBox_filemode").SelectedIndex = 2;
                    Field<CheckBox>(s, "checkBox_outputHeader").Checked = true;
                });
                Assert.StartsWith("Complete|", done);
                Assert.Contains("Elapsed Time : ", done);
                Assert.True(ticks >= 3);
                Assert.Equal("Saved " + cpk + ".", Status(f));
                Assert.True(File.Exists(cpk));
                ListViewItem n = List(f).Items.Cast<ListViewItem>().Single(x => x.SubItems[2].Text == "n.txt");
                ListViewItem r = List(f).Items.Cast<ListViewItem>().Single(x => x.SubItems[2].Text == "r.bin");
                Assert.Equal(2, n.StateImageIndex);
                Assert.Equal(1, r.StateImageIndex);
                Assert.True(double.Parse(n.SubItems[6].Text) < 50);
                Assert.Equal("3,000", r.SubItems[4].Text);
                string header = File.ReadAllText(Path.Combine(root, "out.h"));
                // In the stub's ExportHeader, content path sub/n.txt is upper-cased to SUB/N.TXT
                // and every non-alphanumeric character becomes '_', which gives ID_SUB_N_TXT; the
                // value is the ID shown in column 1.
                Assert.Contains("#define ID_SUB_N_TXT (" + n.SubItems[1].Text + ")", header);
            });
        }

        [Fact]
        public void Job06_CancelStopsTheBuildAndAllowsANewOne()
        {
            string root = Data();
            // Three hundred extra files make the build long enough that the cancel lands while it
            // is still running.
            for (int i = 0; i < 300; i++) File.WriteAllText(Path.Combine(root, "base", "f" + i + ".txt"), "file " + i);
            string cpk = Path.Combine(root, "out.cpk");
            Run(f =>
            {
                Register(f, Path.Combine(root, "base"));
                StartBuild(f, cpk);
                Pump(() => Status(f).StartsWith("Building... "));
                Click(f, "button_cancel_Click");
                Assert.Equal("Canceled.", Status(f));
                // Pumping events for about 100 ms lets any pending build step run; afterwards the
                // partial archive must still be gone and the status must not have been
                // overwritten.
                for (int i = 0; i < 20; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(5); }
                Assert.False(File.Exists(cpk));
                Assert.StartsWith("Canceled.", Status(f));
                Assert.True(Field<Button>(f, "button_buildCpkFile").Enabled);

                // A second build to the same path must start cleanly and finish.
                Assert.StartsWith("Complete|", Build(f, cpk));
                Assert.True(File.Exists(cpk));
            });
        }

        [Fact]
        public void Job07_DroppedCpkIsListed()
        {
            string root = Data();
            string cpk = Path.Combine(root, "out.cpk");
            Run(f =>
            {
                Register(f, Path.Combine(root, "base"));
                Build(f, cpk, s => Field<ComboBox>(s, "comboBox_filemode").SelectedIndex = 2);
            });
            // A fresh form is used so that the list can only come from the dropped archive and not
            // from the earlier registration.
            Run(f =>
            {
                Drop(f, cpk);
                Assert.Equal("Registered CPK File : " + cpk, Status(f));
                // When a CPK is listed, the first column is headed ID instead of the usual
                // heading.
                Assert.Equal("ID", Field<ColumnHeader>(f, "columnHeader_first").Text);
                Assert.Equal(new[] { "a.txt", "n.txt", "r.bin" },
                    List(f).Items.Cast<ListViewItem>().Select(x => x.SubItems[2].Text).OrderBy(x => x));
                Assert.True(Field<Button>(f, "button_showCpkFileInfo").Enabled);
            });
        }

        [Fact]
        public void Job08_InfoWindowDescribesTheOpenedCpk()
        {
            string root = Data();
            string cpk = Path.Combine(root, "out.cpk");
            Run(f =>
            {
                Register(f, Path.Combine(root, "base"));
                Build(f, cpk);
                Drop(f, cpk);
                Func<string> info = AnswerMessage();
                Click(f, "button_showCpkFileInfo_Click");
                Assert.StartsWith("CPK file information|", info());
                Assert.Contains(cpk, info());
                // The count comes from the archive's table and is printed in N0 form, so three
                // entries read "3".
                Assert.Contains("Files : 3", info());
            });
        }

        [Fact]
        public void Job09_ExtractWritesEveryEntryWithItsOriginalBytes()
        {
            string root = Data();
            string cpk = Path.Combine(root, "out.cpk");
            string output = Path.Combine(root, "extracted");
            Directory.CreateDirectory(output);
            Run(f =>
            {
                Register(f, Path.Combine(root, "base"));
                // Masking scrambles the directory tables, so reading the dropped archive must undo
                // it before the entries can be found.
                Build(f, cpk, s => Field<CheckBox>(s, "checkBox_maskDirInfo").Checked = true);
                Drop(f, cpk);
                // A single string carries the confirmation prompt that names the folder and then
                // the completion notice.
                Assert.Equal("Output the internal files. Ready?\r\n" + output + "|WelveRa|Complete.", Extract(f, output));
            });
            // Bytes are compared after the form has closed, against the source files under base.
            foreach (string name in new[] { "a.txt", "sub/n.txt", "sub/r.bin" })
            {
                Assert.Equal(File.ReadAllBytes(Path.Combine(root, "base", name)), File.ReadAllBytes(Path.Combine(output, name)));
            }
        }

        [Fact]
        public void Job10_DeleteKeyRemovesTheSelectedEntry()
        {
            string dir = Path.Combine(Data(), "base");
            Run(f =>
            {
                Register(f, dir);
                Select(f, "n.txt");
                Call(f, "FormMain_KeyDown", f, new KeyEventArgs(Keys.Delete));
                Select(f, "a.txt");
                Call(f, "FormMain_KeyDown", f, new KeyEventArgs(Keys.Delete));
                Assert.Equal(new[] { "r.bin" }, List(f).Items.Cast<ListViewItem>().Select(x => x.SubItems[2].Text));
                // The maker's own list must shrink in step with the view, not only the visible
                // rows.
                Assert.Equal(1, Field<CriCpkMaker.CpkMaker>(f, "m_cpkmkr").FileDatas.Count);
            });
        }

        [Fact]
        public void Job11_WriteToNewFileWritesABuiltEntry()
        {
            string root = Data();
            string target = Path.Combine(root, "copy.txt");
            Run(f =>
            {
                Register(f, Path.Combine(root, "base"));
                Assert.Same(Field<ContextMenuStrip>(f, "contextMenuStrip_listMenu"), List(f).ContextMenuStrip);
                Select(f, "n.txt");
                string said = null;
                // Before any build the entries are plain files rather than CPK contents, so the
                // command is refused with a message.
                AnswerBox(DialogResult.OK, text => said = text);
                Click(f, "writeToNewFileToolStripMenuItem_Click");
                Assert.Equal("This is not CPK File", said);

                Build(f, Path.Combine(root, "out.cpk"));
                Select(f, "n.txt");
                // The Save As dialog starts with the entry's name in its file box; the test
                // replaces it with the target path and presses Save.
                Answer(d => d.Text == "Save As", d =>
                {
                    Ui.Controls(d).OfType<ComboBox>().First(c => c.Text == "n.txt").Text = target;
                    Ui.Controls(d).OfType<Button>().First(b => b.Text == "Save").PerformClick();
                });
                Click(f, "writeToNewFileToolStripMenuItem_Click");
            });
            // The written file must equal the source file byte for byte.
            Assert.Equal(File.ReadAllBytes(Path.Combine(root, "base", "sub", "n.txt")), File.ReadAllBytes(target));
        }

        [Fact]
        public void Job12_ChangeInTheFolderOffersARescan()
        {
            string dir = Path.Combine(Data(), "base");
            Run(f =>
            {
                Register(f, dir);
                string asked = null;
                // The answer is armed before the file is written, because the prompt comes from
                // the folder change and not from a click.
                AnswerBox(DialogResult.Yes, text => asked = text);
                File.WriteAllText(Path.Combine(dir, "new.txt"), "new");
                // Answering Yes rescans the folder, so the list grows from 3 entries to 4.
                Pump(() => List(f).Items.Count == 4);
                Assert.Equal("Updates in base directory.\r\nUpdates list ?", asked);
            });
        }

        [Fact]
        public void Job13_DoubleClickOpensTheListedFile()
        {
            string dir = Path.Combine(Data(), "base");
            string mark = Path.Combine(dir, "..", "ran");
            string script = Path.Combine(dir, "run.sh");
            // The script leaves a mark file one folder up, so its appearance shows that the listed
            // file was opened and run.
            File.WriteAllText(script, "#!/bin/sh\ntouch " + mark + "\n");
            // chmod makes the script executable so that opening it can run it.
            Process.Start("chmod", "+x " + script).WaitForExit();
            Run(f =>
            {
                Register(f, dir);
                Select(f, "run.sh");
                Click(f, "listView_contentsList_DoubleClick");
                Pump(() => File.Exists(mark));
            });
        }

        [Fact]
        public void Job14_BuildChoicesAreSavedOnClosingAndReadOnTheNextStart()
        {
            string root = Data();
            Run(f =>
            {
                Register(f, Path.Combine(root, "base"));
                Build(f, Path.Combine(root, "out.cpk"), s =>
                {
                    // 2048 is already a power of two, so the slider keeps it unchanged at position
                    // 11.
                    Field<CyvirelCpkMaker.UCAlignSlider>(s, "alignSlider").DataAlign = 2048;
                    Field<CheckBox>(s, "checkBox_tryCompression").Checked = false;
                    Field<ComboBox>(s, "comboBox_filemode").SelectedIndex = 1;
                    Field<CheckBox>(s, "checkBox_outputHeader").Checked = true;
                    Field<CheckBox>(s, "checkBox_maskDirInfo").Checked = true;
                });
            });
            // Closing the first form is expected to have written the settings file beside the
            // executable.
            Assert.True(File.Exists(Path.Combine(ExeDir, "WelveRa.settings")));
            // The second form is a new start, so the choices read from the cancelled build dialog
            // must come from the saved settings.
            OnUiThread(() => Use(Start(), f =>
            {
                Register(f, Path.Combine(root, "base"));
                FormSave seen = null;
                Answer<FormSave>(s => { seen = s; s.DialogResult = DialogResult.Cancel; });
                Click(f, "button_buildCpkFile_Click");
                Assert.Equal(2048u, seen.DataAlign);
                Assert.False(seen.TryCompress);
                Assert.Equal(1u, seen.FileMode);
                Assert.True(seen.OutputHeader);
                Assert.True(seen.MaskDirInfo);
            }));
        }
    }
}
