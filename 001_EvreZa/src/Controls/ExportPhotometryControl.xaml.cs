/*
 * Lets the user pick a target folder and an export format for photometry, then reports the choice
 * through the Hide event. The folder dialog holds the chosen path. Browsing or typing an existing
 * folder into the text box both update it, and the export button is enabled only while the typed
 * folder exists. Exporting packs the folder and format into the event's Source and hides the
 * control, which raises Hide with those same arguments.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace EvreZa.Controls
{
    /// <summary>
    /// Interaction logic for ExportPhotometryControl.xaml
    /// </summary>
    public partial class ExportPhotometryControl : UserControl
    {
        public ExportPhotometryControl()
        {
            InitializeComponent();
            _dlg.SelectedPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
            TextBoxSelectedPath.Text = _dlg.SelectedPath;
        }

        #region Properties
        public string DbPath { get; set; }
        public List<int> Articles = new List<int>();

        private System.Windows.Forms.FolderBrowserDialog _dlg = new System.Windows.Forms.FolderBrowserDialog();
        #endregion

        public void ShowExporter()
        {
            this.Visibility = Visibility.Visible;
        }

        private void ExportPhotometry(object sender, RoutedEventArgs e)
        {

            string currentSelectedDirectory = _dlg.SelectedPath;
            // Without a database path or an existing folder nothing happens: the control stays
            // visible and Hide is not raised.
            if (string.IsNullOrEmpty(DbPath) || (!Directory.Exists(currentSelectedDirectory)))
                return;

            // The format code is 0 by default and 1 when the IES option is checked; for example,
            // folder D with IES gives a Source of "D|1".
            int exportFormat = 0;
            if (RadioButtonIes.IsChecked == true)
                exportFormat = 1;

            //combine the selected directory with the export format
            e.Source = currentSelectedDirectory+"|"+exportFormat;

            HideExporter(sender, e);
        }

        private void HideExporter(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Collapsed;
            if (Hide != null)
                Hide(sender, e);
        }

        public event RoutedEventHandler Hide;

        private void SelectFolder(object sender, RoutedEventArgs e)
        {
            _dlg.ShowDialog();
            TextBoxSelectedPath.Text = _dlg.SelectedPath;
        }

        private void CheckFolder(object sender, TextChangedEventArgs e)
        {
            if (Directory.Exists(TextBoxSelectedPath.Text))
            {
                _dlg.SelectedPath = TextBoxSelectedPath.Text;
            }
            ButtonExport.IsEnabled = Directory.Exists(TextBoxSelectedPath.Text);
        }
    }
}
