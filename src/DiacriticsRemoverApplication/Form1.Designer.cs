namespace DiacriticsRemoverApplication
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
            this.WorkingFolderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.ExitWithoutChangesButton = new System.Windows.Forms.Button();
            this.RenameFilesButton = new System.Windows.Forms.Button();
            this.MainTextBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // WorkingFolderBrowserDialog
            // 
            this.WorkingFolderBrowserDialog.ShowNewFolderButton = false;
            // 
            // ExitWithoutChangesButton
            // 
            this.ExitWithoutChangesButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ExitWithoutChangesButton.AutoSize = true;
            this.ExitWithoutChangesButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ExitWithoutChangesButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.ExitWithoutChangesButton.Location = new System.Drawing.Point(773, 496);
            this.ExitWithoutChangesButton.Name = "ExitWithoutChangesButton";
            this.ExitWithoutChangesButton.Size = new System.Drawing.Size(247, 30);
            this.ExitWithoutChangesButton.TabIndex = 1;
            this.ExitWithoutChangesButton.Text = "Exit without making changes";
            this.ExitWithoutChangesButton.UseVisualStyleBackColor = true;
            this.ExitWithoutChangesButton.Click += new System.EventHandler(this.ExitWithoutChangesButton_Click);
            // 
            // RenameFilesButton
            // 
            this.RenameFilesButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.RenameFilesButton.AutoSize = true;
            this.RenameFilesButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.RenameFilesButton.Enabled = false;
            this.RenameFilesButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.RenameFilesButton.Location = new System.Drawing.Point(12, 496);
            this.RenameFilesButton.Name = "RenameFilesButton";
            this.RenameFilesButton.Size = new System.Drawing.Size(248, 30);
            this.RenameFilesButton.TabIndex = 2;
            this.RenameFilesButton.Text = "Rename files and directories";
            this.RenameFilesButton.UseVisualStyleBackColor = true;
            this.RenameFilesButton.Click += new System.EventHandler(this.RenameFilesButton_Click);
            // 
            // MainTextBox
            // 
            this.MainTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.MainTextBox.Location = new System.Drawing.Point(12, 12);
            this.MainTextBox.Multiline = true;
            this.MainTextBox.Name = "MainTextBox";
            this.MainTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.MainTextBox.Size = new System.Drawing.Size(1008, 478);
            this.MainTextBox.TabIndex = 3;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1032, 537);
            this.Controls.Add(this.MainTextBox);
            this.Controls.Add(this.RenameFilesButton);
            this.Controls.Add(this.ExitWithoutChangesButton);
            this.Name = "Form1";
            this.Text = "Diacritics Remover (will remove diacritics from file/directory names)       Version" +
    " 2.2 by John Doe    john.doe@mail.example";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.FolderBrowserDialog WorkingFolderBrowserDialog;
        private System.Windows.Forms.Button ExitWithoutChangesButton;
        private System.Windows.Forms.Button RenameFilesButton;
        private System.Windows.Forms.TextBox MainTextBox;
    }
}
