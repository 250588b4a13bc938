/*
 * Draws random cards from the package chosen in App.indexbalicku. A worker thread picks App.cards
 * distinct card numbers and extracts their XML entries from the archive. Back on the UI thread, it
 * deserializes them, deletes the temporary files and calls sb1_Completed, which builds one image
 * per card and flips each one in. Clicking a card that has text opens a fading overlay showing
 * that text, converted from HTML to RTF. The one flag keeps later animation completions from
 * generating the cards again.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Input;
using Ionic.Zip;
using System.Linq;
using System.Threading;
using System.Text;

namespace Karty_porozumění
{
    /// <summary>
    /// Interakční logika pro losovani.xaml
    /// </summary>
    public partial class losovani : Page
    {
        private MarkupConverter.IMarkupConverter markupConverter;

        /// <summary>
        /// An Image that also carries the card text, so the click handler can read it from the
        /// sender.
        /// </summary>
        class cardobj:Image
        {
            public string Text { get; set; }
        }
        /// <summary>
        /// Captured when the page is created, so later changes to App.indexbalicku don't affect this
        /// page.
        /// </summary>
        int index = App.indexbalicku;
        List<card> cards = new List<card>();

        public losovani()
        {
            InitializeComponent();
            markupConverter = new MarkupConverter.MarkupConverter();
        }


        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            newlosovani();
        }

        void newlosovani()
        {
            // The button stays hidden until the cards are shown, so a second draw can't start
            // while one is loading.
            novy.Visibility = Visibility.Collapsed;
            wood.Visibility = Visibility.Visible;
            one = true;
            cards.Clear();
            dataitems.Children.Clear();
            Thread thr = new Thread(LoadPackage);
            thr.Start();
        }

        private void LoadPackage()
        {
            info informace = App.balickyinfo[index];
            Random r = new Random();
            List<int> rndi = new List<int>();
            // Rejection sampling: a number already drawn is discarded and drawn again. rndi
            // therefore ends with App.cards distinct values in 0..Count-1, for example 3 values
            // out of 0..9.
            while(rndi.Count!=App.cards)
            {
                int vysledek = r.Next(0, informace.Count);
                if (!rndi.Contains(vysledek))
                {
                    rndi.Add(vysledek);
                }
            }
            using (ZipFile zip = new ZipFile(App.balicky[index]))
            {
                zip.Password = "<package-password>";
                foreach (int i in rndi)
                {
                    // Each card is stored as an entry named by its number, for example 4.xml, and
                    // is extracted into App.dir.
                    zip.ExtractSelectedEntries("name = "+i+".xml", "", App.dir);
                }
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                foreach (int i in rndi)
                {
                    card car = SerializeHelper.DeserializeXML<card>(File.ReadAllText(App.dir + i + ".xml"));
                    cards.Add(car);
                    File.Delete(App.dir + i + ".xml");
                }
                back.ImageSource = informace.Background;
                wood.Visibility = Visibility.Collapsed;
                wood.Background = null;
                // Called directly to build the cards now; one is still true at this point, so
                // generate runs.
                sb1_Completed(null, null);

            });
        }

        private void img_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
                rotationout((Image)sender);

        }

        void generate()
        {
            int i = 0; 
            foreach (card s in cards)
            {
                cardobj img = new cardobj()
                {
                    Text = s.Text,
                    Source=s.Image,
                    Margin=new Thickness(30),
                    Effect = new DropShadowEffect
                    {
                        ShadowDepth = 25,
                        Color = Colors.Black,
                        Direction = 315,
                        Opacity = 0.8,
                        BlurRadius = 10
                    }
                };
                img.RenderTransformOrigin = new Point(.5, .5);
                // Only cards whose text has more than one character can be clicked to open the
                // overlay.
                if (img.Text != null && img.Text.Length>1)
                {
                    img.MouseDown += Img_MouseDown;
                }
                // With three cards, each gets its own column (0, 1 and 2); any other count puts
                // every card in column 1.
                if (App.cards == 3)
                {
                    img.SetValue(Grid.ColumnProperty, i);
                    i++;
                }
                else
                {
                    img.SetValue(Grid.ColumnProperty, 1);
                }
                dataitems.Children.Add(img);
                rotationin(img);
                
            }
        }

        private void Img_MouseDown(object sender, MouseButtonEventArgs e)
        {
            
            cardobj img = (cardobj)sender;
           SetRTFText(markupConverter.ConvertHtmlToRtf(img.Text), custom_text);
            
            if (custom.Visibility == Visibility.Collapsed)
            {
                Storyboard story = App.animatefade(custom, 1d, 0d);
                // The overlay is made visible before the fade starts, because an opacity animation
                // on a collapsed element would not be seen.
                custom.Visibility = Visibility.Visible;
                story.Begin();
            }
        }

        public void SetRTFText(string text, RichTextBox TextBox)
        {
            // SelectAll followed by Selection.Load replaces the box's whole current content with
            // the RTF, read from bytes made with Encoding.Default.
            MemoryStream ms = new MemoryStream(Encoding.Default.GetBytes(text));

            TextBox.SelectAll();
            TextBox.Selection.Load(ms, DataFormats.Rtf);
            TextBox.Width = 400;
        }

        private void textBox_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Copy, cut and paste are swallowed, so card text can't be taken out of the box or put
            // into it.
            if ((e.Command == ApplicationCommands.Copy) ||
                (e.Command == ApplicationCommands.Cut) ||
                (e.Command == ApplicationCommands.Paste))
            {
                e.Handled = true;
            }
        }

        public void rotationout(UIElement obj)
        {
            // The ScaleTransform must stay at index 1 of the group, because the animation path
            // below reaches it as Children[1]. Animating ScaleX from 1 to 0 squeezes the card to a
            // vertical line over 200 ms.
            TransformGroup trans = new TransformGroup();
            trans.Children.Add(new RotateTransform() { Angle = 0 });
            trans.Children.Add(new ScaleTransform());
             obj.RenderTransform = trans;
            Storyboard storyboard1 = new Storyboard();
            // Completed also goes to sb1_Completed, which does nothing here because one is already
            // false once the cards exist.
            storyboard1.Completed += sb1_Completed;
            DoubleAnimation da = new DoubleAnimation();
            da.From = 1;
            da.To = 0;
            da.Duration = TimeSpan.FromMilliseconds(200);

            storyboard1.Children.Add(da);
            Storyboard.SetTarget(da, obj);
            Storyboard.SetTargetProperty(da, new PropertyPath("RenderTransform.Children[1].ScaleX"));
            
            
            storyboard1.Begin();
            
        }

        public void rotationin(UIElement obj)
        {
            TransformGroup trans = new TransformGroup();
            trans.Children.Add(new RotateTransform() { Angle = 0 });
            trans.Children.Add(new ScaleTransform());
            obj.RenderTransform = trans;
            Storyboard storyboard1 = new Storyboard();
            storyboard1.Completed += sb1_Completed;
            DoubleAnimation da = new DoubleAnimation();
            // The mirror of rotationout: ScaleX goes from 0 to 1, widening the new card from a
            // line to full size.
            da.From = 0;
            da.To = 1;
            da.Duration = TimeSpan.FromMilliseconds(200);
            
            storyboard1.Children.Add(da);
            Storyboard.SetTarget(da, obj);
            Storyboard.SetTargetProperty(da, new PropertyPath("RenderTransform.Children[1].ScaleX"));


            storyboard1.Begin();

        }
        /// <summary>
        /// True only between the start of a draw and the first sb1_Completed; it stops every later
        /// flip completion from regenerating the cards.
        /// </summary>
        bool one = true;
        private void sb1_Completed(object sender, EventArgs e)
        {
            if (one) { 
            one = false;
            generate();
                novy.Visibility = Visibility.Visible;
            }

           
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            custom.Visibility = Visibility.Collapsed;
            newlosovani();
        }

        private void custom_MouseDown(object sender, MouseButtonEventArgs e)
        {
          if(custom.Visibility==Visibility.Visible)
            {
                // The overlay fades out first and is collapsed only in Sb_Completed, once the fade
                // ends, so it doesn't vanish at once.
                Storyboard story = App.animatefade(custom, 0d, 1d);
                story.Completed += Sb_Completed;
                story.Begin();
                Focus();
            }
        }

        private void Sb_Completed(object sender, EventArgs e)
        {
            custom.Visibility = Visibility.Collapsed;
        }
    }
}
