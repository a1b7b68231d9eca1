using System;
using System.ComponentModel.DataAnnotations;
using Manager.Services;
using SharedLib;
using SharedLib.ViewModels;

namespace Manager.ViewModels
{
    /// <summary>
    /// Represents the last name search field.
    /// </summary>
    [PropertyMap("LastName")]
    public class LastNameSearchField : SearchField<string>
    {
        /// <summary>
        /// Gets or sets the value of the search field.
        /// </summary>
        [StringLength(45)]
        public override string Value
        {
            get { return this.value; }
            // The validating setter checks the StringLength(45) limit on every assignment. The
            // email, phone and identity fields below follow the same rule.
            set { SetPropertyAndValidate(ref this.value, value); }
        }

        /// <summary>
        /// Provides the display name to be shown next to the value.
        /// </summary>
        public override string DisplayName
        {
            // Returns an upper-case key rather than final text, in the same form as the keys
            // passed to LocUpper elsewhere. The same applies to the other display names in this
            // file.
            get { return "LAST_NAME"; }
        }
    }

    /// <summary>
    /// Represents the Email search field.
    /// </summary>
    [PropertyMap("Email")]
    public class EmailSearchField : SearchField<string>
    {
        /// <summary>
        /// Gets or sets the value of the search field.
        /// </summary>
        [StringLength(45)]
        public override string Value
        {
            get { return this.value; }
            set { SetPropertyAndValidate(ref this.value, value); }
        }

        /// <summary>
        /// Provides the display name to be shown next to the value.
        /// </summary>
        public override string DisplayName
        {
            get { return "EMAIL_ADDRESS"; }
        }
    }

    /// <summary>
    /// Represents the phone number search field.
    /// </summary>
    [PropertyMap("Phone")]
    [PropertyMap("Mobile")]
    public class PhoneSearchField : SearchField<string>
    {
        /// <summary>
        /// Gets or sets the value of the search field.
        /// </summary>
        [StringLength(45)]
        public override string Value
        {
            // PhoneSearchField has two PropertyMap attributes, so this single value is mapped to
            // both Phone and Mobile.
            get { return this.value; }
            set { SetPropertyAndValidate(ref this.value, value); }
        }

        /// <summary>
        /// Provides the display name to be shown next to the value.
        /// </summary>
        public override string DisplayName
        {
            get { return "PHONE_NUMBER"; }
        }
    }

    /// <summary>
    /// Represents the identity search field.
    /// </summary>
    [PropertyMap("Identification")]
    public class IdenitySearchField : SearchField<string>
    {
        /// <summary>
        /// Gets or sets the value of the search field.
        /// </summary>
        [StringLength(45)]
        public override string Value
        {
            get { return this.value; }
            set { SetPropertyAndValidate(ref this.value, value); }
        }

        /// <summary>
        /// Provides the display name to be shown next to the value.
        /// </summary>
        public override string DisplayName
        {
            get { return "IDENTITY"; }
        }
    }

    /// <summary>
    /// Represents the birth date search field.
    /// </summary>
    [PropertyMap("BirthDate")]
    public class BirthDateSearchField : SearchField<DateTime?>
    {
        /// <summary>
        /// Gets or sets the value of the search field.
        /// </summary>
        public override DateTime? Value
        {
            // Value is nullable so the field can be left empty. There is no StringLength limit,
            // since the value is a date.
            get { return this.value; }
            set { SetPropertyAndValidate(ref this.value, value); }
        }

        /// <summary>
        /// Gets the type the value should be.
        /// </summary>
        public override Type ValueType
        {
            // Reports the non-nullable DateTime even though Value is DateTime?. This is the type a
            // supplied value is expected to have.
            get { return typeof(DateTime); }
        }
        /// <summary>
        /// Provides the display name to be shown next to the value.
        /// </summary>
        public override string DisplayName
        {
            get { return "BIRTH_DATE"; }
        }
    }

    /// <summary>
    /// Represents the exact match search field.
    /// </summary>
    public class ExactMatchSearchField : SearchField<bool>
    {
        /// <summary>
        /// Gets or sets the value of the search field.
        /// </summary>
        public override bool Value
        {
            // Unlike the other fields, this has no PropertyMap attribute. The bool defaults to
            // false, so exact matching is off until it is set.
            get { return this.value; }
            set { SetPropertyAndValidate(ref this.value, value); }
        }

        /// <summary>
        /// Provides the display name to be shown next to the value.
        /// </summary>
        public override string DisplayName
        {
            get { return "RETURN_EXACT_MATCHES"; }
        }
    }
}
