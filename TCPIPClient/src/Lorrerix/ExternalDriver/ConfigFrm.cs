/*
 * Dialog for the server address, port and digital input and output counts. The designer sets the
 * starting text. When the form loads, both combo boxes get the same fixed list of counts, from 8
 * to 1024.
 */
using System;
using System.Windows.Forms;

namespace Lorrerix.ExternalDriver
{
    public partial class ConfigFrm : Form
    {
        #region Construtor e Destrutor
        public ConfigFrm()
        {
            InitializeComponent();
        }
        #endregion

        #region Inicializadores
        /// <summary>
        /// Runs on the Load event, after the caller has already filled in the Text values. Every
        /// listed count is a multiple of 8, matching the byte-by-byte packing the driver uses.
        /// </summary>
        private void InitializeDefaultValues(object sender, EventArgs e)
        {
            inputsComboBox.Items.Add("8");
            inputsComboBox.Items.Add("16");
            inputsComboBox.Items.Add("32");
            inputsComboBox.Items.Add("64");
            inputsComboBox.Items.Add("128");
            inputsComboBox.Items.Add("256");
            inputsComboBox.Items.Add("512");
            inputsComboBox.Items.Add("768");
            inputsComboBox.Items.Add("1024");

            outputsComboBox.Items.Add("8");
            outputsComboBox.Items.Add("16");
            outputsComboBox.Items.Add("32");
            outputsComboBox.Items.Add("64");
            outputsComboBox.Items.Add("128");
            outputsComboBox.Items.Add("256");
            outputsComboBox.Items.Add("512");
            outputsComboBox.Items.Add("768");
            outputsComboBox.Items.Add("1024");

        }
        #endregion
    }
}
