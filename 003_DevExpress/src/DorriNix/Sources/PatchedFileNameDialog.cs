/*
 * Asks the user for a file name in a small modal window and hands it back through a static field.
 * getFileName clears myFileResult, shows the dialog, and returns whatever the OK or Cancel handler
 * stored before the window closed. The OK handler cleans the text with the helper and closes only
 * if text remains, and Enter in the text box runs the same handler.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DorriNix.Sources
{
    public class PatchedFileNameDialog : Form
    {
        private IContainer components;
        private FileSystemWatcher fileSystemWatcher1;
        private Label label1;
        private TextBox txtMyFileName;
        private Button btnCancel;
        private Button btnOK;

        /// <summary>
        /// Static so the result outlives the disposed dialog; an empty value means the user
        /// cancelled or closed without a usable name.
        /// </summary>
        internal static string myFileResult = "";

        public static string getFileName()
        {
            myFileResult = "";
            using (PatchedFileNameDialog diag = new PatchedFileNameDialog()) 
            {
                diag.ShowDialog();
            }
            return myFileResult;
        }
        public PatchedFileNameDialog()
        {
            InitializeComponent(); 
        }
        private void button1_Click(object sender, EventArgs e)
        {
            myFileResult = txtMyFileName.Text = FenviNia.AppHelper.RemoveInvalidFileChars(txtMyFileName.Text);
            // If cleaning leaves nothing, the dialog stays open with the emptied box and the
            // result stays empty.
            if (txtMyFileName.Text != "") Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            myFileResult = "";
            Close();
        }

        private void PatchedDialog_FormClosed(object sender, FormClosedEventArgs e)
        { 
        }

        private void txtMyFileName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return) button1_Click(this, new EventArgs());
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.fileSystemWatcher1 = new FileSystemWatcher();
            this.txtMyFileName = new TextBox();
            this.label1 = new Label();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            ((ISupportInitialize)this.fileSystemWatcher1).BeginInit();
            this.SuspendLayout();
            // 
            // fileSystemWatcher1
            // 
            this.fileSystemWatcher1.EnableRaisingEvents = true;
            this.fileSystemWatcher1.SynchronizingObject = this;
            // 
            // txtMyFileName
            // 
            this.txtMyFileName.Location = new Point(116, 12);
            this.txtMyFileName.Name = "txtMyFileName";
            this.txtMyFileName.Size = new Size(223, 20);
            this.txtMyFileName.MaxLength = 42;
            this.txtMyFileName.TabIndex = 0;
            this.txtMyFileName.KeyDown += new KeyEventHandler(this.txtMyFileName_KeyDown);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Size = new Size(98, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Nombre de Archivo";
            // 
            // btnOK
            // 
            this.btnOK.Location = new Point(22, 43);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(155, 27);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "Aceptar";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.button1_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new Point(183, 43);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(155, 27);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancelar";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // PatchedFileNameDialog
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(350, 77);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtMyFileName);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PatchedFileNameDialog";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Guardar Archivo";
            this.TopMost = true;
            this.FormClosed += new FormClosedEventHandler(this.PatchedDialog_FormClosed);
            ((ISupportInitialize)this.fileSystemWatcher1).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
