/*
 * Holds a group of items for display and relays image clicks. GroupItems stores a list copy of any
 * sequence assigned to it and raises PropertyChanged so bindings reload. Hide and Show switch
 * Visibility, and ClickOnImage passes its original sender and mouse arguments on as ImageChanged.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvreZa.Controls
{
    /// <summary>
    /// Interaction logic for PictureView.xaml
    /// </summary>
    public partial class PictureView : UserControl, INotifyPropertyChanged
    {
        private List<object> _items;

        public IEnumerable<object> GroupItems
        {
            get => _items;
            // ToList copies the sequence, so later changes to the caller's source are not seen
            // here. A null value throws ArgumentNullException.
            set
            {
                _items = value.ToList();
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("GroupItems"));
            }
        }

        public PictureView()
        {
            InitializeComponent();
            _items = new List<object>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void Hide()
        {
            Visibility = Visibility.Collapsed;
        }

        public void Show()
        {
            Visibility = Visibility.Visible;
        }

        public event MouseButtonEventHandler ImageChanged;
        private void ClickOnImage(object sender, MouseButtonEventArgs e)
        {
            ImageChanged?.Invoke(sender, e);
        }
    }
}
