/*
 * Presents one app as a tree leaf. On top of the base's entity fields, it carries developer and
 * publisher names, executable captions and links. The base constructor calls the overridden
 * FromSource, so these extra fields are filled before this constructor turns off modification
 * tracking. AgeRating packs a kind and a value into one integer, which AgeRatingType and
 * AgeRatingValue decode, and setting it notifies both.
 */
using CoreLib;
using Welvinex.DAL.Entities;
using SharedLib;
using SharedLib.ViewModels;
using System.Collections.Generic;
using System.Linq;

namespace Manager.ViewModels
{
    using App = Welvinex.DAL.Entities.App;

    public class AppTreeItemViewModel : AppTreeItemViewModelBase
    {
        private IEnumerable<string> executableNames;
        private IEnumerable<AppLink> links;
        private string publisher;
        private string developer;

        public AppTreeItemViewModel(App app) : base(app)
        {
            this.IsTrackingModifications = false;
            this.IsCategory = false;
        }

        public IEnumerable<string> ExecutableNames 
        {            
            // Never returns null: an empty list is created on first read, which lets the category
            // filter enumerate executable names without a null check.
            get { if (executableNames == null) { executableNames = new List<string>(); } return executableNames; }
            protected set { SetProperty(ref executableNames, value); }
        }

        public IEnumerable<AppLink> AppLinks
        {
            get { return links; }
            set { SetProperty(ref links, value); }
        }

        public string Developer
        {
            get { return developer; }
            set { SetProperty(ref developer, value); }
        }

        public string Publisher
        {
            get { return publisher; }
            set { SetProperty(ref publisher, value); }
        }

        public override int AgeRating
        {
            get => base.AgeRating;
            set 
            {
                base.AgeRating = value;
                RaisePropertyChanged(nameof(AgeRatingType));
                RaisePropertyChanged(nameof(AgeRatingValue));
            }
        }

        public AgeRatingType AgeRatingType 
        {
            get 
            {
                // Positive values are a plain age, and 0 is none. Values -1 to -20 select PEGI.
                // Values -21 to -40 select ESRB, since the fourth test is reached only below -20.
                // Anything below -40 gives None. For example, -25 gives ESRB.
                if (AgeRating > 0)
                    return AgeRatingType.Age;
                else if (AgeRating == 0)
                    return AgeRatingType.None;
                else if ((AgeRating < 0) & (AgeRating >= -20))
                    return AgeRatingType.PEGI;
                else if ((AgeRating < 20) & (AgeRating >= -40))
                    return AgeRatingType.ESRB;
                else
                    return AgeRatingType.None;
            }
        }

        public int AgeRatingValue 
        {
            get
            {
                // For PEGI and ESRB, the stored negative number is cast to that enum and the age
                // is read from its AgeRatingAttribute, falling back to 0 when the member has none.
                // An Age rating of 16 simply returns 16.
                switch (AgeRatingType)
                {
                    case AgeRatingType.None:
                        return 0;
                    case AgeRatingType.Age:
                        return this.AgeRating;
                    case AgeRatingType.ESRB:
                        {
                            var attr = EnumeratorExtension.GetAttributeOfType<AgeRatingAttribute>((ESRB)this.AgeRating);
                            return attr == null ? 0 : (int)attr.Age;
                        }
                    case AgeRatingType.PEGI:
                        {
                            var attr = EnumeratorExtension.GetAttributeOfType<AgeRatingAttribute>((PEGI)this.AgeRating);
                            return attr == null ? 0 : (int)attr.Age;
                        }
                    default:
                        return 0;
                }
            }
        }

        public bool IsCategory
        {
            get;
            set;
        }

        public bool IsAddedAsNew
        {
            get;
            set;
        }

        public override void FromSource(App source)
        {
            base.FromSource(source);
            this.Name = source.Title;
            this.Developer = source.Developer == null ? null : source.Developer.Name;
            this.Publisher = source.Publisher == null ? null : source.Publisher.Name;
            // Select is deferred, so the captions are read from source.AppExes each time
            // ExecutableNames is enumerated, unlike AppLinks, which is copied into a list here.
            this.ExecutableNames = source.AppExes.Select(x => x.Caption);
            this.AppLinks = source.AppLinks.ToList();
        }
    }
}
