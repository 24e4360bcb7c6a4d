/*
 * Checks error paths of the main window, driving it through the Ui helpers on their own UI thread.
 * Each test makes a fresh temp folder, registers its "base" folder as packing source, then builds,
 * drops files or extracts. Covered: a build to an unwritable path, dropping files that are not
 * whole archives, and opening an archive built without names.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static WelveRa.Tests.Ui;

namespace WelveRa.Tests
{
    /// <summary> Error paths and branches that the jobs rest on </summary>
    public class RuleTests
    {
        [Fact]
        public void BuildThatCannotWriteStopsWithTheErrorAndAllowsANewBuild()
        {
            string root = Data();
            Run(f =>
            {
                Register(f, Path.Combine(root, "base"));
                string said = null;
                AnswerBox(DialogResult.OK, text => said = text);
                // The "missing" folder is never created, so writing out.cpk fails.
                StartBuild(f, Path.Combine(root, "missing", "out.cpk"));
                // The error box shows up asynchronously, so the test waits until the answering
                // timer has read its text.
                Pump(() => said != null);
                Assert.StartsWith("Error Stop : ", said);
                Assert.Contains("out.cpk", said);
                // After the error, the build button is enabled again so that a new build can
                // start.
                Assert.True(Field<Button>(f, "button_buildCpkFile").Enabled);
            });
        }

        [Fact]
        public void FilesThatAreNotCpksFailTheAnalysis()
        {
            string root = Data();
            string cpk = Path.Combine(root, "out.cpk");
            string cut = Path.Combine(root, "cut.cpk");
            string other = Path.Combine(root, "other.cpk");
            File.WriteAllText(other, "not an archive at all");
            Run(f =>
            {
                Register(f, Path.Combine(root, "base"));
                Build(f, cpk);
                byte[] whole = File.ReadAllBytes(cpk);
                // Dropping the last 10 bytes of a valid archive gives a truncated copy.
                File.WriteAllBytes(cut, whole.Take(whole.Length - 10).ToArray());
                foreach (string path in new[] { other, cut })
                {
                    // Each answerer stops after its first window, so every drop needs a new one.
                    Func<string> said = AnswerMessage();
                    Drop(f, path);
                    Assert.Equal("Error|Failed analyze of CPK file.", said());
                }
            });
        }

        [Fact]
        public void CpkWithoutNamesListsAndExtractsEntriesByTheirIds()
        {
            string root = Data();
            string named = Path.Combine(root, "named.cpk");
            string ids = Path.Combine(root, "ids.cpk");
            string output = Path.Combine(root, "extracted");
            Directory.CreateDirectory(output);
            Run(f =>
            {
                Register(f, Path.Combine(root, "base"));
                Build(f, named);
                Build(f, ids, s => Field<ComboBox>(s, "comboBox_filemode").SelectedIndex = 1);
                // Column 1 of n.txt's row in the packing list is read before any drop, and that
                // value is the name its extracted copy gets.
                string n = List(f).Items.Cast<ListViewItem>().Single(x => x.SubItems[2].Text == "n.txt").SubItems[1].Text;

                Drop(f, named);
                Assert.Equal("No.", Field<ColumnHeader>(f, "columnHeader_first").Text);
                Assert.NotEqual(0, Field<ColumnHeader>(f, "columnHeader_filename").Width);

                Drop(f, ids);
                Assert.Equal("ID", Field<ColumnHeader>(f, "columnHeader_first").Text);
                Assert.Equal(0, Field<ColumnHeader>(f, "columnHeader_filename").Width);
                // Only the closing window's title and text are checked, not the confirmation text
                // before them.
                Assert.EndsWith("|WelveRa|Complete.", Extract(f, output));
                Assert.Equal(File.ReadAllBytes(Path.Combine(root, "base", "sub", "n.txt")), File.ReadAllBytes(Path.Combine(output, n)));
            });
        }
    }
}
