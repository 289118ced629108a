/*
 * Lets the user enter a design name and passes it, trimmed, to the data context's rename command;
 * the window closes on cancel or once the command accepts the name.
 */
#region Imports

using System;
using System.Windows;
using RaldaZa.ViewModel;

#endregion

namespace RaldaZa.Views.Popups
{
    /// <summary>
    /// Interaktionslogik für RenameDesignPopup.xaml
    /// </summary>
    public partial class RenameDesignPopup : Window
    {
        public RenameDesignPopup()
        {
            InitializeComponent();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnDialogOk_Click(object sender, RoutedEventArgs e)
        {
            // Writing the trimmed text back means CanExecute and Execute both see the same name.
            txtDesignName.Text = txtDesignName.Text.Trim();
            MainViewModel mvm = (MainViewModel)DataContext;
            // A rejected name leaves the window open for correction.
            if (mvm.RenameDesignCommand.CanExecute(txtDesignName.Text))
            {
                mvm.RenameDesignCommand.Execute(txtDesignName.Text);
                Close();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtDesignName.Focus();
            // Selecting the text lets typing replace it at once.
            txtDesignName.SelectAll();
        }
    }
}
