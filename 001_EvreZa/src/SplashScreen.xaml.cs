namespace EvreZa
{
    using System.Windows;

    /// <summary>
    /// SplashScreen Class
    /// </summary>
    public partial class SplashScreen : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SplashScreen" /> class.
        /// </summary>
        public SplashScreen()
        {
            // This loads the XAML that defines the progress bar and the percentage text.
            this.InitializeComponent();
        }
    }
}
