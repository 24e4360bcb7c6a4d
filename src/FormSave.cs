/*
 * A modal dialog that collects the settings for building a CPK file: output path, data alignment,
 * compression, file mode, directory masking and header output. Callers set the properties, show
 * the dialog, and read them back once it closes with OK. The path box shows forward slashes, while
 * CpkFilePath hands back backslashes. Picking a file mode enables or disables the header option,
 * and the Default button resets every setting.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace CpkTest
{
    public partial class FormSave : Form
    {
        /// <summary>
        /// If either initializer throws, the partly built form is disposed before the exception
        /// goes on, because the caller never gets an instance to dispose.
        /// </summary>
        public FormSave()
        {
            try {
                this.InitializeComponent();
                this.InitializeAlignSlider();
            } catch {
                Dispose(true);
                throw;
            }
        }

        public string CpkFilePath {
            get { return this.comboBox_cpkFilePath.Text.Replace("/", "\\"); }
            set { this.comboBox_cpkFilePath.Text = value.Replace("\\", "/"); }
        }

        public uint DataAlign {
            get { return this.alignSlider.DataAlign; }
            set {this.alignSlider.DataAlign = value;}
        }

        public bool TryCompress {
            get { return this.checkBox_tryCompression.Checked; }
            set { this.checkBox_tryCompression.Checked = value; }
        }

        public uint FileMode {
            // With no selection, SelectedIndex is -1, which this cast turns into 4294967295.
            get { return (uint)this.comboBox_filemode.SelectedIndex; }
            set { this.comboBox_filemode.SelectedIndex = (int)value; }
        }

        public bool MaskDirInfo {
            get { return this.checkBox_maskDirInfo.Checked; }
            set { this.checkBox_maskDirInfo.Checked = value; }
        }

        public bool OutputHeader {
            // Header output reads as off in Filename mode (index 0), even if the box stayed
            // checked from an earlier mode.
            get { if (!this.checkBox_outputHeader.Checked) { return false; } return FileMode != 0; }
            set { this.checkBox_outputHeader.Checked = value;  }
        }

        private void button_startToBuilding_Click(object sender, EventArgs e)
        {
            bool isFound = false;
            string text = comboBox_cpkFilePath.Text;

            // The typed path joins the drop-down history only when no item equals it, so repeated
            // builds to the same file add no duplicates.
            foreach (var item in comboBox_cpkFilePath.Items) {
                if (item.Equals(text) == true) {
                    isFound = true;
                    break;
                }
            }

            if (isFound == false) {
                comboBox_cpkFilePath.Items.Add(text);
            }

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void button_cpkFilePathRefer_Click(object sender, EventArgs e)
        {
            // The dialog opens in the folder of the path in the box; a blank box leaves it unset.
            this.saveFileDialog.InitialDirectory = string.IsNullOrWhiteSpace(this.CpkFilePath) ? "" : Path.GetDirectoryName(this.CpkFilePath);
            if (this.saveFileDialog.ShowDialog() == DialogResult.OK) {
                this.comboBox_cpkFilePath.Text = this.saveFileDialog.FileName.Replace("\\", "/");
            }
            this.comboBox_cpkFilePath.Focus();
        }

        private void comboBox_filemode_SelectedValueChanged(object sender, EventArgs e)
        {
            // Any other index, such as -1 with nothing selected, leaves both controls as they are.
            switch (this.comboBox_filemode.SelectedIndex) {
                case 0: /* Filename */
                    this.checkBox_outputHeader.Enabled = false;
                    this.label_outputHeader.Enabled = false;
                    break;
                case 1: /* ID */
                case 2: /* ID + Filename */
                    this.checkBox_outputHeader.Enabled = true;
                    this.label_outputHeader.Enabled = true;
                    break;
            }
        }

        private void button_default_Click(object sender, EventArgs e)
        {
            this.checkBox_maskDirInfo.Checked = false;
            this.checkBox_outputHeader.Checked = false;
            this.checkBox_tryCompression.Checked = true;
            this.alignSlider.DataAlign = 512;
            this.comboBox_filemode.SelectedIndex = 0;
        }

        private void comboBox_cpkFilePath_Leave(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(this.comboBox_cpkFilePath.Text)) {
                return;
            }

            // The extension is forced to .cpk, so "C:/out/data.bin" becomes "C:/out/data.cpk". On
            // Windows, GetDirectoryName and Combine return backslashes, which are turned back into
            // forward slashes.
            string dirName  = Path.GetDirectoryName(this.comboBox_cpkFilePath.Text);
            string baseName = Path.GetFileNameWithoutExtension(this.comboBox_cpkFilePath.Text);
            string pathName;

            pathName = Path.Combine(dirName, baseName + ".cpk");
            pathName = pathName.Replace("\\", "/");
            this.comboBox_cpkFilePath.Text = pathName;
        }
    }
}
