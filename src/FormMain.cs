/*
 * Implements a Windows Forms main window that packs a folder into a CPK file, or opens an existing
 * CPK file to list its entries, inspect it and extract its contents, all through one CpkMaker
 * object. A dropped path, a single command-line argument or a toolbar dialog reaches
 * RegisterCpkFileOrBaseDirectory. For a folder it calls SetNewFolder, which scans the tree and
 * skips files matched by an exclude list kept beside the executable; for a file it calls
 * AnalyzeCpkFile. Either way ShowInfo then rebuilds the list view from the CpkMaker. A build is
 * started from the options dialog and advanced one Execute call per timer tick until END or ERROR,
 * while extraction calls Execute in a blocking loop. m_appstat, set by UpdateDisplayItem, decides
 * which controls are live and which folder-watcher and double-click actions apply. Options are
 * read from an XML settings file in Load and written back on every close; the CpkMaker itself is
 * created in Shown, so nothing that uses m_cpkmkr can run before Shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using CriCpkMaker;

namespace CpkTest
{
    /// <summary>
    /// メインフォーム
    /// </summary>
    public class FormMain : Form
    {
        /// <summary> アプリケーションの状態 </summary>
        enum AppStatus : int
        {
            /// <summary>
            /// Each value has a case in UpdateDisplayItem. BuiltCpk and BuiltCpkError share one
            /// control layout, and OpendCpk is the one case that enables extraction and the CPK
            /// info button.
            /// </summary>
            Empty = 0,
            RegstingContentsFile,
            RegsteredContentsFile,
            OpendCpk,
            BuildingCpk,
            BuiltCpk,
            BuiltCpkError
        }
        /// <summary> CPKMaker </summary>
        CpkMaker m_cpkmkr;
        /// <summary> アプリケーションの状態 </summary>
        AppStatus m_appstat;
        /// <summary>
        /// The alignment copied into the CpkMaker just before a build. InitializeSettings sets the
        /// default, and the settings file and the save-options dialog may replace it.
        /// </summary>
        uint m_data_align;
        /// <summary>
        /// Selects the TOC, ETOC and ITOC flag combination in button_buildCpkFile_Click (0, 1 or
        /// 2). InitializeSettings does not set it, so it stays 0 (the first combination) unless the
        /// settings file or the dialog supplies a value.
        /// </summary>
        uint m_file_mode;
        /// <summary>
        /// Copied into CpkMaker.ForceCompress at build time and shown to the user as the dialog's
        /// TryCompress option.
        /// </summary>
        bool m_force_compress;
        /// <summary>
        /// When true, a successful build is followed by a header export to a .h file with the CPK's
        /// base name in the CPK's folder.
        /// </summary>
        bool m_output_header;
        /// <summary>
        /// Copied into CpkMaker.Mask at build time.
        /// </summary>
        bool m_mask_dir_info;
        /// <summary>
        /// Null until the first build is confirmed. After that it holds the path the user accepted
        /// in the save dialog, so later builds start from that path instead of deriving one from
        /// the base directory.
        /// </summary>
        string m_cpk_file_path;
        /// <summary>
        /// The number of files the exclude mask removed during the most recent SetNewFolder, shown
        /// in the right-hand status text.
        /// </summary>
        int m_num_excluded;
        /// <summary>
        /// The save-options dialog. It is created once in Shown and reused, and its properties are
        /// loaded from the fields before each ShowDialog.
        /// </summary>
        FormSave m_form;
        /// <summary>
        /// A re-entrancy guard for timer_build_Tick. It is set while one tick does its work, so a
        /// tick raised during that work returns at once.
        /// </summary>
        bool m_enter_flg;
        /// <summary>
        /// The form width minus the base-directory text box width, measured once in Load. It stays
        /// 0 before that, which tells FormMain_SizeChanged to do nothing.
        /// </summary>
        int m_gap_width_text;

        /// <summary>
        /// Working buffers that exist only when the window was first shown with Ctrl held down and
        /// the allocation succeeded; otherwise null.
        /// </summary>
        CExternalBuffer m_extbuf;
        /// <summary>
        /// These control fields are created and configured by InitializeComponent and referenced by
        /// name throughout the handlers.
        /// </summary>
        private System.Windows.Forms.Button button_buildCpkFile;
        private System.Windows.Forms.ListView listView_contentsList;
        private System.Windows.Forms.ColumnHeader columnHeader_first;
        private System.Windows.Forms.ColumnHeader columnHeader_filename;
        private System.Windows.Forms.ColumnHeader columnHeader_dataSize;
        private System.Windows.Forms.ColumnHeader columnHeader_contentFilePath;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel_message;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel_fileCount;
        private System.Windows.Forms.Button button_clear;
        private System.Windows.Forms.Timer timer_build;
        private System.Windows.Forms.ColumnHeader columnHeader_localPath;
        private System.Windows.Forms.ColumnHeader columnHeader_dateTime;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip_listMenu;
        private System.Windows.Forms.ToolStripMenuItem writeToNewFileToolStripMenuItem;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog_extractFile;
        private System.Windows.Forms.ColumnHeader columnHeader_originalSize;
        private System.Windows.Forms.ColumnHeader columnHeader_compressPercentage;
        private System.Windows.Forms.Button button_editExcludeFiles;
        private System.Windows.Forms.ToolStripContainer toolStripContainer;
        private System.Windows.Forms.ToolStrip toolStripBase;
        private System.Windows.Forms.ToolStripButton toolStripButton_openCpkFile;
        private System.Windows.Forms.ToolStripTextBox toolStripTextBox_baseDirectory;
        private System.Windows.Forms.ToolStripLabel toolStripLabel_baseDirectory;
        private System.Windows.Forms.ToolStripButton toolStripButton_openPackingFolder;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.ToolStripButton toolStripButton_extractToFile;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel_rightMessage;
        private System.Windows.Forms.Button button_cancel;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.ColumnHeader columnHeader_stateIcon;
        private System.Windows.Forms.Button button_showCpkFileInfo;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Builds only the controls. The CpkMaker and the save dialog are created in Shown and the
        /// options are loaded in Load, so this constructor leaves them unset.
        /// </summary>
        public FormMain()
        {
            InitializeComponent();
            m_enter_flg = false;
        }

        /// <summary>
        /// Creates and wires the controls. The build and cancel buttons sit at the same position
        /// and UpdateDisplayItem shows one at a time. The timer ticks every millisecond, so builds
        /// advance whenever the message loop is free. The list uses imageList as its state images,
        /// where the keys at indices 1 and 2 mark uncompressed and compressed entries. The form
        /// accepts drops, and KeyPreview lets the Delete key reach FormMain_KeyDown whichever
        /// control has focus.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
            this.button_buildCpkFile = new System.Windows.Forms.Button();
            this.listView_contentsList = new System.Windows.Forms.ListView();
            this.columnHeader_stateIcon = new System.Windows.Forms.ColumnHeader();
            this.columnHeader_first = new System.Windows.Forms.ColumnHeader();
            this.columnHeader_filename = new System.Windows.Forms.ColumnHeader();
            this.columnHeader_contentFilePath = new System.Windows.Forms.ColumnHeader();
            this.columnHeader_dataSize = new System.Windows.Forms.ColumnHeader();
            this.columnHeader_originalSize = new System.Windows.Forms.ColumnHeader();
            this.columnHeader_compressPercentage = new System.Windows.Forms.ColumnHeader();
            this.columnHeader_localPath = new System.Windows.Forms.ColumnHeader();
            this.columnHeader_dateTime = new System.Windows.Forms.ColumnHeader();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.contextMenuStrip_listMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.writeToNewFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel_message = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripStatusLabel_rightMessage = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel_fileCount = new System.Windows.Forms.ToolStripStatusLabel();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.button_clear = new System.Windows.Forms.Button();
            this.timer_build = new System.Windows.Forms.Timer(this.components);
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.folderBrowserDialog_extractFile = new System.Windows.Forms.FolderBrowserDialog();
            this.button_editExcludeFiles = new System.Windows.Forms.Button();
            this.toolStripContainer = new System.Windows.Forms.ToolStripContainer();
            this.button_showCpkFileInfo = new System.Windows.Forms.Button();
            this.button_cancel = new System.Windows.Forms.Button();
            this.toolStripBase = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel_baseDirectory = new System.Windows.Forms.ToolStripLabel();
            this.toolStripTextBox_baseDirectory = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripButton_openPackingFolder = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_extractToFile = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton_openCpkFile = new System.Windows.Forms.ToolStripButton();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.contextMenuStrip_listMenu.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.toolStripContainer.ContentPanel.SuspendLayout();
            this.toolStripContainer.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer.SuspendLayout();
            this.toolStripBase.SuspendLayout();
            this.SuspendLayout();
            // 
            // button_buildCpkFile
            // 
            this.button_buildCpkFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_buildCpkFile.Enabled = false;
            this.button_buildCpkFile.Image = ((System.Drawing.Image)(resources.GetObject("button_buildCpkFile.Image")));
            this.button_buildCpkFile.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.button_buildCpkFile.Location = new System.Drawing.Point(497, 381);
            this.button_buildCpkFile.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.button_buildCpkFile.Name = "button_buildCpkFile";
            this.button_buildCpkFile.Size = new System.Drawing.Size(183, 32);
            this.button_buildCpkFile.TabIndex = 0;
            this.button_buildCpkFile.Text = "&Build CPK file...";
            this.button_buildCpkFile.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.button_buildCpkFile.UseVisualStyleBackColor = true;
            this.button_buildCpkFile.Click += new System.EventHandler(this.button_buildCpkFile_Click);
            // 
            // listView_contentsList
            // 
            this.listView_contentsList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listView_contentsList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader_stateIcon,
            this.columnHeader_first,
            this.columnHeader_filename,
            this.columnHeader_contentFilePath,
            this.columnHeader_dataSize,
            this.columnHeader_originalSize,
            this.columnHeader_compressPercentage,
            this.columnHeader_localPath,
            this.columnHeader_dateTime});
            this.listView_contentsList.ContextMenuStrip = this.contextMenuStrip_listMenu;
            this.listView_contentsList.FullRowSelect = true;
            this.listView_contentsList.GridLines = true;
            this.listView_contentsList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listView_contentsList.Location = new System.Drawing.Point(4, 4);
            this.listView_contentsList.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.listView_contentsList.Name = "listView_contentsList";
            this.listView_contentsList.Size = new System.Drawing.Size(676, 367);
            this.listView_contentsList.StateImageList = this.imageList;
            this.listView_contentsList.TabIndex = 1;
            this.listView_contentsList.UseCompatibleStateImageBehavior = false;
            this.listView_contentsList.View = System.Windows.Forms.View.Details;
            this.listView_contentsList.DoubleClick += new System.EventHandler(this.listView_contentsList_DoubleClick);
            // 
            // columnHeader_stateIcon
            // 
            this.columnHeader_stateIcon.Text = "";
            this.columnHeader_stateIcon.Width = 21;
            // 
            // columnHeader_first
            // 
            this.columnHeader_first.Text = "ID/No.";
            this.columnHeader_first.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.columnHeader_first.Width = 49;
            // 
            // columnHeader_filename
            // 
            this.columnHeader_filename.Text = "Filename";
            this.columnHeader_filename.Width = 161;
            // 
            // columnHeader_contentFilePath
            // 
            this.columnHeader_contentFilePath.Text = "Content File Path";
            this.columnHeader_contentFilePath.Width = 174;
            // 
            // columnHeader_dataSize
            // 
            this.columnHeader_dataSize.Text = "Data Size";
            this.columnHeader_dataSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.columnHeader_dataSize.Width = 90;
            // 
            // columnHeader_originalSize
            // 
            this.columnHeader_originalSize.Text = "Original Size";
            this.columnHeader_originalSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.columnHeader_originalSize.Width = 90;
            // 
            // columnHeader_compressPercentage
            // 
            this.columnHeader_compressPercentage.Text = "%";
            this.columnHeader_compressPercentage.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.columnHeader_compressPercentage.Width = 58;
            // 
            // columnHeader_localPath
            // 
            this.columnHeader_localPath.Text = "Local Path";
            this.columnHeader_localPath.Width = 243;
            // 
            // columnHeader_dateTime
            // 
            this.columnHeader_dateTime.Text = "DateTime";
            this.columnHeader_dateTime.Width = 135;
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "cpkfile_icon_16.png");
            this.imageList.Images.SetKeyName(1, "icon_uncompressed.png");
            this.imageList.Images.SetKeyName(2, "icon_compressed.png");
            // 
            // contextMenuStrip_listMenu
            // 
            this.contextMenuStrip_listMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.writeToNewFileToolStripMenuItem});
            this.contextMenuStrip_listMenu.Name = "contextMenuStrip_listMenu";
            this.contextMenuStrip_listMenu.Size = new System.Drawing.Size(160, 26);
            this.contextMenuStrip_listMenu.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_listMenu_Opening);
            // 
            // writeToNewFileToolStripMenuItem
            // 
            this.writeToNewFileToolStripMenuItem.Name = "writeToNewFileToolStripMenuItem";
            this.writeToNewFileToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            this.writeToNewFileToolStripMenuItem.Text = "Write to New File";
            this.writeToNewFileToolStripMenuItem.Click += new System.EventHandler(this.writeToNewFileToolStripMenuItem_Click);
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel_message,
            this.toolStripProgressBar,
            this.toolStripStatusLabel_rightMessage,
            this.toolStripStatusLabel_fileCount});
            this.statusStrip.Location = new System.Drawing.Point(0, 445);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Padding = new System.Windows.Forms.Padding(1, 0, 17, 0);
            this.statusStrip.Size = new System.Drawing.Size(684, 22);
            this.statusStrip.TabIndex = 3;
            this.statusStrip.Text = "statusStrip1";
            // 
            // toolStripStatusLabel_message
            // 
            this.toolStripStatusLabel_message.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripStatusLabel_message.Name = "toolStripStatusLabel_message";
            this.toolStripStatusLabel_message.Size = new System.Drawing.Size(620, 17);
            this.toolStripStatusLabel_message.Spring = true;
            this.toolStripStatusLabel_message.Text = "Drop a folder to pack or a CPK file to check.";
            this.toolStripStatusLabel_message.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // toolStripProgressBar
            // 
            this.toolStripProgressBar.Name = "toolStripProgressBar";
            this.toolStripProgressBar.Size = new System.Drawing.Size(200, 16);
            this.toolStripProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.toolStripProgressBar.Visible = false;
            // 
            // toolStripStatusLabel_rightMessage
            // 
            this.toolStripStatusLabel_rightMessage.Name = "toolStripStatusLabel_rightMessage";
            this.toolStripStatusLabel_rightMessage.Size = new System.Drawing.Size(25, 17);
            this.toolStripStatusLabel_rightMessage.Text = "     ";
            this.toolStripStatusLabel_rightMessage.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // toolStripStatusLabel_fileCount
            // 
            this.toolStripStatusLabel_fileCount.Name = "toolStripStatusLabel_fileCount";
            this.toolStripStatusLabel_fileCount.Size = new System.Drawing.Size(21, 17);
            this.toolStripStatusLabel_fileCount.Text = "    ";
            this.toolStripStatusLabel_fileCount.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // folderBrowserDialog
            // 
            this.folderBrowserDialog.Description = "Select a Folder for File packing.";
            this.folderBrowserDialog.ShowNewFolderButton = false;
            // 
            // button_clear
            // 
            this.button_clear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_clear.Enabled = false;
            this.button_clear.Location = new System.Drawing.Point(309, 381);
            this.button_clear.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.button_clear.Name = "button_clear";
            this.button_clear.Size = new System.Drawing.Size(111, 32);
            this.button_clear.TabIndex = 2;
            this.button_clear.Text = "Clear File List";
            this.button_clear.UseVisualStyleBackColor = true;
            this.button_clear.Visible = false;
            this.button_clear.Click += new System.EventHandler(this.button_clear_Click);
            // 
            // timer_build
            // 
            this.timer_build.Interval = 1;
            this.timer_build.Tick += new System.EventHandler(this.timer_build_Tick);
            // 
            // openFileDialog
            // 
            this.openFileDialog.Filter = "CPK File(*.cpk)|*.cpk|All Files(*.*)|*.*";
            this.openFileDialog.Title = "Open a CPK File.";
            // 
            // folderBrowserDialog_extractFile
            // 
            this.folderBrowserDialog_extractFile.Description = "Select a Extracting folder from CPK file.";
            // 
            // button_editExcludeFiles
            // 
            this.button_editExcludeFiles.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_editExcludeFiles.Location = new System.Drawing.Point(4, 381);
            this.button_editExcludeFiles.Name = "button_editExcludeFiles";
            this.button_editExcludeFiles.Size = new System.Drawing.Size(137, 32);
            this.button_editExcludeFiles.TabIndex = 6;
            this.button_editExcludeFiles.Text = "&Edit Excluded files ...";
            this.button_editExcludeFiles.UseVisualStyleBackColor = true;
            this.button_editExcludeFiles.Click += new System.EventHandler(this.button_editExcludeFiles_Click);
            // 
            // toolStripContainer
            // 
            // 
            // toolStripContainer.ContentPanel
            // 
            this.toolStripContainer.ContentPanel.Controls.Add(this.button_showCpkFileInfo);
            this.toolStripContainer.ContentPanel.Controls.Add(this.button_cancel);
            this.toolStripContainer.ContentPanel.Controls.Add(this.button_editExcludeFiles);
            this.toolStripContainer.ContentPanel.Controls.Add(this.listView_contentsList);
            this.toolStripContainer.ContentPanel.Controls.Add(this.button_buildCpkFile);
            this.toolStripContainer.ContentPanel.Controls.Add(this.button_clear);
            this.toolStripContainer.ContentPanel.Size = new System.Drawing.Size(684, 420);
            this.toolStripContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainer.Name = "toolStripContainer";
            this.toolStripContainer.Size = new System.Drawing.Size(684, 445);
            this.toolStripContainer.TabIndex = 7;
            this.toolStripContainer.Text = "toolStripContainer1";
            // 
            // toolStripContainer.TopToolStripPanel
            // 
            this.toolStripContainer.TopToolStripPanel.Controls.Add(this.toolStripBase);
            // 
            // button_showCpkFileInfo
            // 
            this.button_showCpkFileInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button_showCpkFileInfo.Location = new System.Drawing.Point(147, 381);
            this.button_showCpkFileInfo.Name = "button_showCpkFileInfo";
            this.button_showCpkFileInfo.Size = new System.Drawing.Size(125, 32);
            this.button_showCpkFileInfo.TabIndex = 7;
            this.button_showCpkFileInfo.Text = "Show CPK file info.";
            this.button_showCpkFileInfo.UseVisualStyleBackColor = true;
            this.button_showCpkFileInfo.Click += new System.EventHandler(this.button_showCpkFileInfo_Click);
            // 
            // button_cancel
            // 
            this.button_cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_cancel.Location = new System.Drawing.Point(497, 381);
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.Size = new System.Drawing.Size(183, 32);
            this.button_cancel.TabIndex = 7;
            this.button_cancel.Text = "&Cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
            // 
            // toolStripBase
            // 
            this.toolStripBase.AutoSize = false;
            this.toolStripBase.CanOverflow = false;
            this.toolStripBase.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStripBase.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripBase.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel_baseDirectory,
            this.toolStripTextBox_baseDirectory,
            this.toolStripButton_openPackingFolder,
            this.toolStripButton_extractToFile,
            this.toolStripButton_openCpkFile});
            this.toolStripBase.Location = new System.Drawing.Point(0, 0);
            this.toolStripBase.Name = "toolStripBase";
            this.toolStripBase.Size = new System.Drawing.Size(684, 25);
            this.toolStripBase.Stretch = true;
            this.toolStripBase.TabIndex = 0;
            // 
            // toolStripLabel_baseDirectory
            // 
            this.toolStripLabel_baseDirectory.Name = "toolStripLabel_baseDirectory";
            this.toolStripLabel_baseDirectory.Size = new System.Drawing.Size(82, 22);
            this.toolStripLabel_baseDirectory.Text = "Base Directory";
            // 
            // toolStripTextBox_baseDirectory
            // 
            this.toolStripTextBox_baseDirectory.AutoSize = false;
            this.toolStripTextBox_baseDirectory.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.toolStripTextBox_baseDirectory.Name = "toolStripTextBox_baseDirectory";
            this.toolStripTextBox_baseDirectory.ReadOnly = true;
            this.toolStripTextBox_baseDirectory.Size = new System.Drawing.Size(510, 25);
            // 
            // toolStripButton_openPackingFolder
            // 
            this.toolStripButton_openPackingFolder.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_openPackingFolder.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton_openPackingFolder.Image")));
            this.toolStripButton_openPackingFolder.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_openPackingFolder.Name = "toolStripButton_openPackingFolder";
            this.toolStripButton_openPackingFolder.Size = new System.Drawing.Size(23, 22);
            this.toolStripButton_openPackingFolder.ToolTipText = "Open the Base Directory for CPK File packing";
            this.toolStripButton_openPackingFolder.Click += new System.EventHandler(this.toolStripButton_openPackingFolder_Click);
            // 
            // toolStripButton_extractToFile
            // 
            this.toolStripButton_extractToFile.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButton_extractToFile.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_extractToFile.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton_extractToFile.Image")));
            this.toolStripButton_extractToFile.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_extractToFile.Name = "toolStripButton_extractToFile";
            this.toolStripButton_extractToFile.Size = new System.Drawing.Size(23, 22);
            this.toolStripButton_extractToFile.ToolTipText = "Extract content files from a CPK file.";
            this.toolStripButton_extractToFile.Click += new System.EventHandler(this.button_extract_file_Click);
            // 
            // toolStripButton_openCpkFile
            // 
            this.toolStripButton_openCpkFile.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButton_openCpkFile.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton_openCpkFile.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton_openCpkFile.Image")));
            this.toolStripButton_openCpkFile.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton_openCpkFile.Name = "toolStripButton_openCpkFile";
            this.toolStripButton_openCpkFile.Size = new System.Drawing.Size(23, 22);
            this.toolStripButton_openCpkFile.ToolTipText = "Open a CPK File. \r\nYou can check the CPK file information.";
            this.toolStripButton_openCpkFile.Click += new System.EventHandler(this.button_openCpk_Click);
            // 
            // toolTip
            // 
            this.toolTip.IsBalloon = true;
            // 
            // FormMain
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(684, 467);
            this.Controls.Add(this.toolStripContainer);
            this.Controls.Add(this.statusStrip);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.MinimumSize = new System.Drawing.Size(473, 240);
            this.Name = "FormMain";
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.FormMain_DragDrop);
            this.SizeChanged += new System.EventHandler(this.FormMain_SizeChanged);
            this.Shown += new System.EventHandler(this.FormMain_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormMain_FormClosing);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.FormMain_DragEnter);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FormMain_KeyDown);
            this.Load += new System.EventHandler(this.FormMain_Load);
            this.contextMenuStrip_listMenu.ResumeLayout(false);
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.toolStripContainer.ContentPanel.ResumeLayout(false);
            this.toolStripContainer.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer.ResumeLayout(false);
            this.toolStripContainer.PerformLayout();
            this.toolStripBase.ResumeLayout(false);
            this.toolStripBase.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// デフォルト設定の読込
        /// </summary>
        public void InitializeSettings()
        {
            // LoadSettings calls this before it reads the settings file, so these are the values
            // that stay in effect when the file or a given attribute is missing.
            m_data_align = 512;     /* データアライメント */
            m_force_compress = true;/* 圧縮を必ず試みる */
            // This only clears the reference. LoadSettings runs from Load, which comes before
            // Shown allocates any buffer.
            m_extbuf = null;
        }

        /// <summary>
        /// アプリケーションが保持する状態に応じた表示
        /// </summary>
        /// <param name="stat">アプリケーションの状態</param>
        private void UpdateDisplayItem(AppStatus stat)
        {
            // The state is stored before the controls change, because the exclude editor, the
            // double-click handler and the folder-watcher prompt all branch on m_appstat.
            m_appstat = stat;

            // Every case assigns the same set of controls, so switching states never leaves a
            // control as the previous state set it.
            switch (stat)
            {
                /* 空状態 */
                case AppStatus.Empty:
                    this.toolStripButton_openCpkFile.Enabled = true;
                    this.toolStripButton_extractToFile.Enabled = false;
                    this.toolStripButton_openPackingFolder.Enabled = true;
                    this.listView_contentsList.Enabled = true;
                    this.button_clear.Enabled = false;
                    this.button_buildCpkFile.Enabled = false;
                    this.button_buildCpkFile.Visible = true;
                    this.toolStripButton_openCpkFile.Enabled = true;
                    this.button_editExcludeFiles.Enabled = true;
                    // The cancel button shares the build button's position, so only BuildingCpk
                    // makes it visible.
                    this.button_cancel.Visible = false;
                    this.button_showCpkFileInfo.Enabled = false;
                    break;
                /* ファイル登録中 */
                case AppStatus.RegstingContentsFile:
                    this.toolStripButton_openCpkFile.Enabled = false;
                    this.toolStripButton_extractToFile.Enabled = false;
                    this.toolStripButton_openPackingFolder.Enabled = false;
                    this.listView_contentsList.Enabled = false;
                    this.button_clear.Enabled = false;
                    this.button_buildCpkFile.Enabled = false;
                    this.button_buildCpkFile.Visible = true;
                    this.toolStripButton_openCpkFile.Enabled = false;
                    this.button_editExcludeFiles.Enabled = false;
                    this.button_cancel.Visible = false;
                    this.button_showCpkFileInfo.Enabled = false;
                    break;
                /* ファイルを登録した */
                case AppStatus.RegsteredContentsFile:
                    this.toolStripButton_openCpkFile.Enabled = true;
                    this.toolStripButton_extractToFile.Enabled = false;
                    this.toolStripButton_openPackingFolder.Enabled = true;
                    this.listView_contentsList.Enabled = true;
                    this.button_clear.Enabled = false;
                    this.button_buildCpkFile.Enabled = true;
                    this.button_buildCpkFile.Visible = true;
                    this.toolStripButton_openCpkFile.Enabled = true;
                    this.button_editExcludeFiles.Enabled = true;
                    this.button_cancel.Visible = false;
                    this.button_showCpkFileInfo.Enabled = false;
                    break;
                /* CPKファイルをオープンした */
                case AppStatus.OpendCpk:
                    this.toolStripButton_openCpkFile.Enabled = false;
                    this.toolStripButton_extractToFile.Enabled = true;
                    this.toolStripButton_openPackingFolder.Enabled = true;
                    this.listView_contentsList.Enabled = true;
                    this.button_clear.Enabled = true;
                    this.button_buildCpkFile.Enabled = false;
                    this.button_buildCpkFile.Visible = true;
                    this.toolStripButton_openCpkFile.Enabled = true;
                    this.button_editExcludeFiles.Enabled = true;
                    this.button_cancel.Visible = false;
                    this.button_showCpkFileInfo.Enabled = true;
                    break;
                /* CPKの作成中 */
                case AppStatus.BuildingCpk:
                    this.toolStripButton_openCpkFile.Enabled = false;
                    this.toolStripButton_extractToFile.Enabled = false;
                    this.toolStripButton_openPackingFolder.Enabled = false;
                    this.listView_contentsList.Enabled = false;
                    this.button_clear.Enabled = false;
                    this.button_buildCpkFile.Enabled = false;
                    // The build button is hidden rather than only disabled, so the cancel button
                    // drawn at the same place can be seen and clicked.
                    this.button_buildCpkFile.Visible = false;
                    this.toolStripButton_openCpkFile.Enabled = false;
                    this.button_editExcludeFiles.Enabled = false;
                    this.button_cancel.Visible = true;
                    this.button_showCpkFileInfo.Enabled = false;
                    break;
                /* CPKを作成した */
                case AppStatus.BuiltCpk:
                // An error or a cancel falls through to the same layout as a finished build, so
                // the user can change options and build again straight away.
                case AppStatus.BuiltCpkError:
                    this.toolStripButton_openCpkFile.Enabled = true;
                    this.toolStripButton_extractToFile.Enabled = false;
                    this.toolStripButton_openPackingFolder.Enabled = true;
                    this.listView_contentsList.Enabled = true;
                    this.button_clear.Enabled = true;
                    this.button_buildCpkFile.Enabled = true;
                    this.button_buildCpkFile.Visible = true;
                    this.toolStripButton_openCpkFile.Enabled = true;
                    this.button_editExcludeFiles.Enabled = true;
                    this.button_cancel.Visible = false;
                    this.button_showCpkFileInfo.Enabled = false;
                    break;
            }
        }

        /// <summary>
        /// CpkMakerオブジェクトから情報を取り出し表示
        /// </summary>
        /// <param name="cpk">CpkMakerオブジェクト</param>
        private void ShowInfo(CpkMaker cpk)
        {
            ListViewItem lvitem;
            ulong k;
            uint i;
            string[] str2;
            string path;
            // Sized to the entry count so the rows can be filled in the loop and handed to the
            // list in one AddRange call after it.
            ListViewItem[] itema = new ListViewItem[cpk.FileDatas.Count];

            // The list is emptied here and refilled only at the end. While the loop pumps
            // messages, the view is therefore empty.
            this.listView_contentsList.Items.Clear();
            k = (ulong)cpk.FileDatas.Count;

            /* コンテンツファイルリストを作生 */
            if (cpk.EnableToc == true)
            {
                this.columnHeader_filename.Width = 170;
                this.columnHeader_dateTime.Width = 175;
                this.columnHeader_contentFilePath.Width = 152;
                this.columnHeader_localPath.Width = 243;
            }
            else
            {
                this.columnHeader_filename.Width = 0;
                this.columnHeader_dateTime.Width = 0;
                this.columnHeader_contentFilePath.Width = 0;
                this.columnHeader_localPath.Width = 0;
            }
            // The header follows the value placed in column 1 below: the stored ID when ITOC is
            // on, otherwise the row number.
            if (cpk.EnableItoc == true)
            {
                this.columnHeader_first.Text = "ID";
            }
            else
            {
                this.columnHeader_first.Text = "No.";
            }
            for (i = 0; k > i; i++)
            {
                path = cpk.FileDatas.FileData[(int)i].FilePath;
                uint fileid;
                // With ITOC the entry's FileId is shown. Otherwise the loop index is used, so the
                // column reads 0, 1, 2 and so on.
                if (cpk.EnableItoc == true)
                {
                    fileid = cpk.FileDatas.FileData[(int)i].FileId;
                }
                else
                {
                    fileid = i;
                }
                // The entries map in order onto the columns added in InitializeComponent.
                // GetCurrentFileName reads index 2, GetCurrentFilePath reads index 3 and the
                // double-click handler reads index 7. Sizes use the "N0" format, so 1234567 shows
                // as 1,234,567 under an English culture, and the percentage keeps two decimals.
                str2 = new string[10]
                        { 
                        "",
                        fileid.ToString(),
                        System.IO.Path.GetFileName(cpk.FileDatas.FileData[(int)i].FilePath),
                        cpk.FileDatas.FileData[(int)i].VirtualFilePath,
                        cpk.FileDatas.FileData[(int)i].Filesize.ToString("N0"),
                        cpk.FileDatas.FileData[(int)i].Extractsize.ToString("N0"),
                        cpk.FileDatas.FileData[(int)i].CompressPercentage.ToString("F2"),
                        path.Replace("\\","/"),
                        cpk.FileDatas.FileData[(int)i].DateTimeString,
                        null
                        };
                // The StateImageIndex chosen below decides the icon shown through StateImageList:
                // 2 for a compressed entry, 1 otherwise.
                lvitem = new ListViewItem(str2, 0);
                if (cpk.FileDatas.FileData[(int)i].IsCompressed == true)
                {
                    lvitem.StateImageIndex = 2;
                }
                else
                {
                    lvitem.StateImageIndex = 1;
                }
                itema[i] = lvitem;

                // Pumps messages on rows 0, 10, 20 and so on, so the window keeps painting during
                // long lists. Other handlers can run during these calls.
                if ((i % 10) == 0)
                {
                    Application.DoEvents();
                }
            }
            // Rows are added in FileData order and the headers cannot be clicked to sort. This
            // lets writeToNewFileToolStripMenuItem_Click use a row index directly as a FileData
            // index.
            this.listView_contentsList.Items.AddRange(itema);
            // The build button follows the row count. Callers that set a state afterwards, such as
            // AnalyzeCpkFile with OpendCpk, override this value.
            if (this.listView_contentsList.Items.Count > 0)
            {
                this.button_buildCpkFile.Enabled = true;
            }
            else
            {
                this.button_buildCpkFile.Enabled = false;
            }
            // This replaces any text a caller wrote earlier, such as the slash-converted path from
            // SetNewFolder, with whatever BaseDirectory the CpkMaker now reports.
            this.toolStripTextBox_baseDirectory.Text = cpk.BaseDirectory;
            ShowCount();
        }

        /// <summary>
        /// ディレクトリであるか判定
        /// </summary>
        /// <param name="fpath">ファイルパス</param>
        /// <returns>ディレクトリと判定した場合 true</returns>
        private bool IsDirectory(string fpath)
        {
            // File.GetAttributes throws for a path that does not exist. The result is true only
            // when the Directory attribute bit is set.
            return ((File.GetAttributes(fpath) & FileAttributes.Directory) == FileAttributes.Directory);
        }

        /// <summary>
        /// ディレクトリ内に含まれるファイルをサブディレクトリも含めて列挙する
        /// </summary>
        /// <param name="dir">親ディレクトリ</param>
        /// <param name="mask">検索条件</param>
        /// <returns>見つかったファイルのパスの文字列格納配列オブジェクト</returns>
        private string[] EnumFilesRecursively(string dir, string mask)
        {
            // Returns full paths from every subdirectory. SetNewFolder relies on each result
            // starting with dir when it cuts off the relative part.
            return Directory.GetFiles(dir, mask, SearchOption.AllDirectories);
        }


        /// <summary>
        /// ドラッグ&ドロップ：ドラッグが入ったとき
        /// </summary>
        private void FormMain_DragEnter(object sender, DragEventArgs e)
        {
            /* ドラッグされているデータがファイルなら */
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                /* ドラッグされているファイルのパス数を取得 */
                string[] paths = (string[])e.Data.GetData(DataFormats.FileDrop, false);
                // A drop of several items leaves Effect unchanged, so the drop is refused and
                // FormMain_DragDrop never sees it. A lone file is accepted when its extension is
                // .cpk in any letter case.
                if (paths.Length == 1)
                {
                    /* ディレクトリであれば受入れる */
                    if (IsDirectory(paths[0]) == true)
                    {
                        e.Effect = DragDropEffects.All;
                    }
                    /* 拡張子がcpkのファイルであれば受入れる */
                    else if (Path.GetExtension(paths[0]).ToUpper().Equals(".CPK") == true)
                    {
                        e.Effect = DragDropEffects.All;
                    }
                }
            }
        }

        /// <summary>
        /// 除外ファイル判定
        /// </summary>
        /// <param name="str">選択ファイルリストパス</param>
        /// <param name="mask">除外リスト</param>
        /// <returns>除外する時に真</returns>
        private bool IsExcludeFile(string str, string mask)
        {
            // A null mask comes from an empty exclude list and means that no file is excluded.
            if (mask == null) return false;

            // The pattern is not anchored, so it matches anywhere in the relative path. For
            // example "\.bak" also excludes "x.bak.txt".
            return System.Text.RegularExpressions.Regex.IsMatch(str, mask,
                        System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// 新訂フォルダ設定
        /// </summary>
        /// <param name="fpath">フォルダ名</param>
        private void SetNewFolder(string fpath)
        {
            string[] str;
            uint i;
            string relpath;
            string mask;

            // Watching starts before the scan. Events raised meanwhile are ignored by
            // UpdateContentList because the state is RegstingContentsFile until the end of this
            // method.
            StartWatchingFolder(fpath);

            // Disables the inputs first, because the DoEvents calls below would otherwise let the
            // user start another action in the middle of registration.
            UpdateDisplayItem(AppStatus.RegstingContentsFile);
            toolStripStatusLabel_message.Text = "";
            this.Cursor = Cursors.WaitCursor;
            toolStripProgressBar.Visible = true;

            /* クリアする */
            m_cpkmkr.ClearFile();
            this.listView_contentsList.Items.Clear();

            /* 管理情報を登録する */
            m_cpkmkr.BaseDirectory = fpath;
            this.toolStripTextBox_baseDirectory.Text = fpath.Replace("\\", "/");
            m_cpkmkr.Comment = "";
            // The version suffix comes from GetApplicationVersionFromResource. For example, a
            // FileVersion of "1, 2, 3, 0" gives the tool version CPKMG1.02.03.
            m_cpkmkr.ToolVersion = "CPKMG" + GetApplicationVersionFromResource();

            /* ファイル一覧を取得する */
            SetStatusBarMessage("Searching files...");
            // Lets the status text paint before the enumeration below blocks the thread.
            Application.DoEvents();

            /* ディレクトリ内に含まれるファイルをサブディレクトリも含めて列挙する */
            str = EnumFilesRecursively(fpath, "*.*");

            // The exclude list is read again on every scan, so edits saved from the editor take
            // effect on the next one.
            string excludestr = LoadExcludeFileList();
            mask = GetExcludeRegularExpressionMask(excludestr);

            SetStatusBarMessage("Registering files...");
            /* ファイルを登録する */
            m_num_excluded = 0;
            for (i = 0; i < str.Length; i++)
            {
                // Cuts off the base folder. With fpath "C:\data" and the file "C:\data\img\a.png",
                // relpath is "\img\a.png", including its leading separator. That relative path is
                // both the text tested against the exclude mask and the second argument to
                // AddFile.
                relpath = str[i].Substring(fpath.Length);

                if (IsExcludeFile(relpath, mask) == false)
                {
                    // The third argument is the enumeration index, which still advances over
                    // excluded files. When a file is excluded, the values passed are therefore not
                    // contiguous, for example 0, 1, 2, 4.
                    m_cpkmkr.AddFile(str[i], relpath, i);
                }
                else
                {
                    m_num_excluded++;
                }
                if ((i % 10) == 0)
                {
                    Application.DoEvents();
                }
            }
            /* 表示する */
            ShowInfo(m_cpkmkr);
            // For example, 2,500,000 bytes of content shows as "Total File size : 2.50 MB
            // (2,500,000 bytes)".
            SetStatusBarMessage("Total File size : " + GetSizingStringWithUnit(m_cpkmkr.FileDatas.ContentsSize)
                + " ("+ m_cpkmkr.FileDatas.ContentsSize.ToString("N0")+" bytes)");
            SetStatusBarMessageRight(m_num_excluded.ToString("N0") + " file(s) excluded.");
            this.Cursor = Cursors.Default;
            toolStripProgressBar.Visible = false;
            // The registered state enables the build button and lets folder-change events offer a
            // rescan.
            UpdateDisplayItem(AppStatus.RegsteredContentsFile);
        }

        /// <summary>
        /// 指定されたファイルをオープンし，CPKファイルの情報を解析する
        /// </summary>
        /// <param name="fpath">ファイルパス</param>
        /// <returns>成功時に真</returns>
        private bool AnalyzeCpkFile(string fpath)
        {
            // The status text is cleared before the analysis, so a failure shows only the caller's
            // error dialog.
            toolStripStatusLabel_message.Text = "";
            // A path without a .cpk extension is refused without calling the CpkMaker, and the
            // caller reports it as a failed analysis.
            if (Path.GetExtension(fpath).ToUpper().Equals(".CPK") == true)
            {
                this.Cursor = Cursors.WaitCursor;
                // On failure the cursor is restored, but the list is not redrawn and the state is
                // not changed.
                if (m_cpkmkr.AnalyzeCpkFile(fpath) == false)
                {
                    this.Cursor = Cursors.Default;
                    return false;
                }
                this.toolStripTextBox_baseDirectory.Text = m_cpkmkr.BaseDirectory;
                ShowInfo(m_cpkmkr);
                // Set after ShowInfo, so the OpendCpk layout turns the build button off even
                // though rows were listed.
                UpdateDisplayItem(AppStatus.OpendCpk);
                this.Cursor = Cursors.Default;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 指定されたパスに対して，登録を開始
        /// </summary>
        /// <param name="registerpath">登録対象パス</param>
        private void RegisterCpkFileOrBaseDirectory(string registerpath)
        {
            // This is the shared entry point for drops, the open-file dialog and the command line.
            // Any path that is not a directory is treated as a CPK file.
            if (IsDirectory(registerpath) == true)
            {
                SetNewFolder(registerpath);
            }
            else
            {
                if (AnalyzeCpkFile(registerpath) == false)
                {
                    new FormMessage(this).ShowError("Failed analyze of CPK file.");
                }
                else
                {
                    SetStatusBarMessageRight("");
                    SetStatusBarMessage("Registered CPK File : " + registerpath.Replace("\\", "/"));
                }
            }
        }


        /// <summary>
        /// ドラッグ&ドロップ：ドロップされたとき
        /// </summary>
        private void FormMain_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] paths;

                paths = (string[])e.Data.GetData(DataFormats.FileDrop, false);

                // DragEnter accepts only single-item drops, but the count is checked again before
                // the path is used.
                if (paths.Length == 1)
                {
                    RegisterCpkFileOrBaseDirectory(paths[0]);
                }
            }
        }

        /// <summary>
        /// プログラム格納ディレクトリを取得
        /// </summary>
        /// <returns>プログラム格納ディレクトリ</returns>
        static string GetModulePath()
        {
            // Both the exclude list and the settings file are read from and written to this
            // directory, the folder of the executing assembly's first module.
            return Path.GetDirectoryName(
                System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
        }

        /// <summary>
        /// ロード：アプリケーションロード時
        /// </summary>
        private void FormMain_Load(object sender, EventArgs e)
        {
            /* バージョン情報 */
            this.Text = "WelveRa" + " Ver." + GetApplicationVersionFromResource();
            // Puts the DLL version in front of the message the designer set, so the startup hint
            // stays visible after it.
            toolStripStatusLabel_message.Text =
             "CpkMaker.dll Ver." +
             CpkMaker.GetDllVersionString() + "  "
             +toolStripStatusLabel_message.Text;
            // The gap must be measured before the forced SizeChanged call below; otherwise that
            // call sees 0 and returns without sizing the text box.
            SetGapToolBarText();
            FormMain_SizeChanged(this, e);

            // Options are loaded here, before Shown creates the CpkMaker. They reach the CpkMaker
            // only when a build is confirmed.
            LoadSettings();
        }

        private void FormMain_Shown(object sender, EventArgs e)
        {
            // The CpkMaker is created once. Whether Ctrl is held at the moment the window first
            // appears decides its constructor argument.
            if (m_cpkmkr == null)
            {
                if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
                {
                    m_cpkmkr = new CpkMaker(false);
                    this.Text += "  ### Safe mode ###";
                    m_extbuf = new CExternalBuffer();
                    // If allocation fails the buffer object is disposed and dropped, and the
                    // CpkMaker created with false is kept.
                    if (m_extbuf.SetBuffers(134217728, 268435456, 134217728) == false)
                    {
                        if (m_extbuf != null)
                        {
                            m_extbuf.Dispose();
                        }
                        m_extbuf = null;
                        MessageBox.Show("Can't allocate working memory on Safe mode.");
                    }
                }
                else
                {
                    m_cpkmkr = new CpkMaker(true);
                }
            }

            if (m_form == null)
            {
                m_form = new FormSave();
            }

            // Must come after the CpkMaker exists, because ClearFileList calls into it. It also
            // puts the form into the Empty state.
            ClearFileList();


            string[] commandline = Environment.GetCommandLineArgs();
            // Element 0 is the program itself, so a length of 2 means exactly one argument. That
            // argument is registered as a folder or a CPK file, and any other count is ignored.
            if (commandline.Length == 2)
            {
                RegisterCpkFileOrBaseDirectory(commandline[1]);
            }

        }

        private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Options are written on every close, whether or not they were changed during the
            // session.
            SaveSettings();
        }

        /// <summary>
        /// ステータスバーに表示
        /// </summary>
        /// <param name="msg">表示文字列</param>
        private void SetStatusBarMessage(string msg)
        {
            this.toolStripStatusLabel_message.Text = msg;
        }

        /// <summary>
        /// ステータスバーに表示（右）
        /// </summary>
        /// <param name="msg">表示文字列</param>
        private void SetStatusBarMessageRight(string msg)
        {
            this.toolStripStatusLabel_rightMessage.Text = msg;
        }

        /// <summary>
        /// ステータスバーに表示（ファイル格納数）
        /// </summary>
        private void ShowCount()
        {
            // The count comes from the CpkMaker rather than the list, so it matches what will be
            // packed.
            this.toolStripStatusLabel_fileCount.Text = string.Format("{0} file(s) registered.", m_cpkmkr.FileDatas.Count.ToString("N0"));
        }

        private string GetCurrentFileName()
        {
            // With nothing selected this returns "", which FormMain_KeyDown treats as having
            // nothing to delete.
            if (this.listView_contentsList.SelectedItems.Count > 0)
            {
                // Column 2 holds the file name; column 0 is the blank state-icon column and column
                // 1 the ID or No. value.
                return this.listView_contentsList.SelectedItems[0].SubItems[2].Text;
            }
            return "";
        }

        private string GetCurrentFilePath()
        {
            if (this.listView_contentsList.SelectedItems.Count > 0)
            {
                // Column 3 holds the entry's VirtualFilePath, as filled in by ShowInfo.
                return this.listView_contentsList.SelectedItems[0].SubItems[3].Text;
            }
            return "";
        }

        private void FormMain_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                // The content file path (column 3) and the file name (column 2) are joined with a
                // backslash. With nothing selected the name is "" and nothing is deleted.
                string filename = GetCurrentFileName();
                if (filename.Equals("") == false)
                {
                    m_cpkmkr.DeleteFile(GetCurrentFilePath() + "\\" + filename);
                    // The list is rebuilt from the CpkMaker after the deletion, but the state is
                    // left as it was.
                    ShowInfo(m_cpkmkr);
                }
            }
        }

        /// <summary>
        /// ファイルリストのクリア処理
        /// </summary>
        private void ClearFileList()
        {
            // The CpkMaker is cleared first, so the ShowInfo call below draws an empty list and a
            // zero count.
            m_cpkmkr.ClearFile();
            this.toolStripTextBox_baseDirectory.Text = "";
            ShowInfo(m_cpkmkr);
            UpdateDisplayItem(AppStatus.Empty);
        }

        /// <summary>
        /// クリアボタン押下時
        /// </summary>
        private void button_clear_Click(object sender, EventArgs e)
        {
            // UpdateDisplayItem enables this button only for OpendCpk, BuiltCpk and BuiltCpkError,
            // although the designer keeps it hidden.
            ClearFileList();
        }

        private void button_buildCpkFile_Click(object sender, EventArgs e)
        {
            // Only the first build derives a default path. For the base directory "C:/work/data"
            // it takes the parent C:\work and the name data.cpk. When there is no parent, as for a
            // drive root, the name comes out as ".cpk" and is replaced by default.cpk inside the
            // base directory itself.
            if (m_cpk_file_path == null)
            {
                m_cpk_file_path = GetParentDirectory(toolStripTextBox_baseDirectory.Text);
                string tmpfilename = Path.GetFileNameWithoutExtension(toolStripTextBox_baseDirectory.Text) + ".cpk";
                if (tmpfilename.Equals(".cpk") == true)
                {
                    tmpfilename = "default.cpk";
                }
                if (m_cpk_file_path == null)
                {
                    m_cpk_file_path = toolStripTextBox_baseDirectory.Text;
                }
                m_cpk_file_path = System.IO.Path.Combine(m_cpk_file_path, tmpfilename);
            }
            // The dialog is filled from the fields, and the fields are updated only on OK. Cancel
            // leaves every option unchanged.
            m_form.CpkFilePath = m_cpk_file_path;
            m_form.DataAlign = m_data_align;
            m_form.TryCompress = m_force_compress;
            m_form.FileMode = m_file_mode;
            m_form.MaskDirInfo = m_mask_dir_info;
            m_form.OutputHeader = m_output_header;
            if (m_form.ShowDialog() == DialogResult.OK)
            {
                m_data_align = m_form.DataAlign;
                m_force_compress = m_form.TryCompress;
                m_cpk_file_path = m_form.CpkFilePath;
                m_file_mode = m_form.FileMode;
                m_mask_dir_info = m_form.MaskDirInfo;
                m_output_header = m_form.OutputHeader;

                // These values reach the CpkMaker here, immediately before building, and not when
                // they are loaded or edited.
                m_cpkmkr.DataAlign = m_data_align;
                m_cpkmkr.Mask = m_mask_dir_info;
                m_cpkmkr.ForceCompress = m_force_compress;

                // Mode 0 turns on TOC and ETOC, mode 1 turns on ITOC alone, and mode 2 turns on
                // all three. Any other value leaves the flags as the CpkMaker already had them.
                switch (m_file_mode)
                {
                    case 0:
                        /* TOC機能有効 */
                        m_cpkmkr.EnableToc = true;
                        m_cpkmkr.EnableEtoc = true;
                        m_cpkmkr.EnableItoc = false;
                        break;
                    case 1:
                        /* ITOC機能有効 */
                        m_cpkmkr.EnableToc = false;
                        m_cpkmkr.EnableEtoc = false;
                        m_cpkmkr.EnableItoc = true;
                        break;
                    case 2:
                        /* ITOC機能有効 ITOCのないことによるCPKの動作への影響を調査するため */
                        m_cpkmkr.EnableToc = true;
                        m_cpkmkr.EnableEtoc = true;
                        m_cpkmkr.EnableItoc = true;
                        break;
                    default:
                        new System.Exception("Invalid File mode.");
                        break;
                }

                /* CPKファイルの設計情報を指定する */
                m_cpkmkr.StartToBuild(m_form.CpkFilePath);

                // Building is then driven by timer_build_Tick. Enabling the timer starts the
                // Execute steps, and the BuildingCpk layout exposes the cancel button.
                UpdateDisplayItem(AppStatus.BuildingCpk);
                this.Cursor = Cursors.WaitCursor;
                toolStripProgressBar.Visible = true;
                timer_build.Enabled = true;
            }
        }

        private void timer_build_Tick(object sender, EventArgs e)
        {
            // Work is done only when no earlier tick is still inside this body. The timer is
            // stopped at once, and only the still-running branch starts it again, so END and ERROR
            // end the tick sequence.
            if (m_enter_flg != true)
            {
                m_enter_flg = true;
                timer_build.Enabled = false;

                Status ret;
                // Each call performs one step of the build started by StartToBuild. A result other
                // than END or ERROR means the build is still running.
                ret = m_cpkmkr.Execute();

                if (ret == Status.END)
                {
                    string str = m_cpkmkr.GetElapsedTimeString();
                    if (m_output_header == true)
                    {
                        /* ヘッダファイルの出力 */
                        string direc;
                        // The header sits beside the CPK with the same base name, so
                        // "D:\out\game.cpk" yields "D:\out\game.h".
                        direc = System.IO.Path.GetDirectoryName(m_cpk_file_path);
                        direc = System.IO.Path.Combine(
                                    direc,
                                    System.IO.Path.GetFileNameWithoutExtension(m_cpk_file_path)
                                    + ".h");
                        m_cpkmkr.ExportHeader(direc);
                    }
                    /* ファイルに保存し一覧を更新する */
                    this.Cursor = Cursors.Default;
                    // The list is redrawn from the finished CpkMaker before the state switches to
                    // BuiltCpk.
                    ShowInfo(m_cpkmkr);
                    SetStatusBarMessage(string.Format("Saved {0}.", m_cpk_file_path.Replace("\\", "/")));
                    UpdateDisplayItem(AppStatus.BuiltCpk);
                    toolStripProgressBar.Visible = false;

                    FormMessage frm = new FormMessage(this);
                    frm.Text = "Complete";
                    frm.ShowText(m_cpkmkr.GetCpkInformationString(false,false) + "\r\nElapsed Time : " + str);

                    m_enter_flg = false;
                }
                else
                {
                    if (ret == Status.ERROR)
                    {
                        /* エラー終結 */
                        this.Cursor = Cursors.Default;
                        SetStatusBarMessage("Error Stop : " + m_cpkmkr.ErrorMessage);
                        UpdateDisplayItem(AppStatus.BuiltCpkError);
                        MessageBox.Show(toolStripStatusLabel_message.Text, "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        toolStripProgressBar.Visible = false;

                        m_enter_flg = false;
                    }
                    else
                    {
                        /* 詳細表示 */
                        string str2;
                        string str3;
                        string str;
                        str3 = m_cpkmkr.GetRemainTimeString();
                        str2 = m_cpkmkr.GetElapsedTimeString();
                        // A progress of 42.5 is formatted as "42.50" and then padded to "
                        // 42.50".
                        str = m_cpkmkr.GetProgress().ToString("F2");
                        // This pads the progress figure to 10 characters so the status text keeps
                        // a steady width.
                        str = str.PadLeft(10);
                        SetStatusBarMessage(string.Format("Building... {0}%  {1} ({2}) ", str, str3, str2)
                                                 + m_cpkmkr.WorkingMessage);
                        SetStatusBarMessageRight("");

                        // The file count is blanked while building, and the ShowInfo call at the
                        // end fills it in again.
                        this.toolStripStatusLabel_fileCount.Text = "";
                        timer_build.Enabled = true;
                        m_enter_flg = false;
                    }
                }
            }
        }

        private void toolStripButton_openPackingFolder_Click(object sender, EventArgs e)
        {
            /* フォルダブラウザ表示．フォルダが選択されたのなら */
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                // A cancelled dialog changes nothing. A chosen folder replaces the current list by
                // rescanning.
                SetNewFolder(folderBrowserDialog.SelectedPath);
            }
        }

        /// <summary>
        /// ディレクトリを文字列から抜き出す．
        /// </summary>
        /// <param name="path">入力文字列</param>
        /// <returns>抜き出した文字列．ディレクトリを得られないときは nullを返却する</returns>
        private string GetParentDirectory(string path)
        {
            return System.IO.Path.GetDirectoryName(path);
        }

        private void button_openCpk_Click(object sender, EventArgs e)
        {
            /* CPKファイルが選択されたのなら */
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                // The chosen file goes through the same path as a drop, so a non-.cpk choice under
                // "All Files" is reported as a failed analysis.
                RegisterCpkFileOrBaseDirectory(openFileDialog.FileName);
            }
        }


        private void contextMenuStrip_listMenu_Opening(object sender, CancelEventArgs e)
        {
            // Cancelling the menu unless exactly one row is selected ensures that SelectedItems[0]
            // exists in the menu item handler.
            if (this.listView_contentsList.SelectedItems.Count != 1)
            {
                e.Cancel = true;
            }
        }

        private void writeToNewFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The row index doubles as the FileData index, which relies on ShowInfo adding rows in
            // FileData order.
            int i = this.listView_contentsList.SelectedItems[0].Index;
            /* 選択されたファイルがCPKファイル中のファイルかどうかの判定．CPKファイルでなければ */
            if (m_cpkmkr.FileDatas.FileData[i].Burned == false)
            {
                /* 表示し終了 */
                MessageBox.Show("This is not CPK File");
                // Entries whose Burned flag is false are not written out; the user gets a message
                // and nothing else.
                return;
            }
            /* 保存先を選んで書き出す */
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                // The save dialog proposes the last segment of the entry's FilePath as its name.
                dlg.FileName = System.IO.Path.GetFileName(m_cpkmkr.FileDatas.FileData[i].FilePath);
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    m_cpkmkr.ExtractFile(i, dlg.FileName);
                }
            }
        }

        private void StartExtract(string extractpath)
        {
            // This only prepares the extraction. The work itself happens in the Execute calls made
            // by button_extract_file_Click.
            m_cpkmkr.StartToExtract(extractpath);
        }

        private void button_extract_file_Click(object sender, EventArgs e)
        {
            /* フォルダブラウザ表示．フォルダが選択されたのなら */
            this.folderBrowserDialog_extractFile.SelectedPath = toolStripTextBox_baseDirectory.Text.Replace("/", "\\");
            if (folderBrowserDialog_extractFile.ShowDialog() == DialogResult.OK)
            {
                if (MessageBox.Show("Output the internal files. Ready?\r\n"
                    + folderBrowserDialog_extractFile.SelectedPath,
                    "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes)
                {
                    StartExtract(folderBrowserDialog_extractFile.SelectedPath);
                    // The form is disabled instead of changing state, because the loop below runs
                    // on the UI thread. DoEvents keeps painting the window while the disabled form
                    // ignores input.
                    this.Enabled = false;
                    toolStripProgressBar.Visible = true;
                    // Blocks style lets Value show real progress, and it is reset to Marquee at
                    // the end for later builds.
                    toolStripProgressBar.Style = ProgressBarStyle.Blocks;
                    Status ret;
                    ret = m_cpkmkr.Execute();
                    // The cast drops the fraction, so a progress of 37.9 shows as 37 on a bar that
                    // keeps its default 0 to 100 range.
                    this.toolStripProgressBar.Value = (int)m_cpkmkr.GetProgress();
                    SetStatusBarMessage(string.Format("Extracting... {0}%", m_cpkmkr.GetProgress().ToString("F1")));
                    Application.DoEvents();
                    // The first step runs before the loop. Each pass checks for ERROR and then
                    // runs the next step, and a break leaves ret at ERROR, which skips the
                    // completion message below.
                    while (ret != Status.END)
                    {
                        if (ret == Status.ERROR)
                        {
                            /* エラー終結 */
                            new FormMessage(this).ShowError("Error Stop.\r\n" + m_cpkmkr.ErrorMessage);
                            break;
                        }
                        /* 終了判定*/
                        ret = m_cpkmkr.Execute();
                        this.toolStripProgressBar.Value = (int)m_cpkmkr.GetProgress();
                        SetStatusBarMessage(string.Format("Extracting... {0}%", m_cpkmkr.GetProgress().ToString("F1")));
                        Application.DoEvents();
                    }
                    if (ret == Status.END)
                    {
                        new FormMessage(this).ShowText("Complete.");
                    }
                    // The form is re-enabled and the bar restored whether the extraction ended or
                    // stopped with an error.
                    this.Enabled = true;
                    toolStripProgressBar.Visible = false;
                    SetStatusBarMessage("");
                    toolStripProgressBar.Style = ProgressBarStyle.Marquee;
                }
            }
        }

        private void button_editExcludeFiles_Click(object sender, EventArgs e)
        {
            // The editor starts from the stored list, in which blank lines have already been
            // dropped by LoadExcludeFileList.
            FormEditor frm = new FormEditor();
            frm.textBox_editText.Text = LoadExcludeFileList();
            if (frm.ShowDialog() == DialogResult.OK)
            {
                string str = frm.textBox_editText.Text;
                SaveExcludeFileList(str);

                // A rescan is offered only when a base directory is shown and it did not come from
                // an opened CPK. In the Empty state the box is "" and nothing is asked.
                if (toolStripTextBox_baseDirectory.Text != ""
                    && m_appstat != AppStatus.OpendCpk)
                {
                    if (MessageBox.Show("Updates a contents list by new excluded list ?",
                    "", MessageBoxButtons.YesNo, MessageBoxIcon.Question)
                    == DialogResult.Yes)
                    {
                        SetNewFolder(this.toolStripTextBox_baseDirectory.Text);
                    }
                }

            }
        }

        private string GetExcludeFileListPath()
        {
            // The exclude list lives next to the executable, under a fixed name.
            return System.IO.Path.Combine(
                    GetModulePath(),
                    "WelveRaExcludedFiles.txt");
        }

        private string LoadExcludeFileList()
        {
            // Each non-empty line gets a CRLF appended and blank lines are dropped. For example,
            // the lines "*.bak", "" and "thumbs.db" give "*.bak\r\nthumbs.db\r\n". A missing file
            // gives "".
            string str,str_main = "";
            if (System.IO.File.Exists(GetExcludeFileListPath()) == true)
            {
                System.IO.StreamReader reader = new System.IO.StreamReader(GetExcludeFileListPath());
                str = reader.ReadLine();
                if (str != null)
                {
                    do
                    {
                        if (str != "")
                        {
                            str_main += str + "\r\n";
                        }

                        str = reader.ReadLine();
                    }
                    while (str != null);
                }
                reader.Close();
            }
            return str_main;
        }

        private void SaveExcludeFileList(string edited_str)
        {
            // WriteLine adds a final line break after the edited text, and that break is dropped
            // again when the file is next loaded.
            System.IO.StreamWriter writer = new System.IO.StreamWriter(GetExcludeFileListPath());
            writer.WriteLine(edited_str);
            writer.Close();
        }

        private string GetExcludeRegularExpressionMask(string instr)
        {
            int len;
            string str;
            // Null or empty input gives null, which IsExcludeFile treats as "exclude nothing".
            if ((instr != null) && (instr != ""))
            {
                /* 改行の連続は禁止 */
                len = instr.Length;
                // Repeats the replacement until the length stops changing, so "a\r\n\r\n\r\nb"
                // ends up as "a\r\nb". Every blank line would otherwise turn into an empty
                // alternative.
                str = instr.Replace("\r\n\r\n", "\r\n");
                if (len != str.Length)
                {
                    do
                    {
                        len = str.Length;
                        str = str.Replace("\r\n\r\n", "\r\n");
                    }
                    while (len != str.Length);
                }

                /* 最後に改行が付いているなら削除 */
                if (str.LastIndexOf("\r\n") == str.Length - 2)
                {
                    str = str.Substring(0, str.Length - 2);
                }

                /*  正規表現に特殊な文字の処理 */
                // Every character is escaped first, line breaks included, so '.', '\', '[' or '('
                // are matched as typed.
                str = System.Text.RegularExpressions.Regex.Escape(str);
                // Each remaining line becomes one alternative, so "a.txt\r\nb.txt" becomes
                // "a\.txt|b\.txt" and any line that matches excludes a file.
                str = str.Replace("\\r\\n", "|");
                // Only the escaped wildcards become patterns. Example: "*.bak" becomes ".*\.bak".
                str = str.Replace("\\*", ".*");
                // "?" stands for exactly one character, so "file?.txt" becomes "file.\.txt".
                str = str.Replace("\\?", ".");

                // The pattern is used without anchors and ignoring case, as IsExcludeFile shows.
                return str;
            }
            return null;
        }

        /// <summary>
        /// Called once from Load. It uses the outer form width, which is the same width
        /// FormMain_SizeChanged later subtracts the gap from.
        /// </summary>
        private void SetGapToolBarText()
        {
            /* ツールバーのアドレス欄のギャップを設定 */
            m_gap_width_text = this.Size.Width - this.toolStripTextBox_baseDirectory.Size.Width;
        }

        private void FormMain_SizeChanged(object sender, EventArgs e)
        {
            System.Drawing.Size tmp;
            // The form may be scaled inside InitializeComponent, before Load has measured the gap.
            if (m_gap_width_text == 0)
            {
                return;
            }
            // Keeps the measured gap constant. For a 700-pixel form with a 510-pixel box the gap
            // is 190, so widening the form to 900 widens the box to 710.
            tmp = this.toolStripTextBox_baseDirectory.Size;
            tmp.Width = this.Size.Width - m_gap_width_text;
            this.toolStripTextBox_baseDirectory.Size = tmp;
            // Mono sizes a tool strip's text box by its text; the minimum keeps the width.
            this.toolStripTextBox_baseDirectory.TextBox.MinimumSize = new System.Drawing.Size(tmp.Width, 0);
        }

        private string GetApplicationVersionFromResource()
        {
            string[] bl;
            string rt;
            int i;
            rt = System.Diagnostics.FileVersionInfo.GetVersionInfo(
                    System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion;
            // Spaces are removed before splitting on commas. For "1, 2, 3, 0" the parts are "1",
            // "2", "3" and "0", and the result is "1.02.03".
            rt = rt.Replace(" ", "");
            bl = rt.Split(',');
            // The loop starts at 1, so the first part is never padded and only single-digit later
            // parts gain a leading zero. Only the first three parts appear in the result.
            for (i = 1; i < bl.Length; i++)
            {
                if (bl[i].Length == 1)
                {
                    bl[i] = "0" + bl[i];
                }
            }
            return string.Format("{0}.{1}.{2}", bl[0], bl[1], bl[2]);
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            SetStatusBarMessage("Canceled.");
            // The CpkMaker is told to stop before the timer is switched off. The list is not
            // redrawn, and the error state keeps the build button available for a retry.
            m_cpkmkr.Stop();
            timer_build.Enabled = false;
            toolStripProgressBar.Visible = false;
            this.Cursor = Cursors.Default;
            UpdateDisplayItem(AppStatus.BuiltCpkError);
        }

        private string GetSizingStringWithUnit(ulong size)
        {
            // Units are decimal, with steps of 1000. Sizes 0 and 1 use "byte" and larger sizes
            // below 1000 use "bytes", so 1500 gives "1.50 KB" and 2,500,000 gives "2.50 MB".
            if (size <= 1)
            {
                return size.ToString("N0") + " byte";
            }
            else if (size < 1000)
            {
                return size.ToString("N0") + " bytes";
            }
            else if (size < 1000000)
            {
                return (((double)size) / 1000).ToString("F2") + " KB";
            }
            else if (size < 1000000000)
            {
                return (((double)size) / 1000000).ToString("F2") + " MB";
            }
            else
            {
                return (((double)size) / 1000000000).ToString("F2") + " GB";
            }
        }

        public void SaveSettings()
        {
            /* アプリケーションの実行モジュールのパスを取得（省略時のファイルの出力場所） */
            string settings_path = System.IO.Path.Combine(GetModulePath(), "WelveRa.settings");
            // The file is overwritten each time. It has a root element, a Configures element and
            // one Configure element whose five attributes hold the options that LoadSettings reads
            // back.
            System.Xml.XmlTextWriter writer = new System.Xml.XmlTextWriter(settings_path, System.Text.Encoding.UTF8);
            writer.Formatting = System.Xml.Formatting.Indented;
            writer.WriteStartDocument(true);
            writer.WriteStartElement("WelveRaSettings");
            writer.WriteStartElement("Configures");
            writer.WriteStartElement("Configure");
            writer.WriteAttributeString("DataAlign", ((int)this.m_data_align).ToString());
            // Booleans are written as "True" or "False", which bool.Parse in LoadSettings accepts.
            writer.WriteAttributeString("TryCompress", this.m_force_compress.ToString());
            writer.WriteAttributeString("FileMode", this.m_file_mode.ToString());
            writer.WriteAttributeString("OutputHeader", this.m_output_header.ToString());
            writer.WriteAttributeString("MaskDirectriesInfo", this.m_mask_dir_info.ToString());
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Close();
        }

        public void LoadSettings()
        {
            /* デフオルト値の初期設定 */
            this.InitializeSettings();

            /* 設定ファイルがあるのなら読込む */
            string settings_path = System.IO.Path.Combine(GetModulePath(), "WelveRa.settings");
            if (System.IO.File.Exists(settings_path))
            {
                System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(settings_path);
                // The reader ignores DTDs and has no resolver, so no external resources are
                // fetched while the file is read.
                reader.DtdProcessing = System.Xml.DtdProcessing.Ignore;
                reader.XmlResolver = null;
                if (reader.Read())
                {
                    do
                    {
                        if (reader.NodeType == System.Xml.XmlNodeType.Element)
                        {
                            // Once Configures is found, the inner loop reads through the rest of
                            // the document and takes its attributes from any node named Configure.
                            // End tags have no attributes, so they leave the values unchanged.
                            if (reader.LocalName.Equals("Configures") == true)
                            {
                                if (reader.Read())
                                {
                                    string tmpstr;
                                    do
                                    {
                                        if (reader.LocalName.Equals("Configure") == true)
                                        {
                                            tmpstr = reader.GetAttribute("DataAlign");
                                            if (tmpstr != null)
                                            {
                                                // int.Parse throws on a malformed value, and the
                                                // exception would leave Load at this point.
                                                m_data_align = (uint)int.Parse(tmpstr);
                                            }
                                            tmpstr = reader.GetAttribute("TryCompress");
                                            if (tmpstr != null)
                                            {
                                                m_force_compress = bool.Parse(tmpstr);
                                            }
                                            tmpstr = reader.GetAttribute("FileMode");
                                            if (tmpstr != null)
                                            {
                                                m_file_mode = (uint)int.Parse(tmpstr);
                                            }
                                            tmpstr = reader.GetAttribute("OutputHeader");
                                            if (tmpstr != null)
                                            {
                                                m_output_header = bool.Parse(tmpstr);
                                            }
                                            tmpstr = reader.GetAttribute("MaskDirectriesInfo");
                                            if (tmpstr != null)
                                            {
                                                m_mask_dir_info = bool.Parse(tmpstr);
                                            }
                                        }
                                    }
                                    while (reader.Read());
                                }
                            }
                        }
                    }
                    while (reader.Read());
                }
                reader.Close();
            }
        }

        private void button_showCpkFileInfo_Click(object sender, EventArgs e)
        {
            // UpdateDisplayItem enables this button only in the OpendCpk state, so the text
            // describes the CPK file that was opened.
            FormMessage frm = new FormMessage(this);
            frm.Text = "CPK file information";
            frm.ShowText(m_cpkmkr.GetCpkInformationString(false,false));
        }

        // Define the event handlers.
        private void watcher_Changed(object source, System.IO.RenamedEventArgs e)
        {
            // Events are paused while the prompt may be open. If the user accepts, SetNewFolder
            // replaces m_watcher, so the line after the call re-enables the new watcher.
            m_watcher.EnableRaisingEvents = false;
            UpdateContentList();
            m_watcher.EnableRaisingEvents = true;
        }

        private void watcher_Changed(object source, System.IO.FileSystemEventArgs e)
        {
            m_watcher.EnableRaisingEvents = false;
            // Created, Deleted and Changed all lead to the rescan prompt. Any other change type
            // just resumes watching.
            switch (e.ChangeType)
            {
                case System.IO.WatcherChangeTypes.Created:
                    /* 変更を検出 */
                case System.IO.WatcherChangeTypes.Deleted:
                    /* 変更を検出 */
                case System.IO.WatcherChangeTypes.Changed:
                    /* 変更を検出 */
                    UpdateContentList();
                    m_watcher.EnableRaisingEvents = true;
                    break;
                default:
                    /* 変更を検出しない */
                    m_watcher.EnableRaisingEvents = true;
                    break;
            }
        }

        private void UpdateContentList()
        {
            // Prompts only in the RegsteredContentsFile state, so changes during registration or a
            // build, after a build, or with a CPK opened are ignored.
            if (this.toolStripTextBox_baseDirectory.Text != ""
                    && m_appstat == AppStatus.RegsteredContentsFile)
            {
                // Switching TopMost on and off brings the window to the front, so the prompt is
                // seen over other windows.
                TopMost = true;
                TopMost = false;

                if (MessageBox.Show("Updates in base directory.\r\nUpdates list ?",
                    "WelveRa", MessageBoxButtons.YesNo, MessageBoxIcon.Question)
                    == DialogResult.Yes)
                {
                    SetNewFolder(this.toolStripTextBox_baseDirectory.Text);
                }
            }
        }

        /// <summary>
        /// Holds the single watcher on the current base directory. StartWatchingFolder replaces it
        /// on each folder registration.
        /// </summary>
        System.IO.FileSystemWatcher m_watcher;

        private void StartWatchingFolder(string dir)
        {
            // The previous watcher is disposed, so the old folder stops raising events before the
            // new one is watched.
            if (m_watcher != null) m_watcher.Dispose();

            m_watcher = new System.IO.FileSystemWatcher();
            /* 監視するディレクトリを指定 */
            m_watcher.Path = dir;
            /* すべてのファイルを監視 */
            m_watcher.Filter = "";
            /* 監視するファイルの変更方法を指定する */
            m_watcher.NotifyFilter = System.IO.NotifyFilters.FileName
                                    | System.IO.NotifyFilters.DirectoryName
                                    | System.IO.NotifyFilters.Size;
            /* サブディレクトリも監視 */
            m_watcher.IncludeSubdirectories = true;

            /* 別のスレッドからイベントをハンドルする問題の対策 */
            m_watcher.SynchronizingObject = this;

            /* イベントハンドラの追加 */
            m_watcher.Changed += new System.IO.FileSystemEventHandler(this.watcher_Changed);
            // Deletes and renames go to the same prompt as content changes. Renames use the
            // RenamedEventArgs overload.
            m_watcher.Deleted += new System.IO.FileSystemEventHandler(this.watcher_Changed);
            m_watcher.Renamed += new System.IO.RenamedEventHandler(this.watcher_Changed);

            /* 監視を開始 */
            m_watcher.EnableRaisingEvents = true;
        }

        private void listView_contentsList_DoubleClick(object sender, EventArgs e)
        {
            if (this.listView_contentsList.SelectedItems.Count > 0)
            {
                System.Diagnostics.ProcessStartInfo psInfo = new System.Diagnostics.ProcessStartInfo();
                // Column 7 holds the local path with forward slashes, which are turned back into
                // backslashes before the file is opened with the shell.
                string str = this.listView_contentsList.SelectedItems[0].SubItems[7].Text;
                str = str.Replace("/", "\\");
                // Opening is done only in the RegsteredContentsFile and BuiltCpk states; in any
                // other state a double-click does nothing.
                switch (m_appstat)
                {
                    case AppStatus.RegsteredContentsFile:
                        psInfo.FileName = str;
                        psInfo.ErrorDialog = true;
                        try
                        {
                            // ErrorDialog lets the shell report a file it cannot open. Exceptions
                            // from Process.Start are caught and the handler returns quietly.
                            System.Diagnostics.Process.Start(psInfo);
                        }
                        catch (Exception)
                        {
                            return;
                        }
                        break;
                    case AppStatus.BuiltCpk:
                        psInfo.FileName = str;
                        psInfo.ErrorDialog = true;
                        try
                        {
                            System.Diagnostics.Process.Start(psInfo);
                        }
                        catch (Exception)
                        {
                            return;
                        }
                        break;
                }
            }
        }

        #region IDisposable メンバ

        /// <summary>
        /// On the disposing path this releases the components container, which owns the timer, the
        /// image list, the context menu and the tooltip. Both paths end in base.Dispose, the
        /// disposing one through finally, so the base class still runs if components.Dispose
        /// throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {

                    if (components != null)
                    {
                        components.Dispose();
                    }

                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else 
            { 
                base.Dispose(disposing);
            }
        }

        #endregion
    }
}
