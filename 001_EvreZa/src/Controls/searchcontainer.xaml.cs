/*
 * Drives a search panel with eleven criteria. Clicking a criterion header highlights it and opens
 * its ListBox in two animated stages, width first and then height. Picking an entry copies it into
 * the matching selection TextBlock and raises CriteriaChanged. The last opened list and both
 * animations are kept in fields, so opening another list can detach the earlier animations'
 * completion handlers and collapse the earlier list. The article-number text handler also raises
 * CriteriaChanged, and the reset handler raises ResetSearch and then clears all eleven selection
 * texts.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace EvreZa.Controls
{
    /// <summary>
    /// Interaction logic for SearchContainer.xaml
    /// </summary>
    public partial class SearchContainer : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Width animation of the list opened last. It is kept so its Completed handler can be
        /// detached if another list opens before it finishes.
        /// </summary>
        private DoubleAnimation _aniHorizontalStretch;
        /// <summary>
        /// List most recently opened by ShowListBox. ShowListBox and HideOpenListBox collapse it,
        /// but neither sets it back to null, so it keeps pointing at the last list opened.
        /// </summary>
        private ListBox         _openedListBox;
        /// <summary>
        /// MaxHeight animation started after the width stage. It is kept for the same detach step
        /// as the width animation.
        /// </summary>
        private DoubleAnimation _aniVerticalStretch;

        public SearchContainer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Dispatches on the clicked header's Name. The header is highlighted first; if its list is
        /// already visible, the branch turns the highlight back to transparent, collapses the list
        /// and restores MaxHeight 22, so a second click closes the list. A collapsed list opens
        /// through ShowListBox.
        /// </summary>
        private void ShowListView(object sender, MouseButtonEventArgs e)
        {
            var textBlock = (TextBlock) sender;
            SetTextBlockBackground(textBlock);
            switch (textBlock.Name)
            {
                case "TextBlockTypologyIndex":
                    if (ListViewTypology.Visibility == Visibility.Collapsed)
                    {
                        ShowListBox(ListViewTypology);
                    }
                    else
                    {
                        TextBlockTypologyIndex.Background = new SolidColorBrush(Colors.Transparent);
                        ListViewTypology.Visibility = Visibility.Collapsed;
                        // 22 is the strip height that ShowListBox and the vertical stage start
                        // from, so the next opening begins at the same size.
                        ListViewTypology.MaxHeight = 22;
                    }
                    break;
                case "TextBlockProductFamily":
                    if (ListViewFamily.Visibility == Visibility.Collapsed)
                    {
                        ShowListBox(ListViewFamily);
                    }
                    else
                    {
                        TextBlockProductFamily.Background = new SolidColorBrush(Colors.Transparent);
                        ListViewFamily.Visibility = Visibility.Collapsed;
                        ListViewFamily.MaxHeight = 22;
                    }
                    break;
                case "TextBlockMountingLocation":
                    if (ListViewMountingLocation.Visibility == Visibility.Collapsed)
                    {
                        ShowListBox(ListViewMountingLocation);
                    }
                    else
                    {
                        TextBlockMountingLocation.Background = new SolidColorBrush(Colors.Transparent);
                        ListViewMountingLocation.Visibility = Visibility.Collapsed;
                        ListViewMountingLocation.MaxHeight = 22;
                    }
                    break;
                case "TextBlockMountingType":
                    if (ListViewMountingType.Visibility == Visibility.Collapsed)
                    {
                        ShowListBox(ListViewMountingType);
                    }
                    else
                    {
                        TextBlockMountingType.Background = new SolidColorBrush(Colors.Transparent);
                        ListViewMountingType.Visibility = Visibility.Collapsed;
                        ListViewMountingType.MaxHeight = 22;
                    }
                    break;
                case "TextBlockLightDistribution":
                    if (ListViewLightDistribution.Visibility == Visibility.Collapsed)
                    {
                        ShowListBox(ListViewLightDistribution);
                    }
                    else
                    {
                        TextBlockLightDistribution.Background = new SolidColorBrush(Colors.Transparent);
                        ListViewLightDistribution.Visibility = Visibility.Collapsed;
                        ListViewLightDistribution.MaxHeight = 22;
                    }
                    break;
                case "TextBlockLampType":
                    if (ListViewLampType.Visibility == Visibility.Collapsed)
                    {
                        ShowListBox(ListViewLampType);
                    }
                    else
                    {
                        TextBlockLampType.Background = new SolidColorBrush(Colors.Transparent);
                        ListViewLampType.Visibility = Visibility.Collapsed;
                        ListViewLampType.MaxHeight = 22;
                    }
                    break;
                case "TextBlockLampWattage":
                    if (ListViewLampWattage.Visibility == Visibility.Collapsed)
                    {
                        ShowListBox(ListViewLampWattage);
                    }
                    else
                    {
                        TextBlockLampWattage.Background = new SolidColorBrush(Colors.Transparent);
                        ListViewLampWattage.Visibility = Visibility.Collapsed;
                        ListViewLampWattage.MaxHeight = 22;
                    }
                    break;
                case "TextBlockLuminousFlux":
                    if (ListViewLuminousFlux.Visibility == Visibility.Collapsed)
                    {
                        ShowListBox(ListViewLuminousFlux);
                    }
                    else
                    {
                        TextBlockLuminousFlux.Background = new SolidColorBrush(Colors.Transparent);
                        ListViewLuminousFlux.Visibility = Visibility.Collapsed;
                        ListViewLuminousFlux.MaxHeight = 22;
                    }
                    break;
                case "TextBlockBeamAngle":
                    if (ListViewBeamAngle.Visibility == Visibility.Collapsed)
                    {
                        ShowListBox(ListViewBeamAngle);
                    }
                    else
                    {
                        TextBlockBeamAngle.Background = new SolidColorBrush(Colors.Transparent);
                        ListViewBeamAngle.Visibility = Visibility.Collapsed;
                        ListViewBeamAngle.MaxHeight = 22;
                    }
                    break;
                case "TextBlockDimension":
                    if (ListViewDimension.Visibility == Visibility.Collapsed)
                    {
                        ShowListBox(ListViewDimension);
                    }
                    else
                    {
                        TextBlockDimension.Background = new SolidColorBrush(Colors.Transparent);
                        ListViewDimension.Visibility = Visibility.Collapsed;
                        ListViewDimension.MaxHeight = 22;
                    }
                    break;
                case "TextBlockColour":
                    if (ListViewColour.Visibility == Visibility.Collapsed)
                    {
                        ShowListBox(ListViewColour);
                    }
                    else
                    {
                        TextBlockColour.Background = new SolidColorBrush(Colors.Transparent);
                        ListViewColour.Visibility = Visibility.Collapsed;
                        ListViewColour.MaxHeight = 22;
                    }
                    break;
            }
        }

        /// <summary>
        /// Makes all eleven headers transparent, then gives only the passed header a dark grey
        /// background (ARGB 255, 40, 40, 40). Passing null just clears every highlight, which is
        /// how HideOpenListBox and ChangeSearchCriteria use it.
        /// </summary>
        private void SetTextBlockBackground(TextBlock textBlock)
        {
            var background = new SolidColorBrush(Color.FromArgb(255, 40, 40, 40));

            TextBlockTypologyIndex.Background      = new SolidColorBrush(Colors.Transparent);
            TextBlockProductFamily.Background      = new SolidColorBrush(Colors.Transparent);
            TextBlockMountingLocation.Background   = new SolidColorBrush(Colors.Transparent);
            TextBlockMountingType.Background       = new SolidColorBrush(Colors.Transparent);
            TextBlockLightDistribution.Background  = new SolidColorBrush(Colors.Transparent);
            TextBlockLampType.Background           = new SolidColorBrush(Colors.Transparent);
            TextBlockLampWattage.Background        = new SolidColorBrush(Colors.Transparent);
            TextBlockLuminousFlux.Background       = new SolidColorBrush(Colors.Transparent);
            TextBlockBeamAngle.Background          = new SolidColorBrush(Colors.Transparent);
            TextBlockDimension.Background          = new SolidColorBrush(Colors.Transparent);
            TextBlockColour.Background             = new SolidColorBrush(Colors.Transparent);

            if (textBlock != null)
                textBlock.Background                            = background;
        }

        /// <summary>
        /// Clears all header highlights and collapses the list last opened by ShowListBox.
        /// _openedListBox keeps its reference, and MaxHeight is left as it is.
        /// </summary>
        public void HideOpenListBox()
        {
            SetTextBlockBackground(null);
            if (_openedListBox != null)
                _openedListBox.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// First stage of opening: Width grows from 1 to the column's ActualWidth over 150 ms while
        /// MaxHeight is held at 22, and completion hands over to StretchListBoxVertical. For
        /// example, a 300 px column widens the list from 1 to 300 px before the height stage
        /// begins.
        /// </summary>
        private void ShowListBox(ListBox listBox)
        {
            if (listBox == null)
                return;

            // Detaching the previous run's handlers keeps an animation superseded by this call
            // from starting the next stage on the new list out of order.
            if (_aniHorizontalStretch != null)
                _aniHorizontalStretch.Completed -= StretchListBoxVertical;
            if (_aniVerticalStretch != null)
                _aniVerticalStretch.Completed -= EndVerticalAnimation;
            if (_openedListBox != null)
                _openedListBox.Visibility = Visibility.Collapsed;

            _openedListBox = listBox;
            // BeginAnimation with null removes any MaxHeight animation still applied, so the
            // locally assigned MaxHeight takes effect instead of an animated value.
            _openedListBox.BeginAnimation(MaxHeightProperty, null);
            _openedListBox.Visibility    = Visibility.Visible;



            // ActualWidth is read at call time, so the target follows the current layout of the
            // column.
            _aniHorizontalStretch = new DoubleAnimation(1, ColumnDefSearchItems.ActualWidth, new Duration(new TimeSpan(0, 0, 0, 0, 150)));
            _aniHorizontalStretch.Completed += StretchListBoxVertical;
            _openedListBox.BeginAnimation(WidthProperty,        _aniHorizontalStretch);
            _openedListBox.BeginAnimation(MaxHeightProperty,    null);
            // The collapsed strip height of 22 is also the From value of the vertical stage, so
            // the height grows from where the width stage left it.
            _openedListBox.MaxHeight = 22;
        }

        /// <summary>
        /// Second stage, run when the width animation completes: MaxHeight grows from 22 to this
        /// control's ActualHeight over 150 ms. Items.Refresh regenerates the list's view of its
        /// items before it grows.
        /// </summary>
        private void StretchListBoxVertical(object sender, EventArgs e)
        {
            if (_openedListBox == null)
                return;

            _aniVerticalStretch = new DoubleAnimation(22, ActualHeight, new Duration(new TimeSpan(0, 0, 0, 0, 150)));
            _aniVerticalStretch.Completed += EndVerticalAnimation;
            _openedListBox.Items.Refresh();
            _openedListBox.BeginAnimation(MaxHeightProperty, _aniVerticalStretch);
        }

        /// <summary>
        /// Final stage: clearing the animation lets local values apply again. Setting Height to 0
        /// and then NaN (Auto) makes the list size to its content, and MaxHeight then caps it at
        /// the panel's ActualHeight. It reads _openedListBox without a check, which ShowListBox
        /// sets before attaching any handler that leads here.
        /// </summary>
        private void EndVerticalAnimation(object sender, EventArgs e)
        {
            _openedListBox.BeginAnimation(MaxHeightProperty, null);
            _openedListBox.MaxHeight = 0;
            _openedListBox.Height    = 0;
            _openedListBox.Height    = double.NaN;
            _openedListBox.MaxHeight = ActualHeight;
        }

        /// <summary>
        /// The sender is the chosen ListBox or TextBoxArticleNumber, so listeners can tell which
        /// criterion changed.
        /// </summary>
        public event EventHandler CriteriaChanged;
        /// <summary>
        /// Raised by ResetSearchClicked before the selection texts are cleared.
        /// </summary>
        public event EventHandler ResetSearch;

        /// <summary>
        /// Index -1 (no selection) and index 1 are ignored; the selection is set to -1 with the
        /// handler detached, so that reset does not call this method again. Index 0 clears the
        /// criterion, leaving an empty text. Any other index shows the text of SelectedValue, so
        /// choosing index 4 puts that entry's value text into the matching selection TextBlock.
        /// </summary>
        private void ChangeSearchCriteria(object sender, SelectionChangedEventArgs e)
        {
            var listBox = (ListBox) sender;
            if (listBox.SelectedIndex == 1 || listBox.SelectedIndex == -1)
            {
                listBox.SelectionChanged -= ChangeSearchCriteria;
                listBox.SelectedIndex    =  -1;
                listBox.SelectionChanged += ChangeSearchCriteria;
                return;
            }

            // Read before the index check, and replaced with an empty string when index 0 was
            // chosen.
            string result = listBox.SelectedValue.ToString();

            if (listBox.SelectedIndex == 0)
                result = "";

            switch (listBox.Name)
            {
                case "ListViewTypology":
                    TextBlockSelectedTypologyIndex.Text       = result;
                    break;
                case "ListViewFamily":
                    TextBlockSelectedProductFamily.Text       = result;
                    break;
                case "ListViewMountingLocation":
                    TextBlockSelectedMountingLocation.Text    = result;
                    break;
                case "ListViewMountingType":
                    TextBlockSelectedMountingType.Text        = result;
                    break;
                case "ListViewLightDistribution":
                    TextBlockSelectedLightDistribution.Text   = result;
                    break;
                case "ListViewLampType":
                    TextBlockSelectedLampType.Text            = result;
                    break;
                case "ListViewLampWattage":
                    TextBlockSelectedLampWattage.Text         = result;
                    break;
                case "ListViewLuminousFlux":
                    TextBlockSelectedLuminousFlux.Text        = result;
                    break;
                case "ListViewBeamAngle":
                    TextBlockSelectedBeamAngle.Text           = result;
                    break;
                case "ListViewDimension":
                    TextBlockSelectedDimension.Text           = result;
                    break;
                case "ListViewColour":
                    TextBlockSelectedColour.Text              = result;
                    break;
            }

            // Raised after the selection text is updated and before the list is collapsed and its
            // selection cleared.
            CriteriaChanged?.Invoke(listBox, new EventArgs());
            listBox.Visibility             =  Visibility.Collapsed;
            listBox.SelectionChanged       -= ChangeSearchCriteria;
            // Resetting to -1 lets a later pick of the same entry raise SelectionChanged again.
            // The handler is detached so this reset does not call the method again.
            listBox.SelectedIndex          =  -1;
            listBox.SelectionChanged       += ChangeSearchCriteria;

            SetTextBlockBackground(null);
        }

        /// <summary>
        /// Always passes TextBoxArticleNumber as sender, whatever control raised the event.
        /// </summary>
        private void FilterArticleNumber(object sender, TextChangedEventArgs e)
        {
            CriteriaChanged?.Invoke(TextBoxArticleNumber, new EventArgs());
        }

        /// <summary>
        /// ResetSearch is raised first, so its handlers run while the selection texts still show
        /// the old choices. The eleven texts are emptied afterwards, and list selections and
        /// visibility are left as they are.
        /// </summary>
        private void ResetSearchClicked(object sender, MouseButtonEventArgs e)
        {
            ResetSearch?.Invoke(sender, new EventArgs());
            TextBlockSelectedTypologyIndex.Text     = string.Empty;
            TextBlockSelectedProductFamily.Text     = string.Empty;
            TextBlockSelectedMountingLocation.Text  = string.Empty;
            TextBlockSelectedMountingType.Text      = string.Empty;
            TextBlockSelectedLightDistribution.Text = string.Empty;
            TextBlockSelectedLampType.Text          = string.Empty;
            TextBlockSelectedLampWattage.Text       = string.Empty;
            TextBlockSelectedDimension.Text         = string.Empty;
            TextBlockSelectedLuminousFlux.Text      = string.Empty;
            TextBlockSelectedColour.Text            = string.Empty;
            TextBlockSelectedBeamAngle.Text         = string.Empty;
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
