using System.Windows;
using System.Windows.Controls;

namespace lrw
{
    /// <summary>
    /// Interaction logic for about.xaml
    /// </summary>
    public partial class about : Window
    {
        public about()
        {
            InitializeComponent();
        }
    }
}
