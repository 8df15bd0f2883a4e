/*
 * Raises CriteriaChanged whenever the watched text changes and swallows every key event that
 * reaches its key handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvreZa.Controls
{
    /// <summary>
    /// Interaction logic for QuickSearchContainer.xaml
    /// </summary>
    public partial class QuickSearchContainer: UserControl
    {
        public QuickSearchContainer()
        {
            InitializeComponent();
        }

        public event EventHandler CriteriaChanged;

        /// <summary>
        /// The sender is always the element named Filter, not whichever control raised TextChanged.
        /// </summary>
        private void FilterArticleNumber(object sender, TextChangedEventArgs e)
        {
            CriteriaChanged?.Invoke(Filter, new EventArgs());
        }

        private void AvoidKeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
        }
    }
}
