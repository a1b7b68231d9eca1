/*
 * Collects every exported search field into Items and decides in Match whether a user passes them.
 * Match uses only fields that are valid, have a value and are not the exact-match switch; the
 * switch chooses between whole-value and substring comparison. A single such field passes when any
 * of its target properties matches. With several, every field must match, and a field with several
 * target properties needs only one of them to match.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using SharedLib.Plugins;
using SharedLib.ViewModels;

namespace Manager.ViewModels
{
    [Export]
    public class SearchFilterViewModel : ItemsListViewModelBase<ISearchField, NullView>, IPartImportsSatisfiedNotification
    {
        [ImportingConstructor]
        public SearchFilterViewModel()
        {
            // Turns on tracking of the items' property changes, which OnImportsSatisfied attaches
            // once Items is filled.
            base.IsItemsPropertyChangeTracking  = true;
        }

        /// <summary>
        /// Filled once by composition and not recomposed later.
        /// </summary>
        [ImportMany(AllowRecomposition=false)]
        public override IList<ISearchField> Items
        {
            get
            {
                return base.Items;
            }
            set
            {
                base.Items = value;
            }
        }
        public bool Match(UserMemberViewModel model)
        {
            if(model == null)
                return false;

            if (model.IsGuest)
                return false;

            IEnumerable<ISearchField> notExactMatchedProperties = this.Items.Where(x => !(x is ExactMatchSearchField) && x.IsValid && x.HasValue);

            int notExactMatchedPropertyCount = notExactMatchedProperties.Count();
            // With no usable field the method returns false, so an empty search matches nobody.
            if(notExactMatchedPropertyCount == 0)
                return false;

            bool isExactMatch = false;
            ExactMatchSearchField matchType = this.Items.Where(a=> a is ExactMatchSearchField).FirstOrDefault() as ExactMatchSearchField;
            if(matchType != null)
            {
                isExactMatch = matchType.Value;
            }

            bool useAndOperator = notExactMatchedPropertyCount > 1;

            bool isMatch = false;
            foreach(ISearchField searchField in notExactMatchedProperties)
            {
                IEnumerable<string> targetProperties = searchField.TargetProperties;
                bool tMultiple = targetProperties.Count() > 1;
                bool foundMatch = false;
                foreach(string propertyName in targetProperties)
                {
                    object modelProperty = model.GetPropertyValue<object>(propertyName);
                    
                    bool publishCondition = false;
                    if(isExactMatch)
                    {
                        // Comparison uses the ToString values and ignores case. Exact mode needs
                        // the whole text to be equal, while otherwise containment is enough, so
                        // "ann" matches "Joanna" only in non-exact mode.
                        publishCondition = modelProperty != null && modelProperty.ToString().Equals(searchField.Value.ToString(), System.StringComparison.InvariantCultureIgnoreCase);
                    }
                    else
                    {
                        publishCondition = (modelProperty != null && modelProperty.ToString().IndexOf(searchField.Value.ToString(), System.StringComparison.InvariantCultureIgnoreCase) >= 0);
                    }

                    // With a single usable field, the first matching property decides at once.
                    if(!useAndOperator && publishCondition)
                    {
                        return true;
                    }
                    else if(!publishCondition && !tMultiple)
                    {
                        // isMatch set to true marks a failed field and leads to a false result.
                        // For example, with UserName "jo" and FirstName "bob" against a user named
                        // john with first name Anna, the first field passes, the second fails
                        // here, and Match returns false.
                        isMatch = true;
                        break;
                    }
                    else if(publishCondition && tMultiple)
                    {
                        foundMatch = true;
                    }
                }
                if(tMultiple && !foundMatch)
                {
                    isMatch = true;
                }
                if(isMatch)
                    break;
            }
            if(isMatch)
                return false;
            
            return true;
        }

        #region IPartImportsSatisfiedNotification Members

        public void OnImportsSatisfied()
        {
            base.AttachINotifyPropertyChange();
        }
        #endregion
    }
}
