using SharedLib.ViewModels;
using System;
using Welvinex.DAL.Entities;
using CoreLib;
using CoreLib.Diagnostics;
using SharedLib;
using System.Windows;
using SkinInterfaces;
using System.Net;
using System.Text;

namespace Manager.ViewModels
{
    /// <summary>
    /// Exposes app links editing tree item
    /// </summary>
    public class AppLinksEditTreeItemViewModel : TreeItemViewModelObservableItemList
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public AppLinksEditTreeItemViewModel()
            : base("Links", false /* From children collection*/, null)
        {
            IsTrackingModifications = true;
        }


        public object CurrentType { get; set; }


        /// <summary>
        /// This is an async void event handler. Every failure inside the try, including a failed
        /// download, is swallowed and no link is added.
        /// </summary>
        public async void OnAppLinksDrop(object sender, DragEventArgs e)
        {
            // Only text drops are handled. Other formats give null and nothing happens.
            string dropUri = e.Data.GetData(DataFormats.StringFormat) as string;

            if (dropUri != null)
            {
                try
                {
                    // Set before the URL check. The early return still passes through finally,
                    // which clears it.
                    IsEnumerating = true;
                    // Check valid url
                    if (!Uri.TryCreate(dropUri, UriKind.Absolute, out Uri uri))
                        return;

                    // Download html code
                    WebClient wc = new WebClient { Encoding = Encoding.UTF8 };
                    // The title match below yields an empty caption when the page has no title
                    // element.
                    string downloadString = await wc.DownloadStringTaskAsync(uri);

                    // Get its title
                    string title = System.Text.RegularExpressions.Regex.Match(downloadString, @"\<title\b[^>]*\>\s*(?<Title>[\s\S]*?)\</title\>", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Groups["Title"].Value;

                    // Create entity
                    AppLinkProxy link = new AppLinkProxy(new AppLink { Url = dropUri, Caption = title });

                    // Add
                    Add(link);

                    // Do not allow editing mode and keep show red backgound
                    link.Validate();
                }
                catch 
                {
                    return;
                }
                finally
                {
                    IsEnumerating = false;
                }
            }
        }

        /// <summary>
        /// Returns a value that indicates whether or not the command OnAddCommand can be executed
        /// </summary>
        /// <param name="parameter">Parameter sent</param>
        /// <returns>True if OnAddCommand can be executed; otherwise, false</returns>
        protected override bool OnCanAddCommand(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Occurs when OnAddCommand is called
        /// </summary>
        /// <param name="parameter">Parameter sent</param>
        protected override void OnAddCommand(object parameter)
        {
            // Create entity
            AppLinkProxy link = new AppLinkProxy(new AppLink());

            // Add
            Add(link);

            // Do not allow editing mode and keep show red backgound
            link.Validate();
        }
    }
}
