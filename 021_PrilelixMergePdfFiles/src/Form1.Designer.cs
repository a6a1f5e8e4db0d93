namespace PrilelixMergePdfFiles
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtBoxPDFFilePath1;
        private System.Windows.Forms.Button btnBrowsePDF1;
        private System.Windows.Forms.Button btnBrowsePDF2;
        private System.Windows.Forms.TextBox txtBoxPDFFilePath2;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnMerge;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.Button btnMergeWordPdf;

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
            this.label1 = new System.Windows.Forms.Label();
            this.txtBoxPDFFilePath1 = new System.Windows.Forms.TextBox();
            this.btnBrowsePDF1 = new System.Windows.Forms.Button();
            this.btnBrowsePDF2 = new System.Windows.Forms.Button();
            this.txtBoxPDFFilePath2 = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.btnMerge = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.btnMergeWordPdf = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(25, 19);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(75, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "PDF File Path:";
            // 
            // txtBoxPDFFilePath1
            // 
            this.txtBoxPDFFilePath1.Location = new System.Drawing.Point(106, 16);
            this.txtBoxPDFFilePath1.Name = "txtBoxPDFFilePath1";
            this.txtBoxPDFFilePath1.Size = new System.Drawing.Size(449, 20);
            this.txtBoxPDFFilePath1.TabIndex = 1;
            // 
            // btnBrowsePDF1
            // 
            this.btnBrowsePDF1.Location = new System.Drawing.Point(561, 14);
            this.btnBrowsePDF1.Name = "btnBrowsePDF1";
            this.btnBrowsePDF1.Size = new System.Drawing.Size(75, 23);
            this.btnBrowsePDF1.TabIndex = 2;
            this.btnBrowsePDF1.Text = "Browse";
            this.btnBrowsePDF1.UseVisualStyleBackColor = true;
            this.btnBrowsePDF1.Click += new System.EventHandler(this.btnBrowsePDF1_Click);
            // 
            // btnBrowsePDF2
            // 
            this.btnBrowsePDF2.Location = new System.Drawing.Point(561, 40);
            this.btnBrowsePDF2.Name = "btnBrowsePDF2";
            this.btnBrowsePDF2.Size = new System.Drawing.Size(75, 23);
            this.btnBrowsePDF2.TabIndex = 5;
            this.btnBrowsePDF2.Text = "Browse";
            this.btnBrowsePDF2.UseVisualStyleBackColor = true;
            this.btnBrowsePDF2.Click += new System.EventHandler(this.btnBrowsePDF2_Click);
            // 
            // txtBoxPDFFilePath2
            // 
            this.txtBoxPDFFilePath2.Location = new System.Drawing.Point(106, 42);
            this.txtBoxPDFFilePath2.Name = "txtBoxPDFFilePath2";
            this.txtBoxPDFFilePath2.Size = new System.Drawing.Size(449, 20);
            this.txtBoxPDFFilePath2.TabIndex = 4;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(25, 45);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(75, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "PDF File Path:";
            // 
            // btnMerge
            // 
            this.btnMerge.Location = new System.Drawing.Point(561, 88);
            this.btnMerge.Name = "btnMerge";
            this.btnMerge.Size = new System.Drawing.Size(75, 23);
            this.btnMerge.TabIndex = 6;
            this.btnMerge.Text = "Merge PDFs";
            this.btnMerge.UseVisualStyleBackColor = true;
            this.btnMerge.Click += new System.EventHandler(this.btnMerge_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // btnMergeWordPdf
            // 
            this.btnMergeWordPdf.Location = new System.Drawing.Point(28, 88);
            this.btnMergeWordPdf.Name = "btnMergeWordPdf";
            this.btnMergeWordPdf.Size = new System.Drawing.Size(105, 23);
            this.btnMergeWordPdf.TabIndex = 7;
            this.btnMergeWordPdf.Text = "Merge Word/PDF";
            this.btnMergeWordPdf.UseVisualStyleBackColor = true;
            this.btnMergeWordPdf.Click += new System.EventHandler(this.btnMergeWordPdf_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(651, 123);
            this.Controls.Add(this.btnMergeWordPdf);
            this.Controls.Add(this.btnMerge);
            this.Controls.Add(this.btnBrowsePDF2);
            this.Controls.Add(this.txtBoxPDFFilePath2);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btnBrowsePDF1);
            this.Controls.Add(this.txtBoxPDFFilePath1);
            this.Controls.Add(this.label1);
            this.Name = "Form1";
            this.Text = "Merge PDFs";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
