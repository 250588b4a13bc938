/*
 * Lists the loaded packages from App.balickyinfo and shows a loading indicator until App reports
 * that the scan has finished. Choosing a package stores its index in App.indexbalicku and raises
 * showcards.
 */
using System;
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using Ionic.Zip;
using MarkupConverter;

namespace Karty_porozumění
{
    /// <summary>
    /// Interakční logika pro LibraryPage.xaml
    /// </summary>
    public partial class LibraryPage : Page
    {
        public LibraryPage()

        {
            InitializeComponent();
        }

        public event Action showcards;

        
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            
                dataitems.ItemsSource = App.balickyinfo;
            App.finished += App_finished;
            if(!App.finishedb)
            {
                load.Visibility = Visibility.Visible;
            }
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            App.finished -= App_finished;
        }

        /// <summary>
        /// finished is raised on the loader thread, so the indicator is changed through the UI
        /// dispatcher.
        /// </summary>
        private void App_finished(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                load.Visibility = Visibility.Collapsed;
            });
        }

        private void dataitems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (dataitems.SelectedIndex != -1)
            {
                App.indexbalicku = dataitems.SelectedIndex;
                // Clearing the selection lets the same package be chosen again. The
                // SelectionChanged this triggers carries -1 and is ignored by the check above.
                dataitems.SelectedIndex = -1;
                showcards();
            }
    }
    }
    
}
