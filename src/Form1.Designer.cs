namespace ZTPD_2210_Eval
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ucDataLogger1 = new Arduino_LIN_Contol.ucDataLogger();
            this.SuspendLayout();
            // 
            // ucDataLogger1
            // 
            this.ucDataLogger1.Location = new System.Drawing.Point(12, 12);
            this.ucDataLogger1.Name = "ucDataLogger1";
            this.ucDataLogger1.Size = new System.Drawing.Size(598, 173);
            this.ucDataLogger1.TabIndex = 0;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(622, 197);
            this.Controls.Add(this.ucDataLogger1);
            this.Name = "Form1";
            this.Text = "Data Logger";
            this.ResumeLayout(false);

        }

        #endregion

        private Arduino_LIN_Contol.ucDataLogger ucDataLogger1;
    }
}
