/*
 * Centred dialog that starts on entry 5, en - English, and hands back only the culture code
 * through Culture after OK.
 */
using System;
using System.Windows.Forms;

namespace CultureSelect
{
    public partial class CultureDlg : Form
    {
        public CultureDlg()
        {
            InitializeComponent();
            this.StartPosition = FormStartPosition.CenterScreen;
            this.m_cmboCulture.SelectedIndex = 5;
        }
        public string Culture
        {
            get
            {
                string culture = this.m_cmboCulture.Text;
                int hyphen = culture.IndexOf(" - ");
                // The code ends before the spaced " - ", so zh-CHS - Chinese Simplified yields
                // zh-CHS with its own hyphen kept.
                return culture.Substring(0, hyphen);
            }
        }
        private void btnOk_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }
    }
}
