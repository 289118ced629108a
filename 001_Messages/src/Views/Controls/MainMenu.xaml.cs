/*
 * Handles the main menu's clicks and events by sending each one to a command on the MainViewModel
 * taken from the DataContext, to a modal popup, or to a messenger broadcast. Every popup gets the
 * same setup: it is kept off the taskbar, owned by the main window and centred on it. ShowDialog
 * blocks the handler until the popup closes. Quit saves through the view model's commands before
 * shutting the application down, and loading the menu asks the view model for the last design
 * name.
 */
#region Using Directives

using RaldaZa.Messages;
using RaldaZa.ViewModel;
using RaldaZa.Views.Popups;

using GalaSoft.MvvmLight.Messaging;

using System.Windows;
using System.Windows.Controls;

#endregion

namespace RaldaZa.Views.Controls
{
    public partial class MainMenu : UserControl
    {
        #region Constructors

        public MainMenu()
        {
            this.InitializeComponent();
        }

        #endregion Constructors

        #region Events handling

        /// <summary>
        /// Sets the view model's DefaultDesignName before the popup is created, so the name is
        /// already there when the dialog opens. The direct cast throws if the DataContext is some
        /// other type, and a null DataContext fails when it is dereferenced.
        /// </summary>
        private void NewDesign_Click(object sender, RoutedEventArgs e)
        {
            var mainVM = (MainViewModel)this.DataContext;

            // Generates the next valid default DesignName//
            mainVM.DefaultDesignName = mainVM.GenerateNextDefaultDesignName();

            var dialog = new NewDesignPopup(isOpenedForTheFirstTime: false, null)
            {
                ShowInTaskbar = false,
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            dialog.ShowDialog();
        }

        private void RenameDesign_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new RenameDesignPopup()
            {
                ShowInTaskbar = false,
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            dialog.ShowDialog();
        }

        /// <summary>
        /// Opening a design only refreshes the view model's design list; no dialog is shown here.
        /// </summary>
        private void OpenDesign_Click(object sender, RoutedEventArgs e)
        {
            var mainVM = (MainViewModel)this.DataContext;
            mainVM.RefreshDesignListCommand.Execute(null);
        }

        private void About_Click(object sender, RoutedEventArgs e)
        {
           var dialog = new AboutPopup()
            {
                ShowInTaskbar = false,
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            dialog.ShowDialog();
        }

        /// <summary>
        /// Quit is the only handler that checks for a null DataContext. In that case both saves are
        /// skipped but the application still shuts down.
        /// </summary>
        private void Quit_Click(object sender, RoutedEventArgs e)
        {
            var mainVM = (MainViewModel)this.DataContext;

            if (mainVM != null)
            {
                // Each save runs only if its command allows it. The design is saved before the
                // last design name, and a refused command is skipped without stopping the quit.
                if (mainVM.SaveDesignCommand.CanExecute(null))
                {
                    ((MainViewModel)this.DataContext).SaveDesignCommand.Execute(null);
                }

                if (mainVM.SaveLastDesignNameCommand.CanExecute(null))
                {
                    ((MainViewModel)this.DataContext).SaveLastDesignNameCommand.Execute(null);
                }
            }

            // Reached on every path, whether or not either save ran.
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Runs each time the Edit submenu opens, so its items are rebuilt from the view model's
        /// current state.
        /// </summary>
        private void EditMenuItem_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            var mainVM = (MainViewModel)this.DataContext;
            mainVM.RefreshEditMenuCommand.Execute(null);
        }

        private void PreferencesSettingsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new PreferencesSettingsPopup()
            {
                ShowInTaskbar = false,
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            dialog.ShowDialog();
        }

        private void ExportSpecifications_Click(object sender, RoutedEventArgs e)
        {
            // The message is broadcast through the default messenger. Whatever registered for
            // ExportSpecificationsMessage does the export, and if nothing is registered the send
            // has no effect.
            Messenger.Default.Send(new ExportSpecificationsMessage());
        }

        /// <summary>
        /// Runs when the menu loads and asks the view model for the last design name.
        /// </summary>
        private void Menu_Loaded(object sender, RoutedEventArgs e)
        {
            var mainVM = (MainViewModel)this.DataContext;
            mainVM.GetLastDesignNameCommand.Execute(null);
        }

        #endregion Events handling
    }
}
