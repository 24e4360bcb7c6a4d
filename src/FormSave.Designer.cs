namespace CpkTest
{
    partial class FormSave
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormSave));
            this.button_cpkFilePathRefer = new System.Windows.Forms.Button();
            this.label_cpkFilePath = new System.Windows.Forms.Label();
            this.checkBox_tryCompression = new System.Windows.Forms.CheckBox();
            this.groupBox_settings = new System.Windows.Forms.GroupBox();
            this.button_default = new System.Windows.Forms.Button();
            this.label_outputHeader = new System.Windows.Forms.Label();
            this.comboBox_filemode = new System.Windows.Forms.ComboBox();
            this.label_filemode = new System.Windows.Forms.Label();
            this.checkBox_outputHeader = new System.Windows.Forms.CheckBox();
            this.checkBox_maskDirInfo = new System.Windows.Forms.CheckBox();
            this.button_startToBuilding = new System.Windows.Forms.Button();
            this.button_cancel = new System.Windows.Forms.Button();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.comboBox_cpkFilePath = new System.Windows.Forms.ComboBox();
            this.groupBox_settings.SuspendLayout();
            this.SuspendLayout();
            // 
            // button_cpkFilePathRefer
            // 
            this.button_cpkFilePathRefer.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.button_cpkFilePathRefer.Location = new System.Drawing.Point(547, 27);
            this.button_cpkFilePathRefer.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.button_cpkFilePathRefer.Name = "button_cpkFilePathRefer";
            this.button_cpkFilePathRefer.Size = new System.Drawing.Size(33, 24);
            this.button_cpkFilePathRefer.TabIndex = 4;
            this.button_cpkFilePathRefer.Text = "...";
            this.button_cpkFilePathRefer.UseVisualStyleBackColor = true;
            this.button_cpkFilePathRefer.Click += new System.EventHandler(this.button_cpkFilePathRefer_Click);
            // 
            // label_cpkFilePath
            // 
            this.label_cpkFilePath.AutoSize = true;
            this.label_cpkFilePath.Location = new System.Drawing.Point(13, 8);
            this.label_cpkFilePath.Name = "label_cpkFilePath";
            this.label_cpkFilePath.Size = new System.Drawing.Size(77, 15);
            this.label_cpkFilePath.TabIndex = 2;
            this.label_cpkFilePath.Text = "&CPK file path";
            // 
            // checkBox_tryCompression
            // 
            this.checkBox_tryCompression.AutoSize = true;
            this.checkBox_tryCompression.Location = new System.Drawing.Point(273, 17);
            this.checkBox_tryCompression.Name = "checkBox_tryCompression";
            this.checkBox_tryCompression.Size = new System.Drawing.Size(118, 19);
            this.checkBox_tryCompression.TabIndex = 2;
            this.checkBox_tryCompression.Text = "&Try Compression";
            this.toolTip.SetToolTip(this.checkBox_tryCompression, "Try compression.\r\nWhen size does not become small, \r\nit is not compressed.");
            this.checkBox_tryCompression.UseVisualStyleBackColor = true;
            // 
            // groupBox_settings
            // 
            this.groupBox_settings.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.groupBox_settings.Controls.Add(this.button_default);
            this.groupBox_settings.Controls.Add(this.label_outputHeader);
            this.groupBox_settings.Controls.Add(this.comboBox_filemode);
            this.groupBox_settings.Controls.Add(this.label_filemode);
            this.groupBox_settings.Controls.Add(this.checkBox_outputHeader);
            this.groupBox_settings.Controls.Add(this.checkBox_maskDirInfo);
            this.groupBox_settings.Controls.Add(this.checkBox_tryCompression);
            this.groupBox_settings.Location = new System.Drawing.Point(16, 59);
            this.groupBox_settings.Name = "groupBox_settings";
            this.groupBox_settings.Size = new System.Drawing.Size(564, 106);
            this.groupBox_settings.TabIndex = 5;
            this.groupBox_settings.TabStop = false;
            this.groupBox_settings.Text = "Settings";
            // 
            // button_default
            // 
            this.button_default.Location = new System.Drawing.Point(474, 19);
            this.button_default.Name = "button_default";
            this.button_default.Size = new System.Drawing.Size(75, 23);
            this.button_default.TabIndex = 5;
            this.button_default.Text = "Default";
            this.button_default.UseVisualStyleBackColor = true;
            this.button_default.Click += new System.EventHandler(this.button_default_Click);
            // 
            // label_outputHeader
            // 
            this.label_outputHeader.AutoSize = true;
            this.label_outputHeader.Location = new System.Drawing.Point(290, 82);
            this.label_outputHeader.Name = "label_outputHeader";
            this.label_outputHeader.Size = new System.Drawing.Size(142, 15);
            this.label_outputHeader.TabIndex = 4;
            this.label_outputHeader.Text = "Definition of ID numbers.";
            // 
            // comboBox_filemode
            // 
            this.comboBox_filemode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_filemode.FormattingEnabled = true;
            this.comboBox_filemode.Items.AddRange(new object[] {
            "Filename",
            "ID",
            "ID + Filename"});
            this.comboBox_filemode.Location = new System.Drawing.Point(80, 64);
            this.comboBox_filemode.Name = "comboBox_filemode";
            this.comboBox_filemode.Size = new System.Drawing.Size(133, 23);
            this.comboBox_filemode.TabIndex = 1;
            this.toolTip.SetToolTip(this.comboBox_filemode, "choose the file mode of the CPK file.");
            this.comboBox_filemode.SelectedValueChanged += new System.EventHandler(this.comboBox_filemode_SelectedValueChanged);
            // 
            // label_filemode
            // 
            this.label_filemode.AutoSize = true;
            this.label_filemode.Location = new System.Drawing.Point(12, 67);
            this.label_filemode.Name = "label_filemode";
            this.label_filemode.Size = new System.Drawing.Size(62, 15);
            this.label_filemode.TabIndex = 0;
            this.label_filemode.Text = "File Mode";
            // 
            // checkBox_outputHeader
            // 
            this.checkBox_outputHeader.AutoSize = true;
            this.checkBox_outputHeader.Location = new System.Drawing.Point(273, 62);
            this.checkBox_outputHeader.Name = "checkBox_outputHeader";
            this.checkBox_outputHeader.Size = new System.Drawing.Size(106, 19);
            this.checkBox_outputHeader.TabIndex = 3;
            this.checkBox_outputHeader.Text = "Output &Header";
            this.toolTip.SetToolTip(this.checkBox_outputHeader, "Output CPK file information as a header.\r\nIt is the header file that ID was defi" +
        "ned.");
            this.checkBox_outputHeader.UseVisualStyleBackColor = true;
            // 
            // checkBox_maskDirInfo
            // 
            this.checkBox_maskDirInfo.AutoSize = true;
            this.checkBox_maskDirInfo.Location = new System.Drawing.Point(273, 39);
            this.checkBox_maskDirInfo.Name = "checkBox_maskDirInfo";
            this.checkBox_maskDirInfo.Size = new System.Drawing.Size(181, 19);
            this.checkBox_maskDirInfo.TabIndex = 2;
            this.checkBox_maskDirInfo.Text = "&Mask directories information";
            this.toolTip.SetToolTip(this.checkBox_maskDirInfo, "Mask directory information of CPK file.\r\nFile data is not mask.");
            this.checkBox_maskDirInfo.UseVisualStyleBackColor = true;
            // 
            // button_startToBuilding
            // 
            this.button_startToBuilding.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.button_startToBuilding.Image = ((System.Drawing.Image)(resources.GetObject("button_startToBuilding.Image")));
            this.button_startToBuilding.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.button_startToBuilding.Location = new System.Drawing.Point(268, 182);
            this.button_startToBuilding.Name = "button_startToBuilding";
            this.button_startToBuilding.Size = new System.Drawing.Size(153, 32);
            this.button_startToBuilding.TabIndex = 0;
            this.button_startToBuilding.Text = "Start to &Build";
            this.button_startToBuilding.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.button_startToBuilding.UseVisualStyleBackColor = true;
            this.button_startToBuilding.Click += new System.EventHandler(this.button_startToBuilding_Click);
            // 
            // button_cancel
            // 
            this.button_cancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.button_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_cancel.Location = new System.Drawing.Point(427, 182);
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.Size = new System.Drawing.Size(153, 32);
            this.button_cancel.TabIndex = 1;
            this.button_cancel.Text = "&Cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.DefaultExt = "cpk";
            this.saveFileDialog.FileName = "default";
            this.saveFileDialog.Filter = "CPK File|*.cpk|All File|*.*";
            this.saveFileDialog.InitialDirectory = "c:\\";
            this.saveFileDialog.RestoreDirectory = true;
            this.saveFileDialog.Title = "Build CPK File";
            // 
            // toolTip
            // 
            this.toolTip.AutomaticDelay = 750;
            this.toolTip.IsBalloon = true;
            // 
            // comboBox_cpkFilePath
            // 
            this.comboBox_cpkFilePath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBox_cpkFilePath.FormattingEnabled = true;
            this.comboBox_cpkFilePath.Location = new System.Drawing.Point(16, 27);
            this.comboBox_cpkFilePath.Name = "comboBox_cpkFilePath";
            this.comboBox_cpkFilePath.Size = new System.Drawing.Size(526, 23);
            this.comboBox_cpkFilePath.TabIndex = 6;
            this.comboBox_cpkFilePath.Leave += new System.EventHandler(this.comboBox_cpkFilePath_Leave);
            // 
            // FormSave
            // 
            this.AcceptButton = this.button_startToBuilding;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button_cancel;
            this.ClientSize = new System.Drawing.Size(592, 224);
            this.Controls.Add(this.comboBox_cpkFilePath);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.button_startToBuilding);
            this.Controls.Add(this.groupBox_settings);
            this.Controls.Add(this.label_cpkFilePath);
            this.Controls.Add(this.button_cpkFilePathRefer);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormSave";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Build CPK file";
            this.groupBox_settings.ResumeLayout(false);
            this.groupBox_settings.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button button_cpkFilePathRefer;
        private System.Windows.Forms.Label label_cpkFilePath;
        private System.Windows.Forms.CheckBox checkBox_tryCompression;
        private System.Windows.Forms.GroupBox groupBox_settings;
        private System.Windows.Forms.Button button_startToBuilding;
        private System.Windows.Forms.Button button_cancel;
        private System.Windows.Forms.Label label_filemode;
        private System.Windows.Forms.ComboBox comboBox_filemode;
        private System.Windows.Forms.CheckBox checkBox_outputHeader;
        private System.Windows.Forms.Label label_outputHeader;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        private System.Windows.Forms.CheckBox checkBox_maskDirInfo;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.ComboBox comboBox_cpkFilePath;
        private System.Windows.Forms.Button button_default;

        CyvirelCpkMaker.UCAlignSlider alignSlider;
        private void InitializeAlignSlider()
        {
            this.alignSlider = new CyvirelCpkMaker.UCAlignSlider();
            this.alignSlider.Location = new System.Drawing.Point(10, 18);
            this.alignSlider.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.alignSlider.Size = new System.Drawing.Size(182, 41);
            toolTip.SetToolTip(this.alignSlider.trackBar, "Align of file data.\r\nPlease make it the value that\r\nmatched the specifications of" +
        " the platform.\r\nWhen big value, useless size increases.");
            this.groupBox_settings.Controls.Add(this.alignSlider);
        }
    }
}
