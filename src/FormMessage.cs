/*
 * Read-only message dialog shown modally over the owner given to the constructor. ShowError turns
 * the title and text red and then calls ShowText. The OK button is both accept and cancel button,
 * so Enter and Escape both close it.
 */
using System;
using System.Windows.Forms;

namespace CpkTest
{
    /// <summary>
    /// メッセージ表示フォーム
    /// </summary>
    public class FormMessage : Form
    {
        private System.Windows.Forms.TextBox textBox_message;
        private System.Windows.Forms.Button button_ok;
        Form m_owner;

        public FormMessage(Form owner)
        {
            InitializeComponent();
            m_owner = owner;
        }

        private void InitializeComponent()
        {
            this.textBox_message = new System.Windows.Forms.TextBox();
            this.button_ok = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // textBox_message
            // 
            this.textBox_message.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox_message.Location = new System.Drawing.Point(12, 12);
            this.textBox_message.Multiline = true;
            this.textBox_message.Name = "textBox_message";
            this.textBox_message.ReadOnly = true;
            this.textBox_message.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox_message.Size = new System.Drawing.Size(400, 180);
            this.textBox_message.TabIndex = 1;
            // 
            // button_ok
            // 
            this.button_ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button_ok.Location = new System.Drawing.Point(322, 200);
            this.button_ok.Name = "button_ok";
            this.button_ok.Size = new System.Drawing.Size(90, 28);
            this.button_ok.TabIndex = 0;
            this.button_ok.Text = "OK";
            this.button_ok.UseVisualStyleBackColor = true;
            // 
            // FormMessage
            // 
            this.AcceptButton = this.button_ok;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button_ok;
            this.ClientSize = new System.Drawing.Size(424, 238);
            this.Controls.Add(this.textBox_message);
            this.Controls.Add(this.button_ok);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormMessage";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "WelveRa";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// 文字列をモーダルで表示
        /// </summary>
        public void ShowText(string text)
        {
            this.textBox_message.Text = text;
            this.ShowDialog(m_owner);
        }

        /// <summary>
        /// エラーとして表示
        /// </summary>
        public void ShowError(string text)
        {
            // The new title and red text stay on this instance, so showing it again afterwards
            // keeps them.
            this.Text = "Error";
            this.textBox_message.ForeColor = System.Drawing.Color.Red;
            ShowText(text);
        }
    }
}
