using System;
using System.IO;
using System.Windows;

namespace RaldaZa.Views.Popups
{
    /// <summary>
    /// The help window (one at a time): shows a help page of the folder beside the program.
    /// </summary>
    public partial class HelpControl : Window
    {
        private static HelpControl instance;

        private HelpControl()
        {
            InitializeComponent();
            this.Closed += (sender, e) => instance = null;
        }

        /// <summary>
        /// The open help window, or a new one.
        /// </summary>
        public static HelpControl GetInstance()
        {
            return instance ?? (instance = new HelpControl());
        }

        /// <summary>
        /// Shows the help page at this path, relative to the program's folder.
        /// </summary>
        public void ApplyUrl(string relativeUrl)
        {
            string page = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, relativeUrl ?? string.Empty);
            if (File.Exists(page))
            {
                this.HelpWebBrowser.Navigate(new Uri(page));
            }
            else
            {
                this.HelpWebBrowser.NavigateToString("<html><body><p>No help page " + System.Net.WebUtility.HtmlEncode(relativeUrl) + ".</p></body></html>");
            }
        }
    }
}
