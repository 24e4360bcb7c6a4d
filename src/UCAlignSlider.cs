/*
 * Slider for a power-of-two data alignment whose track position is the exponent, from 0 to 15, so
 * values run from 1 to 32768 bytes and start at 512; the label is refreshed on every change.
 */
using System;
using System.Windows.Forms;

namespace CyvirelCpkMaker
{
    /// <summary>
    /// データアライメント選択スライダ（2のべき乗）
    /// </summary>
    public class UCAlignSlider : UserControl
    {
        public System.Windows.Forms.TrackBar trackBar;
        private System.Windows.Forms.Label label_align;

        public UCAlignSlider()
        {
            InitializeComponent();
            ShowAlign();
        }

        private void InitializeComponent()
        {
            this.trackBar = new System.Windows.Forms.TrackBar();
            this.label_align = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar)).BeginInit();
            this.SuspendLayout();
            // 
            // trackBar
            // 
            this.trackBar.LargeChange = 1;
            this.trackBar.Location = new System.Drawing.Point(0, 0);
            this.trackBar.Maximum = 15;
            this.trackBar.Name = "trackBar";
            this.trackBar.Size = new System.Drawing.Size(100, 41);
            this.trackBar.TabIndex = 0;
            this.trackBar.Value = 9;
            this.trackBar.ValueChanged += new System.EventHandler(this.trackBar_ValueChanged);
            // 
            // label_align
            // 
            this.label_align.AutoSize = true;
            this.label_align.Location = new System.Drawing.Point(102, 12);
            this.label_align.Name = "label_align";
            this.label_align.TabIndex = 1;
            // 
            // UCAlignSlider
            // 
            this.Controls.Add(this.trackBar);
            this.Controls.Add(this.label_align);
            this.Name = "UCAlignSlider";
            this.Size = new System.Drawing.Size(182, 41);
            ((System.ComponentModel.ISupportInitialize)(this.trackBar)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// データアライメント（バイト）。2のべき乗に切り下げて設定する
        /// </summary>
        public uint DataAlign
        {
            get { return 1u << this.trackBar.Value; }
            set
            {
                // The value is rounded down to a power of two: 3000 stops at i = 11, giving 2048;
                // 0 or 1 gives 1, and anything from 32768 up stops at 15.
                int i = 0;
                while (i < this.trackBar.Maximum && (1u << (i + 1)) <= value)
                {
                    i++;
                }
                this.trackBar.Value = i;
            }
        }

        private void ShowAlign()
        {
            this.label_align.Text = DataAlign.ToString() + " bytes";
        }

        private void trackBar_ValueChanged(object sender, EventArgs e)
        {
            ShowAlign();
        }
    }
}
