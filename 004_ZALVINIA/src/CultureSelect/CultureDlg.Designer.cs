namespace CultureSelect
{
    partial class CultureDlg
    {
        /// <summary>
        /// 需要設計工具變數。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清除任何使用中的資源。
        /// </summary>
        /// <param name="disposing">如果應該公開 Managed 資源則為 true，否則為 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form 設計工具產生的程式碼

        /// <summary>
        /// 此為設計工具支援所需的方法 - 請勿使用程式碼編輯器修改
        /// 這個方法的內容。
        /// </summary>
        private void InitializeComponent()
        {
            this.m_cmboCulture = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.m_btnOk = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // m_cmboCulture
            // 
            this.m_cmboCulture.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cmboCulture.FormattingEnabled = true;
            this.m_cmboCulture.Items.AddRange(new object[] {
            "ca - Catalan",
            "cs - Czech",
            "da - Danish",
            "de - German",
            "el - Greek",
            "en - English",
            "es - Spanish",
            "eu - Basque",
            "fi - Finnish",
            "fr - French",
            "gl - Galician",
            "hu - Hungarian",
            "it - Italian",
            "ja - Japanese",
            "ko - Korean",
            "nl - Dutch",
            "no - Norwegian",
            "pl - Polish",
            "pt - Portuguese",
            "ru - Russian",
            "sk - Slovak",
            "sv - Swedish",
            "tr - Turkish",
            "zh-CHS - Chinese Simplified",
            "zh-CHT - Chinese Traditional"});
            this.m_cmboCulture.Location = new System.Drawing.Point(98, 6);
            this.m_cmboCulture.Name = "m_cmboCulture";
            this.m_cmboCulture.Size = new System.Drawing.Size(201, 21);
            this.m_cmboCulture.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(4, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(80, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Current Culture:";
            // 
            // m_btnOk
            // 
            this.m_btnOk.Location = new System.Drawing.Point(98, 33);
            this.m_btnOk.Name = "m_btnOk";
            this.m_btnOk.Size = new System.Drawing.Size(75, 23);
            this.m_btnOk.TabIndex = 2;
            this.m_btnOk.Text = "OK";
            this.m_btnOk.UseVisualStyleBackColor = true;
            this.m_btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // CultureDlg
            // 
            this.AcceptButton = this.m_btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(307, 66);
            this.Controls.Add(this.m_btnOk);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.m_cmboCulture);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "CultureDlg";
            this.Text = "Culture Selector";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ComboBox m_cmboCulture;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button m_btnOk;
    }
}
