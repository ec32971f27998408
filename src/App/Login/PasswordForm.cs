/*
 * Modal password prompt with a masked box, a save checkbox and OK/Cancel buttons. LoginSession
 * sets its texts, then reads PasswordBox and ShowPasswordCheck once ShowDialog returns.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace App.Login
{
    internal class PasswordForm : Form
    {
        private System.ComponentModel.IContainer components;
        internal CheckBox ShowPasswordCheck;
        /// <summary>
        /// CharacterCasing.Upper turns every typed character into upper case; PasswordChar masks
        /// the input.
        /// </summary>
        internal TextBox PasswordBox;
        private PictureBox iconPictureBox;
        internal Label MessageLabel;
        internal Button CancelChoiceButton;
        private Button okButton;

        public PasswordForm()
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.PasswordBox = new TextBox();
            this.ShowPasswordCheck = new CheckBox();
            this.CancelChoiceButton = new Button();
            this.okButton = new Button();
            this.MessageLabel = new Label();
            this.iconPictureBox = new PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).BeginInit();
            this.SuspendLayout();
            this.PasswordBox.CharacterCasing = CharacterCasing.Upper;
            this.PasswordBox.Location = new System.Drawing.Point(94, 66);
            this.PasswordBox.Name = EncodedStrings.DecodeString(3444);
            this.PasswordBox.PasswordChar = '●';
            this.PasswordBox.Size = new System.Drawing.Size(156, 20);
            this.PasswordBox.TabIndex = 0;
            this.ShowPasswordCheck.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.ShowPasswordCheck.AutoSize = true;
            this.ShowPasswordCheck.Location = new System.Drawing.Point(96, 98);
            this.ShowPasswordCheck.Name = EncodedStrings.DecodeString(3461);
            this.ShowPasswordCheck.Size = new System.Drawing.Size(74, 17);
            this.ShowPasswordCheck.TabIndex = 1;
            this.ShowPasswordCheck.Text = EncodedStrings.DecodeString(3480);
            this.ShowPasswordCheck.UseVisualStyleBackColor = true;
            this.CancelChoiceButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.CancelChoiceButton.DialogResult = DialogResult.Cancel;
            this.CancelChoiceButton.Location = new System.Drawing.Point(145, 148);
            this.CancelChoiceButton.Name = EncodedStrings.DecodeString(3499);
            this.CancelChoiceButton.Size = new System.Drawing.Size(75, 23);
            this.CancelChoiceButton.TabIndex = 3;
            this.CancelChoiceButton.Text = EncodedStrings.DecodeString(3524);
            this.CancelChoiceButton.UseVisualStyleBackColor = true;
            this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(64, 148);
            this.okButton.Name = EncodedStrings.DecodeString(3539);
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = EncodedStrings.DecodeString(3556);
            this.okButton.UseVisualStyleBackColor = true;
            this.MessageLabel.Location = new System.Drawing.Point(68, 17);
            this.MessageLabel.Name = EncodedStrings.DecodeString(3561);
            this.MessageLabel.Size = new System.Drawing.Size(247, 36);
            this.MessageLabel.TabIndex = 4;
            this.MessageLabel.Text = EncodedStrings.DecodeString(3561);
            this.iconPictureBox.Image = (Image)Resources2.loginrouge48;
            this.iconPictureBox.Location = new System.Drawing.Point(13, 12);
            this.iconPictureBox.Name = EncodedStrings.DecodeString(3574);
            this.iconPictureBox.Size = new System.Drawing.Size(48, 48);
            this.iconPictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
            this.iconPictureBox.TabIndex = 5;
            this.iconPictureBox.TabStop = false;
            this.AcceptButton = this.okButton;
            this.CancelButton = this.CancelChoiceButton;
            this.ClientSize = new System.Drawing.Size(283, 183);
            this.Controls.Add(this.CancelChoiceButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.MessageLabel);
            this.Controls.Add(this.iconPictureBox);
            this.Controls.Add(this.ShowPasswordCheck);
            this.Controls.Add(this.PasswordBox);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = EncodedStrings.DecodeString(3597);
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            ((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
