/*
 * Gathers the folder, dossier and password needed to log in, taking them from the caller, from ini
 * files under the main directory, or from a dialog. The constructor normalises the language, sets
 * Api.ApiLangue for the three known codes, and checks once whether the settings ini exists.
 * GetDossier reads a switch from one ini and, if set, checks the dossier with a database query.
 * When the query returns several choices, it lets the user pick one. GetPassword tries the given
 * password first, then a stored encrypted one, then prompts and can store the new entry.
 */
using MercatorIni;
using MercatorApi;
using MercatorCryptorEngine;
using MercatorTunnel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.IO;

namespace App.Login
{
    internal class LoginSession
    {
        internal string Language;
        internal string MainDir;
        internal string Dossier;
        internal string Password;
        /// <summary>
        /// Captured once at construction; a settings file written later by GetPassword is not seen
        /// by this instance.
        /// </summary>
        private bool iniFileExists;

        public LoginSession(
          string _langue,
          string _rep_mercator,
          string _dossier,
          string _password)
        {
            // Upper-casing makes the language match case-insensitive; a language outside the three
            // codes leaves Api.ApiLangue unchanged.
            this.Language = _langue.ToUpper();
            if (this.Language == EncodedStrings.DecodeString(4338))
                Api.ApiLangue = ApiLangues.an_francais;
            else if (this.Language == EncodedStrings.DecodeString(4356))
                Api.ApiLangue = ApiLangues.an_anglais;
            else if (this.Language == EncodedStrings.DecodeString(4368))
                Api.ApiLangue = ApiLangues.an_neerlandais;
            // Every file path below is built by appending a name directly to MainDir.
            this.MainDir = Api.AddBS(_rep_mercator);
            this.Dossier = _dossier;
            this.Password = _password;
            this.iniFileExists = File.Exists(this.MainDir + EncodedStrings.DecodeString(3718));
        }

        public string GetDossier()
        {
            string str = "";
            try
            {
                // If the setting read here does not equal the expected value, no lookup is done
                // and the result is "".
                if (new IniFile(this.MainDir + EncodedStrings.DecodeString(1)).IniReadValue(EncodedStrings.DecodeString(32), EncodedStrings.DecodeString(49)).Trim() != EncodedStrings.DecodeString(74))
                    return "";
                this.Dossier = Api.IsNull(this.Dossier);
                // An empty dossier falls back to the value kept in the settings ini, but only if
                // that file existed when the session was built.
                if (this.Dossier == "" && this.iniFileExists)
                    this.Dossier = new IniFile(this.MainDir + EncodedStrings.DecodeString(3718)).IniReadValue(EncodedStrings.DecodeString(3753), EncodedStrings.DecodeString(3780));
                // The dossier is passed as a Char(10) parameter; a null result set means failure
                // and yields "".
                DataSet dataSet = Api.Zselect(this.MainDir, EncodedStrings.DecodeString(3795), new MercatorSqlParam(EncodedStrings.DecodeString(4283), this.Dossier, SqlDbType.Char, 10));
                if (dataSet == null)
                    return "";
                // A single table means the dossier is taken as it is; any other count leads to the
                // selection dialog.
                if (dataSet.Tables.Count == 1)
                    return this.Dossier;
                // Read before removing table 1, because the removal shifts this table down to
                // index 1.
                string codsoc = dataSet.Tables[2].Rows[0][EncodedStrings.DecodeString(4313)].ToString().Trim();
                dataSet.Tables.Remove(dataSet.Tables[1]);
                using (ValueSelectForm valueSelectForm = new ValueSelectForm(dataSet, codsoc))
                {
                    valueSelectForm.IniDirectory = this.MainDir;
                    valueSelectForm.cancelButton.Text = Api.Iif_langue(this.Language, 1);
                    if (this.Language == EncodedStrings.DecodeString(4338))
                        valueSelectForm.saveToIniCheckBox.Text = EncodedStrings.DecodeString(4341);
                    else if (this.Language == EncodedStrings.DecodeString(4356))
                        valueSelectForm.saveToIniCheckBox.Text = EncodedStrings.DecodeString(4359);
                    else if (this.Language == EncodedStrings.DecodeString(4368))
                        valueSelectForm.saveToIniCheckBox.Text = EncodedStrings.DecodeString(4371);
                    // OK returns the chosen value; any other result returns "".
                    if (valueSelectForm.ShowDialog() == DialogResult.OK)
                        str = valueSelectForm.selectedValue;
                    else
                        str = "";
                }
            }
            catch (Exception ex)
            {
                // Errors are shown to the user rather than thrown; str is still "" here in
                // practice, so the caller gets an empty dossier.
                MessageBox.Show(EncodedStrings.DecodeString(4392) + ex.Message);
            }
            return str;
        }

        public string GetPassword()
        {
            // Order of sources: explicit password, then stored ini value, then the dialog.
            this.Password = Api.IsNull(this.Password);
            if (this.Password != "")
                return this.Password;
            if (this.Password == "" && this.iniFileExists)
            {
                IniFile iniFile = new IniFile(this.MainDir + EncodedStrings.DecodeString(3718));
                // CryptorEngine.SecurityKey is static, so it is set right before Decrypt; the save
                // path sets the same key so that what is written can be read back.
                CryptorEngine.SecurityKey = EncodedStrings.DecodeString(4419);
                string iniValue = iniFile.IniReadValue(EncodedStrings.DecodeString(3753), EncodedStrings.DecodeString(4468));
                // An empty stored value falls through to the prompt.
                if (Api.IsNull(iniValue) != "")
                    return CryptorEngine.Decrypt(iniValue, false);
            }
            using (PasswordForm passwordForm = new PasswordForm())
            {
                passwordForm.CancelChoiceButton.Text = Api.Iif_langue(this.Language, 1);
                if (this.Language == EncodedStrings.DecodeString(4338))
                    passwordForm.MessageLabel.Text = EncodedStrings.DecodeString(4485);
                else if (this.Language == EncodedStrings.DecodeString(4356))
                    passwordForm.MessageLabel.Text = EncodedStrings.DecodeString(4524);
                else if (this.Language == EncodedStrings.DecodeString(4368))
                    passwordForm.MessageLabel.Text = EncodedStrings.DecodeString(4563);
                else
                    passwordForm.MessageLabel.Text = EncodedStrings.DecodeString(4602);
                // Uses the same text as the save checkbox in GetDossier; ticking it stores the
                // password below.
                if (this.Language == EncodedStrings.DecodeString(4338))
                    passwordForm.ShowPasswordCheck.Text = EncodedStrings.DecodeString(4341);
                else if (this.Language == EncodedStrings.DecodeString(4356))
                    passwordForm.ShowPasswordCheck.Text = EncodedStrings.DecodeString(4359);
                else if (this.Language == EncodedStrings.DecodeString(4368))
                    passwordForm.ShowPasswordCheck.Text = EncodedStrings.DecodeString(4371);
                if (passwordForm.ShowDialog() == DialogResult.OK)
                {
                    // Stores the trimmed entry, encrypted, under the same ini key that is read
                    // above.
                    if (passwordForm.ShowPasswordCheck.Checked)
                    {
                        IniFile iniFile = new IniFile(this.MainDir + EncodedStrings.DecodeString(3718));
                        CryptorEngine.SecurityKey = EncodedStrings.DecodeString(4419);
                        iniFile.IniWriteValue(EncodedStrings.DecodeString(3753), EncodedStrings.DecodeString(4468), CryptorEngine.Encrypt(passwordForm.PasswordBox.Text.Trim(), false));
                    }
                    // Callers get the trimmed text, which the box has already forced to upper
                    // case.
                    return passwordForm.PasswordBox.Text.Trim();
                }
                return "";
            }
        }
    }
}
