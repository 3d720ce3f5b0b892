/*
 * Opens the word-reading window for a chosen grade and unit, and also opens the about and
 * audio-cache windows. Each unit button first converts the lclass combo text into a grade key
 * through lclass2num, which stores it in lclasstext. It then passes that key with a fixed unit
 * name to a new Read window, which loads ./res/<grade>_<unit>.json. The field is rewritten on
 * every click, so it only ever holds the grade of the latest click.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static System.Net.Mime.MediaTypeNames;

namespace lrw
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Grade key last produced by lclass2num; the unit handlers read it right after that call.
        /// </summary>
        private string lclasstext;
        public MainWindow()
        {
            InitializeComponent();
        }

        
        /// <summary>
        /// Any text other than the three listed labels, including an empty box, falls back to
        /// "8up", so an unmatched selection opens that grade instead of failing. Example: the
        /// second label gives "8down", and u03 then loads ./res/8down_unit03.json.
        /// </summary>
        private void lclass2num(string lclass_text)
        {
            switch(lclass_text)
            {
                case "八年级上册":
                    lclasstext = "8up";
                    break;
                case "八年级下册":
                    lclasstext = "8down";
                    break;
                case "九年级上册":
                    lclasstext = "9up";
                    break;
                default:
                    lclasstext = "8up";
                    break;
            }
        }
        /// <summary>
        /// Each click builds a new window, so several units can be open side by side; u02 to u12
        /// differ from this handler only in the unit name they pass on.
        /// </summary>
        private void u01(object sender, RoutedEventArgs e)
        {
            lclass2num(lclass.Text);
            Read read_window = new Read(lclasstext, "unit01");
            read_window.Show();
        }

        private void u02(object sender, RoutedEventArgs e)
        {
            lclass2num(lclass.Text);
            Read read_window = new Read(lclasstext, "unit02");
            read_window.Show();
        }

        private void u03(object sender, RoutedEventArgs e)
        {
            lclass2num(lclass.Text);
            Read read_window = new Read(lclasstext, "unit03");
            read_window.Show();
        }

        private void u04(object sender, RoutedEventArgs e)
        {
            lclass2num(lclass.Text);
            Read read_window = new Read(lclasstext, "unit04");
            read_window.Show();
        }

        private void u05(object sender, RoutedEventArgs e)
        {
            lclass2num(lclass.Text);
            Read read_window = new Read(lclasstext, "unit05");
            read_window.Show();
        }

        private void u06(object sender, RoutedEventArgs e)
        {
            lclass2num(lclass.Text);
            Read read_window = new Read(lclasstext, "unit06");
            read_window.Show();
        }

        private void u07(object sender, RoutedEventArgs e)
        {
            lclass2num(lclass.Text);
            Read read_window = new Read(lclasstext, "unit07");
            read_window.Show();
        }

        private void u08(object sender, RoutedEventArgs e)
        {
            lclass2num(lclass.Text);
            Read read_window = new Read(lclasstext, "unit08");
            read_window.Show();
        }

        private void u09(object sender, RoutedEventArgs e)
        {
            lclass2num(lclass.Text);
            Read read_window = new Read(lclasstext, "unit09");
            read_window.Show();
        }

        private void u10(object sender, RoutedEventArgs e)
        {
            lclass2num(lclass.Text);
            Read read_window = new Read(lclasstext, "unit10");
            read_window.Show();
        }

        private void u11(object sender, RoutedEventArgs e)
        {
            lclass2num(lclass.Text);
            Read read_window = new Read(lclasstext, "unit11");
            read_window.Show();
        }
        private void u12(object sender, RoutedEventArgs e)
        {
            lclass2num(lclass.Text);
            Read read_window = new Read(lclasstext, "unit12");
            read_window.Show();
        }

        /// <summary>
        /// Mouse-button handler that only shows a fixed message box.
        /// </summary>
        private void myself(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            MessageBox.Show("C#好玩！！小关爱写wpf程序！！！好玩！！", "来自一个编一半非常开心的小关。");
        }

        /// <summary>
        /// Each click opens another independent about window.
        /// </summary>
        private void about_click(object sender, RoutedEventArgs e)
        {
            about Window = new about();
            Window.Show();
        }

        /// <summary>
        /// Opens the cache window, which picks grade and unit through its own controls rather than
        /// this window's selection.
        /// </summary>
        private void dlra(object sender, RoutedEventArgs e)
        {
            dlreadaudio Window = new dlreadaudio();
            Window.Show();
        }
    }
}
