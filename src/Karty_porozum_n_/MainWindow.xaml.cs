/*
 * Drives the main window: a frame named framemain hosts the pages, and three overlay panels
 * (oaplikaci, napoveda, cardselect) are shown and hidden with storyboards from App.animatefade.
 * Showing a panel makes it Visible at once and starts the fade. Hiding starts the fade and sets
 * Collapsed only in the storyboard's Completed handler, so each Visibility check also tracks the
 * panel's state. When the frame shows a LibraryPage, its showcards event opens the card choice,
 * which sets App.cards and navigates to losovani.xaml. The info and card classes pass their images
 * through XmlSerializer as byte arrays, converted by ByteImageConverter.
 */
using Ionic.Zip;
using System;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Karty_porozumění
{
    /// <summary>
    /// Interakční logika pro MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        
        /// <summary>
        /// Going to the library closes all three overlays; each hide call does nothing for a panel
        /// that is not Visible.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            framemain.NavigationService.Navigate(new Uri("LibraryPage.xaml", UriKind.Relative));
            hide_oapp();
            hide_napo();
            hide_cardsel();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            nadpis_about.Text = "Knihovna harmonie v" + assembly.GetName().Version.ToString();
            }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the link's URI with Process.Start, outside the application.
            System.Diagnostics.Process.Start(e.Uri.ToString());
        }

        /// <summary>
        /// Toggles the about panel and always closes the help panel, so the two are not left open
        /// together; Button_Click_3 does the mirror image.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            if (oaplikaci.Visibility == System.Windows.Visibility.Collapsed)
            {
                show_oapp();
            }
            else
            {
                hide_oapp();
            }
            hide_napo();
        }

        /// <summary>
        /// Only a Visible panel is faded out, and it stays Visible until the storyboard completes
        /// and oapp_Completed collapses it.
        /// </summary>
        private void hide_oapp()
        {
            if (oaplikaci.Visibility == System.Windows.Visibility.Visible)
            {
                var sb = App.animatefade(oaplikaci, 0, 1);
                sb.Completed += oapp_Completed;
                sb.Begin();
            }
        }

        private void show_oapp()
        {
            if (oaplikaci.Visibility == System.Windows.Visibility.Collapsed)
            {
                // The panel is made Visible before Begin so that the fade is seen; a Collapsed
                // element would not be drawn.
                var sb = App.animatefade(oaplikaci, 1, 0);
                oaplikaci.Visibility = System.Windows.Visibility.Visible;
                sb.Begin();
            }
        }

        void oapp_Completed(object sender, EventArgs e)
        {
            oaplikaci.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void hide_napo()
        {
            if (napoveda.Visibility == System.Windows.Visibility.Visible)
            {
                var sb = App.animatefade(napoveda, 0, 1);
                sb.Completed += napo_Completed;
                sb.Begin();
            }
        }

        private void show_napo()
        {
            if (napoveda.Visibility == System.Windows.Visibility.Collapsed)
            {
                var sb = App.animatefade(napoveda, 1, 0);
                napoveda.Visibility = System.Windows.Visibility.Visible;
                sb.Begin();
            }
        }

        void napo_Completed(object sender, EventArgs e)
        {
            napoveda.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            if (napoveda.Visibility == System.Windows.Visibility.Collapsed)
            {
                show_napo();
            }
            else
            {
                hide_napo();
            }
            hide_oapp();
        }

        /// <summary>
        /// Collapses the panel without a fade, and sets App.cards before navigating to
        /// losovani.xaml; card3_Click does the same with 3.
        /// </summary>
        private void card1_Click(object sender, RoutedEventArgs e)
        {
            cardselect.Visibility = System.Windows.Visibility.Collapsed;
            App.cards = 1;
            framemain.NavigationService.Navigate(new Uri("losovani.xaml", UriKind.Relative));
        }

        private void card3_Click(object sender, RoutedEventArgs e)
        {
            cardselect.Visibility = System.Windows.Visibility.Collapsed;
            App.cards = 3;
            framemain.NavigationService.Navigate(new Uri("losovani.xaml", UriKind.Relative));
        }

        void cardsel_Completed(object sender, EventArgs e)
        {
            cardselect.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Only a Yes answer deletes the file at App.balicky[App.indexbalicku], hides the card
        /// choice and calls App.reload; any other answer changes nothing.
        /// </summary>
        private void delete_Click(object sender, RoutedEventArgs e)
        {
            var ans = MessageBox.Show("Tímto tlačítkem vymažete celou sadu karet z knihovny." + Environment.NewLine + "Opravdu to chcete udělat?", "Smazat sadu?", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (ans == MessageBoxResult.Yes)
            {
                File.Delete(App.balicky[App.indexbalicku]);
                hide_cardsel();
                App.reload();
            }
        }

        void hide_cardsel()
        {
            if (cardselect.Visibility == System.Windows.Visibility.Visible)
            {
                var sb = App.animatefade(cardselect, 0, 1);
                sb.Completed += cardsel_Completed;
                sb.Begin();
            }
        }

        /// <summary>
        /// Matches on the text of the content's ToString, and subscribes page_showcards to that
        /// LibraryPage's showcards event.
        /// </summary>
        private void framemain_Navigated(object sender, NavigationEventArgs e)
        {
            if (framemain.Content.ToString().Contains("LibraryPage"))
            {
                (framemain.Content as LibraryPage).showcards += page_showcards;
            }
        }

        /// <summary>
        /// Handler for LibraryPage.showcards: starts the fade-in and makes the card-count panel
        /// Visible.
        /// </summary>
        void page_showcards()
        {
            App.animatefade(cardselect, 1, 0).Begin();
            cardselect.Visibility = System.Windows.Visibility.Visible;
        }
    }

    /// <summary>
    /// Set metadata for XML serialization: the BitmapImage properties are skipped and written
    /// instead through byte-array properties under the element names Background and Cover.
    /// </summary>
    public class info
    {
        public string Name { get; set; }
        public int Count { get; set; }
        [XmlIgnore]
        public BitmapImage Background { get; set; }

        [XmlElement("Background")]
        public byte[] BackgroundBuffer
        {
            // Reads the file at UriSource when the image came from a path. Otherwise it copies
            // StreamSource, cast to MemoryStream as ByteToImage creates it. A null image yields
            // null.
            get
            {
                byte[] buffer = null;
                if (Background != null)
                {
                    buffer = Background.UriSource != null ? File.ReadAllBytes(Background.UriSource.OriginalString) : ((MemoryStream)Background.StreamSource).ToArray();
                }
                return buffer;
            }
            set
            {
                // A null value clears the image; any other value is decoded into a new
                // BitmapImage.
                if (value == null)
                {
                    Background = null;
                }
                else
                {
                    Background = ByteImageConverter.ByteToImage(value);
                }
            }
        }

        [XmlIgnore]
        public BitmapImage Cover { get; set; }

        [XmlElement("Cover")]
        public byte[] CoverBuffer
        {
            get
            {
                byte[] buffer = null;
                if (Cover != null)
                {
                    buffer = Cover.UriSource != null ? File.ReadAllBytes(Cover.UriSource.OriginalString) : ((MemoryStream)Cover.StreamSource).ToArray();
                }
                return buffer;
            }
            set
            {
                if (value == null)
                {
                    Cover = null;
                }
                else
                {
                    Cover = ByteImageConverter.ByteToImage(value);
                }
            }
        }
    }

    /// <summary>
    /// One card: its text and an optional image, serialized through a byte-array property in the
    /// same way as the images in info.
    /// </summary>
    public class card
    {
        public string Text { get; set; }
        [XmlIgnore]
        public BitmapImage Image { get; set; }
        [XmlElement("Image")]
        public byte[] ImageBuffer
        {
            get
            {
                byte[] buffer = null;
                if (Image != null)
                {
                    buffer = Image.UriSource != null ? File.ReadAllBytes(Image.UriSource.OriginalString) : ((MemoryStream)Image.StreamSource).ToArray();
                }
                return buffer;
            }
            set
            {
                if (value == null)
                {
                    Image = null;
                }
                else
                {
                    Image = ByteImageConverter.ByteToImage(value);
                }
            }
        }
    }

    public class ByteImageConverter
    {
        /// <summary>
        /// The MemoryStream is left open as StreamSource, so the serialization getters can later
        /// copy it back with ToArray.
        /// </summary>
        public static BitmapImage ByteToImage(byte[] imageData)
        {
            BitmapImage biImg = new BitmapImage();
            MemoryStream ms = new MemoryStream(imageData);
            biImg.BeginInit();
            biImg.StreamSource = ms;
            biImg.EndInit();

            return biImg;
        }
        /// <summary>
        /// Reads up to Length bytes from the stream's current position and disposes the stream with
        /// the BinaryReader. Returns null when there is no stream or it is empty.
        /// </summary>
        public static byte[] ImageToByte(BitmapImage imageSource)
        {
            Stream stream = imageSource.StreamSource;
            Byte[] buffer = null;
            if (stream != null && stream.Length > 0)
            {
                using (BinaryReader br = new BinaryReader(stream))
                {
                    buffer = br.ReadBytes((Int32)stream.Length);
                }
            }
            return buffer;
        }
    }
}
