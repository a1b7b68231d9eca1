/*
 * Holds the filter settings for a log list and the test that applies them. PassFilter checks a Log
 * against the category and type flags, the start date and a text filter, and IsFilterProperty
 * tells which property names belong to that filter. This class creates no items and has no view.
 * Whenever the base class supplies a new collection view, the view is sorted newest first by Time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using System.Windows.Input;
using Welvinex.DAL.Entities;
using SharedLib;
using SharedLib.ViewModels;
using SharedLib.Views;

namespace Manager.ViewModels
{
    [Export]
    public class LogViewModel : ItemsListViewModelBase<Log, IView>
    {
        #region Fields

        private string filter;

        private DateTime displayDate;
        private DateTime selectedDate;
        private DateTime displaySstartDate;
        private DateTime displayEndDate;
        private DateTime? selectedDateEnd;

        private LogCategories logCategory;
        private EventTypes type;

        private int maxRecordsPerPage;

        private Dictionary<int, string> allowedMaxRecords;

        #endregion

        public LogViewModel()
            : base(null)
        {
            // The item source is supplied from outside, and the base class's default collection
            // view is used for it.
            AutoCreateItemSource = false;
            UseDefaultCollectionView = true;
        }

        #region Import Export Members

        public ICommand ViewCommand { get; set; }

        public ICommand ResetCommand { get; set; }


        public IEnumerable<IMenuItemViewModel> Binders { get; set; }



        #endregion

        #region Properties

        public Dictionary<int, string> AllowedMaxRecords
        {
            get { return allowedMaxRecords; }
            set { SetProperty(ref allowedMaxRecords, value); }
        }

        public LogCategories Category
        {
            get { return logCategory; }
            set { SetProperty(ref logCategory, value); }
        }

        public EventTypes Type
        {
            get { return type; }
            set { SetProperty(ref type, value); }
        }

        /// <summary>
        /// The setter validates, so Filter text longer than 25 characters is reported through
        /// validation.
        /// </summary>
        [StringLength(25)]
        public string Filter
        {
            get { return filter; }
            set { SetPropertyAndValidate(ref filter, value); }
        }

        public int MaxRecordsPerPage
        {
            get { return maxRecordsPerPage; }
            set { SetProperty(ref maxRecordsPerPage, value); }
        }

        public DateTime DisplayDate
        {
            get { return displayDate; }
            set { SetProperty(ref displayDate, value); }
        }
        public DateTime DisplayDateStart
        {
            get { return displaySstartDate; }
            set { SetProperty(ref displaySstartDate, value); }
        }
        public DateTime DisplayDateEnd
        {
            get { return displayEndDate; }
            set { SetProperty(ref displayEndDate, value); }
        }
        public DateTime SelectedDate
        {
            get { return selectedDate; }
            set { SetPropertyAndValidate(ref selectedDate, value); }
        }

        public DateTime? SelectedDateEnd
        {
            get { return selectedDateEnd; }
            set { SetPropertyAndValidate(ref selectedDateEnd, value); }
        }

        #endregion

        #region Overrides

        public bool IsFilterProperty(string propertyName)
        {
            // Null or blank names return false; otherwise the result is true for exactly six
            // names: Category, SelectedDate, SelectedDateEnd, MaxRecordsPerPage, Filter and Type.
            if (!string.IsNullOrWhiteSpace(propertyName)
                && (string.Equals(propertyName, PropertyComparer<LogViewModel>.Instance.GetPropertyName(p => p.Category))
                || string.Equals(propertyName, PropertyComparer<LogViewModel>.Instance.GetPropertyName(p => p.SelectedDate))
                || string.Equals(propertyName, PropertyComparer<LogViewModel>.Instance.GetPropertyName(p => p.SelectedDateEnd))
                || string.Equals(propertyName, PropertyComparer<LogViewModel>.Instance.GetPropertyName(p => p.MaxRecordsPerPage))
                || string.Equals(propertyName, PropertyComparer<LogViewModel>.Instance.GetPropertyName(p => p.Filter))
                || string.Equals(propertyName, PropertyComparer<LogViewModel>.Instance.GetPropertyName(p => p.Type))))
            {
                return true;
            }
            return false;
        }

        public bool PassFilter(Log log)
        {
            if (log == null)
            {
                // A null log is an error, not a non-match.
                throw new ArgumentNullException("log");
            }

            // Category and Type are flag sets, and a log passes only when all of its bits are set
            // in the selection. With Category set to flags X and Y, a log of X passes and one of Z
            // fails; a log whose value is 0 always passes.
            if (!Category.HasFlag(log.Category))
            {
                return false;
            }

            if (!Type.HasFlag(log.MessageType))
            {
                return false;
            }

            // SelectedDate is an inclusive lower bound, so a log stamped exactly at SelectedDate
            // passes.
            if (SelectedDate > log.Time)
            {
                return false;
            }

            string filter = this.Filter;
            // Blank text matches everything. Otherwise the message must contain the text, ignoring
            // case, and a null message fails.
            if(!string.IsNullOrWhiteSpace(filter) && (log.Message == null || log.Message.IndexOf(filter, StringComparison.InvariantCultureIgnoreCase) == -1))
                return false;

            return true;
        }

        protected override void OnItemsCollectionViewChanged(ICollectionView previousView, ICollectionView newView)
        {
            base.OnItemsCollectionViewChanged(previousView, newView);
            if (newView != null)
            {
                // DeferRefresh makes the clear and the add produce a single refresh; clearing
                // first stops earlier sort rules from stacking with this one.
                using (newView.DeferRefresh())
                {
                    newView.SortDescriptions.Clear();
                    newView.SortDescriptions.Add(new SortDescription("Time", ListSortDirection.Descending));
                }
            }
        }


        #endregion

    }
}
