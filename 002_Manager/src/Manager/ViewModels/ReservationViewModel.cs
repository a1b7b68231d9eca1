/*
 * Editable copy of a reservation. FromSource copies fields from a ReservationDetailsViewModel and
 * rebuilds the host and user lists with names looked up in the locators. It also hands the user
 * collection to ReservationUsers, so additions made there land in Users. ToSource writes the edits
 * back into that same source object and returns it. When UserId changes outside loading, the
 * contact phone and email are filled from the chosen member.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using SharedLib;
using SharedLib.ViewModels;

namespace Manager.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ReservationViewModel : ReservationDetailsViewModel, ISourceConverter<ReservationDetailsViewModel>
    {
        /// <summary>
        /// Holds the object passed to FromSource; ToSource writes into it, so calling ToSource
        /// first throws a NullReferenceException.
        /// </summary>
        public ReservationDetailsViewModel Source{ get; set; }
        /// <summary>
        /// Nothing in this class sets Loading; callers set it to stop a UserId change from
        /// overwriting the contact fields.
        /// </summary>
        public bool Loading { get; set; }

        [Import]
        public IViewModelLocatorList<UserMemberViewModel> UserMemberLocator { get; set; }

        [Import]
        private IHostViewModelLocator HostLocator { get; set; }

        [Import(RequiredCreationPolicy = CreationPolicy.NonShared)]
        public ReservationUsersViewModel ReservationUsers { get; protected set; }


        public void FromSource(ReservationDetailsViewModel source)
        {
            Source = source ?? throw new System.ArgumentNullException(nameof(source));

            Id = source.Id;
            UserId = source.UserId;
            Username = source.Username;
            Date = source.Date;
            Duration = source.Duration;
            // Contact fields are copied after UserId, so the source's values replace any that the
            // UserId change filled in.
            ContactPhone = source.ContactPhone;
            ContactEmail = source.ContactEmail;
            Note = source.Note;
            Pin = source.Pin;
            Status = source.Status;
            
            // Number and Name come from the host locator by Id and fall back to default values for
            // an unknown host; the list is ordered by Number.
            Hosts  = source.Hosts.Select(a => new HostItemViewModel { Id = a.Id,Number = HostLocator.EnumerableSource.Where(host => host.Id == a.Id).Select(host => host.Number).FirstOrDefault(), Name = HostLocator.EnumerableSource.Where(host => host.Id == a.Id).Select(host => host.Name).FirstOrDefault() }).OrderBy(a => a.Number).ToList();
            // Names come from the member locator, so a user it lacks gets a null name; group names
            // are kept from the source.
            Users = new ObservableCollection<UserItemViewModel>(source.Users.Select(a  => new UserItemViewModel { Id = a.Id, Name = UserMemberLocator.ListSource.Where(user => user.Id == a.Id).Select(user => user.UserName).FirstOrDefault(), UserGroupName = a.UserGroupName}).OrderBy(a => a.Name).ToList());

            // Same instance, not a copy: adds and removes in ReservationUsers change Users, and
            // ToSource writes them back.
            ReservationUsers.Items = Users;
        }

        public ReservationDetailsViewModel ToSource()
        {
            Source.Id = Id;
            Source.UserId = UserId;
            Source.Username = Username;
            Source.Date = Date;
            Source.Duration = Duration;
            Source.ContactPhone = ContactPhone;
            Source.ContactEmail = ContactEmail;
            Source.Note = Note;
            Source.Pin = Pin;
            Source.Status = Status;
            // New host and user objects are built, so Source shares no list items with this model,
            // and names are refreshed from the locators.
            Source.Hosts = Hosts.Select(a => new HostItemViewModel { Id = a.Id, Number = HostLocator.EnumerableSource.Where(host => host.Id == a.Id).Select(host => host.Number).FirstOrDefault(), Name = HostLocator.EnumerableSource.Where(host => host.Id == a.Id).Select(host => host.Name).FirstOrDefault() }).OrderBy(a => a.Number).ToList();
            Source.Users = new ObservableCollection<UserItemViewModel>(Users.Select(a => new UserItemViewModel { Id = a.Id, Name = UserMemberLocator.ListSource.Where(user => user.Id == a.Id).Select(user => user.UserName).FirstOrDefault(), UserGroupName = a.UserGroupName }).OrderBy(a => a.Name) .ToList());

            return Source;
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgsEx args)
        {
            base.OnPropertyChanged(sender, args);

            if (!Loading)
            {
                if (args.PropertyName == nameof(UserId))
                {
                    UserMemberViewModel user = UserMemberLocator.ListSource.Where(a => a.Id == UserId).FirstOrDefault();

                    if (user != null)
                    {
                        // Mobile wins when set; for example, an empty Mobile with a non-empty
                        // Phone gives the phone number.
                        ContactPhone = string.IsNullOrEmpty(user.Mobile) ? user.Phone : user.Mobile;
                        ContactEmail = user.Email;
                    }
                    else
                    {
                        // A UserId that matches no member clears both contact fields.
                        ContactPhone = string.Empty;
                        ContactEmail = string.Empty;
                    }
                }
            }
        }
    }
}
