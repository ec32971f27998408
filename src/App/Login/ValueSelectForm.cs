/*
 * Dialog that lists the rows of a DataSet's first table in a two-column grid and lets the user
 * pick one value. The constructor preselects the value last stored in the current user's registry
 * for the given database name. OK writes the choice back there, optionally also to an INI file
 * under IniDirectory, and leaves it in selectedValue. settingsKey is opened in the constructor and
 * closed when the form closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.Win32;
using System.Data;

namespace App.Login
{
	class ValueSelectForm : Form
	{
		private System.ComponentModel.IContainer components;
		private DataGridView dataGridView;
		private DataGridViewTextBoxColumn valueColumn;
		private DataGridViewTextBoxColumn descriptionColumn;
		private Button okButton;
		internal Button cancelButton;
		internal CheckBox saveToIniCheckBox;
		private RegistryKey settingsKey;
		private string dbName;
		public string IniDirectory;
		internal string selectedValue = "";

		public ValueSelectForm(DataSet ds, string db_name)
		{
			dbName = db_name;
			InitializeComponent();
			// Width is capped at its starting value, so the dialog can only be resized vertically.
			MaximumSize = new Size(Width, 999999);
			dataGridView.AutoGenerateColumns = false;
			dataGridView.DataSource = ds;
			dataGridView.DataMember = ds.Tables[0].TableName;
			dataGridView.Columns[0].DataPropertyName = EncodedStrings.DecodeString(4696);
			dataGridView.Columns[1].DataPropertyName = EncodedStrings.DecodeString(4750);

			string text = "";
			RegistryKey registryKey = Registry.CurrentUser;
			try
			{

				settingsKey = registryKey.OpenSubKey(EncodedStrings.DecodeString(4757), true);
				// If the key or the value is missing, the exception is swallowed and text stays
				// empty, so no row is preselected.
				text = settingsKey.GetValue(EncodedStrings.DecodeString(4733) + db_name).ToString();
			}
			catch { }
			registryKey.Close();
			if (text.Trim() != "")
			{
				DataView dv = new DataView(ds.Tables[0]);
				dv.Sort = EncodedStrings.DecodeString(4696);
				// Find returns a position in the sorted view, so that position is mapped back to
				// the row's index in the table before a grid row is selected.
				int indice = dv.Find(text);
				if (indice != -1)
					dataGridView.CurrentCell = dataGridView.Rows[ds.Tables[0].Rows.IndexOf(dv[indice].Row)].Cells[0];
			}
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			okButton = new Button();
			cancelButton = new Button();
			dataGridView = new DataGridView();
			valueColumn = new DataGridViewTextBoxColumn();
			descriptionColumn = new DataGridViewTextBoxColumn();
			saveToIniCheckBox = new CheckBox();
			((System.ComponentModel.ISupportInitialize)(dataGridView)).BeginInit();
			SuspendLayout();
			okButton.Location = new Point(114, 235);
			okButton.Name = EncodedStrings.DecodeString(4649);
			okButton.Size = new Size(75, 23);
			okButton.TabIndex = 1;
			okButton.Text = EncodedStrings.DecodeString(3556);
			okButton.UseVisualStyleBackColor = true;
			okButton.Click += new System.EventHandler(okButton_Click);
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Location = new Point(205, 235);
			cancelButton.Name = EncodedStrings.DecodeString(4654);
			cancelButton.Size = new Size(75, 23);
			cancelButton.TabIndex = 2;
			cancelButton.Text = EncodedStrings.DecodeString(3524);
			cancelButton.UseVisualStyleBackColor = true;
			cancelButton.Click += new System.EventHandler(cancelButton_Click);
			dataGridView.AllowUserToAddRows = false;
			dataGridView.AllowUserToDeleteRows = false;
			dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			dataGridView.Columns.AddRange(new DataGridViewColumn[] {
            valueColumn,
            descriptionColumn});
			dataGridView.Location = new Point(1, 1);
			dataGridView.Name = EncodedStrings.DecodeString(4669);
			dataGridView.ReadOnly = true;
			dataGridView.RowHeadersWidth = 20;
			dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			dataGridView.Size = new Size(384, 224);
			dataGridView.TabIndex = 0;
			dataGridView.KeyDown += new KeyEventHandler(dataGridView_KeyDown);
			valueColumn.HeaderText = EncodedStrings.DecodeString(4696);
			valueColumn.Name = EncodedStrings.DecodeString(679);
			valueColumn.ReadOnly = true;
			descriptionColumn.HeaderText = EncodedStrings.DecodeString(4701);
			descriptionColumn.Name = EncodedStrings.DecodeString(4701);
			descriptionColumn.ReadOnly = true;
			descriptionColumn.Width = 250;
			saveToIniCheckBox.AutoSize = true;
			saveToIniCheckBox.Location = new Point(13, 237);
			saveToIniCheckBox.Name = EncodedStrings.DecodeString(3461);
			saveToIniCheckBox.Size = new Size(74, 17);
			saveToIniCheckBox.TabIndex = 3;
			saveToIniCheckBox.Text = EncodedStrings.DecodeString(3480);
			saveToIniCheckBox.UseVisualStyleBackColor = true;
			AcceptButton = okButton;
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = cancelButton;
			ClientSize = new Size(386, 266);
			Controls.Add(saveToIniCheckBox);
			Controls.Add(dataGridView);
			Controls.Add(cancelButton);
			Controls.Add(okButton);
			MinimizeBox = false;
			MinimumSize = new Size(394, 300);
			Name = EncodedStrings.DecodeString(4708);
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			Text = EncodedStrings.DecodeString(4708);
			FormClosed += new FormClosedEventHandler(ValueSelectForm_FormClosed);
			Resize += new System.EventHandler(ValueSelectForm_Resize);
			((System.ComponentModel.ISupportInitialize)(dataGridView)).EndInit();
			ResumeLayout(false);
			PerformLayout();

		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			selectedValue = "";
			DialogResult = DialogResult.Cancel;
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			selectedValue = "";
			try
			{
				// Throws when no row is selected, which leaves selectedValue empty.
				selectedValue = dataGridView.SelectedRows[0].Cells[0].Value.ToString();

			}
			catch { }
			if (settingsKey != null)
				settingsKey.SetValue(EncodedStrings.DecodeString(4733) + dbName, selectedValue);

			if (saveToIniCheckBox.Checked)
			{
				// IniDirectory is prefixed directly to the file name, with no separator added.
				MercatorIni.IniFile myIni = new MercatorIni.IniFile(IniDirectory + EncodedStrings.DecodeString(3718));
				myIni.IniWriteValue(EncodedStrings.DecodeString(3753),
									EncodedStrings.DecodeString(3780),
									selectedValue);
			}
			DialogResult = DialogResult.OK;
		}

		private void ValueSelectForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			if (settingsKey != null)
				settingsKey.Close();
		}

		private void dataGridView_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				okButton_Click(sender, null);
				// Setting Handled stops the grid's own Enter handling from moving the selection to
				// the next row.
				e.Handled = true;
			}
		}

		/// <summary>
		/// Keeps the designer layout: at the minimum width of 394, OK sits at 394/2-83=114 and
		/// Cancel at 205.
		/// </summary>
		private void ValueSelectForm_Resize(object sender, EventArgs e)
		{
			dataGridView.Width = Width - 10;
			dataGridView.Height = Height - 76;
			okButton.Top = Height - 65;
			cancelButton.Top = Height - 65;
			okButton.Left = Width / 2 - 83;
			cancelButton.Left = okButton.Left + 91;
		}
	}
}
