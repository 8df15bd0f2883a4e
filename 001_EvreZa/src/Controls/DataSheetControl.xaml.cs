/*
 * Shows a data sheet by binding its own XAML to itself and passing on a child picture view's
 * image-change event. Setting DataSheet notifies bindings through PropertyChanged. Clicks reported
 * by the child picture view are forwarded unchanged through ImageChanged, so outside listeners
 * need only subscribe to this control.
 */
using EvreZa.Properties;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvreZa.Controls
{
    /// <summary>
    /// Interaction logic for DataSheetControl.xaml
    /// </summary>
    public partial class DataSheetControl : UserControl, INotifyPropertyChanged
    {
        #region Members
        private DataSheet _dataSheet;

        #endregion Members

        public DataSheetControl()
        {
            InitializeComponent();
            // Makes the control its own binding source, so bindings in the XAML resolve against
            // this control's properties.
            this.DataContext = this;
            PictureViewOtherProducts.ImageChanged += FilterProducts;
        }

        public DataSheet DataSheet
        {
            get { return this._dataSheet; }
            set
            {
                // Raises the change notification on every assignment, even when the same object is
                // set again.
                this._dataSheet = value;
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("DataSheet"));
            }
        }

        #region Events

        /// <summary>
        /// Indicates that the picture in the datasheet has changed
        /// </summary>
        public event System.Windows.Input.MouseButtonEventHandler ImageChanged;

        /// <summary>
        /// Passes the child's original sender and arguments on unchanged and does nothing when no
        /// handler is attached.
        /// </summary>
        private void FilterProducts(object sender, MouseButtonEventArgs e)
        {
            if (this.ImageChanged != null)
                this.ImageChanged(sender, e);
        }

        #endregion Events

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Raised when a property on this control has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion INotifyPropertyChanged Members
    }
}
