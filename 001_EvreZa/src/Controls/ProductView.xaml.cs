/*
 * Lists catalogue articles and loads their pictures lazily from a database file under the common
 * application data folder. The connection is opened once in the constructor and reused. Scrolling
 * loads pictures for the items in view plus a margin, while virtualization clean-up and Hide clear
 * them again, so pictures are held only for recently visible rows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using EvreZa.Properties;
using Binding = System.Windows.Data.Binding;

namespace EvreZa.Controls
{
    /// <summary>
    /// Interaction logic for ProductView.xaml
    /// </summary>
    public partial class ProductView : UserControl
    {
        #region Members

        private DataBaseRepository _dbHandler;
        private readonly String _dbPath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "DIALux Plugins\\Draderex"), "Catalogue.dxb");

        #endregion Members

        #region Constructors
        public ProductView()
        {
            InitializeComponent();
            ArticleList.ItemsSource = this.Binding;
            this._dbHandler = new DataBaseRepository(this._dbPath, String.Empty, Properties.Resources.SearchTableProfile);
            this._dbHandler.OpenConnection();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The binding for the listview in this user control
        /// </summary>
        public Dictionary<Int32, ArticleItem> Binding { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Clears every item's picture when hiding, so the next scroll fetches them again.
        /// </summary>
        public void Hide()
        {
            this.Visibility = Visibility.Collapsed;

            foreach (var item in this.ArticleList.Items)
            {
                ((KeyValuePair<Int32, ArticleItem>)item).Value.Picture = null;
            }
        }

        public void Show()
        {
            this.Visibility = Visibility.Visible;
        }

        #endregion Methods

        private void ArticleList_CleanUpVirtualizedItem(object sender, System.Windows.Controls.CleanUpVirtualizedItemEventArgs e)
        {
            ((KeyValuePair<Int32, ArticleItem>)(e.Value)).Value.Picture = null;
        }

        private void ArticleList_OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            this.Scroll(e.VerticalOffset, e.ViewportHeight);
        }
        
        /// <summary>
        /// Treats the scroll offset and viewport height as item positions, widens the range by five
        /// on each side and clamps it to the list; for example, offset 20 and height 10 in a
        /// 28-item list load items 15 to 27. Only missing pictures are fetched, then Refresh
        /// redraws the list so the new pictures appear.
        /// </summary>
        private void Scroll(double verticalOffset, double viewportHeight)
        {
            Int32 first = ((int)verticalOffset - 5);
            if (first < 0)
                first = 0;

            Int32 last = (int)(verticalOffset + viewportHeight + 5);
            if (last >= this.ArticleList.Items.Count)
                last = this.ArticleList.Items.Count;

            for (int i = first; i < last; i++)
            {
                var keyValuePair = (KeyValuePair<Int32, ArticleItem>)this.ArticleList.Items[i];
                if (keyValuePair.Value.Picture == null)
                {
                    keyValuePair.Value.Picture = this._dbHandler.GetPicture(keyValuePair.Value.PictureId);
                }
            }
            this.ArticleList.Items.Refresh();
        }
    }
}
