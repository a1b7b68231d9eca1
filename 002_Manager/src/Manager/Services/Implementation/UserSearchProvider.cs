/*
 * Supplies user suggestions for a search control by filtering the users exposed by the imported
 * user locator. GetSuggestions sorts users by user name, drops deleted ones, and keeps those whose
 * user name starts with the filter or that pass PassExtendedFilter against the configured extended
 * search fields. Those fields are set only in OnImportsSatisfied, from the configuration service,
 * once MEF has filled the imports. NonGuestSearchProvider excludes every guest and has no separate
 * blank-filter check.
 */
using System;
using System.Collections;
using System.ComponentModel.Composition;
using System.Linq;
using SharedLib.ViewModels;
using Manager.ViewModels;
using Manager.Services;
using System.Diagnostics;

namespace Manager.Services
{
    /// <summary>
    /// An ISuggestionProvider for the UserSearch control / MainView
    /// </summary>
    [Export]
    public class UserSearchProvider : Controls.ISuggestionProvider, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// The user locator
        /// </summary>
        [Import]
        protected IViewModelLocatorList<UserMemberViewModel> UserLocator
        {
            get;
            set;
        }

        /// <summary>
        /// The extra user search fields
        /// </summary>
        public UserSearchFields ExtendedFields
        {
            get;
            protected set;
        }

        /// <summary>
        /// The Configuration service
        /// </summary>
        [Import]
        protected ConfigurationService ConfigurationService
        {
            get;
            set;
        }

        /// <summary>
        /// Filters extended user data (Email, Phone, Mobile, First/Last Name, Attributes)
        /// </summary>
        /// <param name="user">The user</param>
        /// <param name="filter">The filter string</param>
        /// <param name="extendedFields">The extended fields</param>
        /// <returns><c>true</c> if the user passes the filter; otherwise, <c>false</c>.</returns>
        public bool PassExtendedFilter(UserMemberViewModel user,string filter,UserSearchFields extendedFields)
        {
            // A null user never matches.
            if (user == null)
                return false;

            if (string.IsNullOrWhiteSpace(filter) == false)
            {
                if (extendedFields.HasFlag(UserSearchFields.FirstName) && extendedFields.HasFlag(UserSearchFields.LastName))
                {
                    if (string.IsNullOrWhiteSpace(user.FirstName) == false && string.IsNullOrWhiteSpace(user.LastName) == false)
                    {
                        // An empty separator array makes Split break on white space, so "john
                        // smith" yields two parts.
                        var split = filter.Split(new string[] { }, StringSplitOptions.RemoveEmptyEntries);
                        // With exactly two words, a user matches only if both the first name and
                        // the last name start with one of the words. For example, "smi jo" matches
                        // John Smith. Any other two-word filter returns false here and skips the
                        // single-field and attribute checks below.
                        if (split.Count() == 2)
                        {
                            var firstPart = split[0];
                            var secondPart = split[1];

                            if (user.FirstName.StartsWith(firstPart, StringComparison.InvariantCultureIgnoreCase) || user.FirstName.StartsWith(secondPart, StringComparison.InvariantCultureIgnoreCase))
                            {
                                if (user.LastName.StartsWith(firstPart, StringComparison.InvariantCultureIgnoreCase) || user.LastName.StartsWith(secondPart, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    return true;
                                }
                            }
                            return false;
                        }
                    }
                }
                // This point is reached with one word, three or more words, or a missing name. The
                // whole filter is then tried as a prefix of each selected name field.
                if (extendedFields.HasFlag(UserSearchFields.FirstName) && string.IsNullOrEmpty(user.FirstName) == false)
                {
                    if (user.FirstName.StartsWith(filter, StringComparison.InvariantCultureIgnoreCase))
                        return true;
                }

                if (extendedFields.HasFlag(UserSearchFields.LastName) && string.IsNullOrEmpty(user.LastName) == false)
                {
                    if (user.LastName.StartsWith(filter, StringComparison.InvariantCultureIgnoreCase))
                        return true;
                }

                // Phone, mobile and email match anywhere in the value, unlike the prefix match on
                // names. For example, "555" matches "+1 555 0100".
                if (extendedFields.HasFlag(UserSearchFields.Phone) && string.IsNullOrEmpty(user.Phone) == false)
                {
                    if (user.Phone.IndexOf(filter, StringComparison.InvariantCultureIgnoreCase) != -1)
                        return true;
                }

                if (extendedFields.HasFlag(UserSearchFields.Mobile) && string.IsNullOrEmpty(user.Mobile) == false)
                {
                    if (user.Mobile.IndexOf(filter, StringComparison.InvariantCultureIgnoreCase) != -1)
                        return true;
                }

                if (extendedFields.HasFlag(UserSearchFields.Email) && string.IsNullOrEmpty(user.Email) == false)
                {
                    if (user.Email.IndexOf(filter, StringComparison.InvariantCultureIgnoreCase) != -1)
                        return true;
                }

                // Attribute values are searched whatever flags are set, so with no extended fields
                // configured only the user name and the attributes can match.
                if (user.Attributes.Any(attribute => attribute.Value.IndexOf(filter, StringComparison.InvariantCultureIgnoreCase) != -1))
                    return true;

                return false;
            }

            // A null, empty or white-space filter lets every user pass.
            return true;
        }

        /// <summary>
        /// Gets an IEnumerable of suggestions based on a filter string
        /// </summary>
        /// <param name="filter">The filter string (AKA query)</param>
        /// <returns>IEnumerable of matches</returns>
        public virtual IEnumerable GetSuggestions(string filter)
        {
            // A blank filter yields null, not an empty sequence.
            if (string.IsNullOrWhiteSpace(filter))
                return null;

            // The query is deferred, so the locator's source is read when the result is
            // enumerated. Guests are kept only if they are a UserGuestViewModel with IsReserved
            // set. The "as" cast gives null for other guest types, so those guests are dropped.
            return from user in UserLocator.EnumerableSource.OrderBy(USER => USER.UserName)
                   where user.IsDeleted == false
                   where (user.UserName.StartsWith(filter, StringComparison.InvariantCultureIgnoreCase) == true || PassExtendedFilter(user, filter, ExtendedFields))
                   where user.IsGuest == false || (user as UserGuestViewModel)?.IsReserved == true
                   select user;
        }

        #region IPartImportsSatisfiedNotification

        /// <summary>
        /// Called after all MEF imports are exported 
        /// </summary>
        public void OnImportsSatisfied()
        {
            try
            {
                // If the configuration service or its current configuration is null,
                // ExtendedFields falls back to no flags. Any exception is written to the trace
                // instead of failing composition.
                ExtendedFields = ConfigurationService?.Current?.ExtendedUserSearchFields ?? default;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
            }
        }

        #endregion
    }

    /// <summary>
    /// A non guest search provider
    /// </summary>
    [Export]
    public class NonGuestSearchProvider : UserSearchProvider
    {
        /// <summary>
        /// Gets an IEnumerable of suggestions based on a filter string
        /// </summary>
        /// <param name="filter">The filter string (AKA query)</param>
        /// <returns>IEnumerable of matches</returns>
        public override IEnumerable GetSuggestions(string filter)
        {
            // An empty or white-space filter passes PassExtendedFilter, so every non-deleted
            // non-guest user is returned. Reserved guests are excluded here, unlike in the base
            // provider.
            return from user in UserLocator.EnumerableSource.OrderBy(x => x.UserName)
                   where user.IsDeleted == false
                   where user.IsGuest == false
                   where (user.UserName.StartsWith(filter, StringComparison.InvariantCultureIgnoreCase) == true || PassExtendedFilter(user, filter, ExtendedFields))
                   select user;
        }
    }
}
