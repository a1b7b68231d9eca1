/*
 * Defines two text search fields, each pairing a fixed display string with a PropertyMap property
 * name and a maximum length.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using SharedLib;
using SharedLib.Plugins;
using SharedLib.ViewModels;

namespace Manager.ViewModels
{
    #region Common Search Fields

    [PropertyMap("UserName")]
    public class UserNameSearchField : SearchField<String>
    {
        public override String DisplayName { get { return "USERNAME"; } }
        /// <summary>
        /// Value is set through SetPropertyAndValidate, so the 25-character limit is checked on
        /// each assignment; SearchFilterViewModel.Match uses only fields whose IsValid is true.
        /// </summary>
        [StringLength(25)]
        public override String Value
        {
            get
            {
                return this.value;
            }
            set
            {
                SetPropertyAndValidate(ref this.value, value);
            }
        }
    }

    [PropertyMap("FirstName")]
    public class FirstNameSearchField : SearchField<String>
    {
        public override String DisplayName { get { return "FIRST_NAME"; } }
        /// <summary>
        /// Same pattern as the user name field, with a 45-character limit.
        /// </summary>
        [StringLength(45)]
        public override String Value
        {
            get
            {
                return this.value;
            }
            set
            {
                SetPropertyAndValidate(ref this.value, value);
            }
        }
    }
    #endregion
}
