/*
 * Modal text-editing dialog in which OK and Cancel close it through their DialogResult and Escape
 * acts as Cancel; callers set and read the public textBox_editText.
 */
using System;
using System.Windows.Forms;

namespace CpkTest
{
    /// <summary>
    /// テキスト編集フォーム
    /// </summary>
    public class FormEditor : Form
    {
        public System.Windows.Forms.TextBox textBox_editText;
        private System.Windows.Forms.Button button_ok;
        private System.Windows.Forms.Button button_cancel;

        public FormEditor()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.textBox_editText = new System.Windows.Forms.TextBox();
            this.button_ok = new System.Windows.Forms.Button();
            this.button_cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // textBox_editText
            // 
            this.textBox_editText.AcceptsReturn = true;
            this.textBox_editText.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_editText.Location = new System.Drawing.Point(12, 12);
            this.textBox_editText.Multiline = true;
            this.textBox_editText.Name = "textBox_editText";
            this.textBox_editText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBox_editText.Size = new System.Drawing.Size(400, 240);
            this.textBox_editText.TabIndex = 0;
            this.textBox_editText.WordWrap = false;
            // 
            // button_ok
            // 
            this.button_ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_ok.Location = new System.Drawing.Point(226, 260);
            this.button_ok.Name = "button_ok";
            this.button_ok.Size = new System.Drawing.Size(90, 28);
            this.button_ok.TabIndex = 1;
            this.button_ok.Text = "OK";
            this.button_ok.UseVisualStyleBackColor = true;
            // 
            // button_cancel
            // 
            this.button_cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_cancel.Location = new System.Drawing.Point(322, 260);
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.Size = new System.Drawing.Size(90, 28);
            this.button_cancel.TabIndex = 2;
            this.button_cancel.Text = "Cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            // 
            // FormEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button_cancel;
            this.ClientSize = new System.Drawing.Size(424, 298);
            this.Controls.Add(this.textBox_editText);
            this.Controls.Add(this.button_ok);
            this.Controls.Add(this.button_cancel);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormEditor";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Excluded files";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
