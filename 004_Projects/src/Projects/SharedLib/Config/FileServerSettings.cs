using System;

namespace SharedLib.Configuration
{
    /// <summary>
    /// Models the file server settings which are used to transfer files between the VDI Server and the session user's virtual desktop
    /// </summary>
    [Serializable]
    public class FileServerSettings : PropertyChangedNotificator
    {
        /// <summary>
        /// Neither value is checked, so null and empty are stored as given. Each set raises
        /// PropertyChanged even when the value is unchanged.
        /// </summary>
        private string mstrUsername;
        private string mstrPassword;


        /// <summary>
        /// Gets or sets the Username used to access the file server
        /// </summary>
        public string Username
        {
            get { return mstrUsername; }
            set
            {
                mstrUsername = value;
                RaisePropertyChanged("Username");
            }
        }

        /// <summary>
        /// Gets or sets the password used to access the file server
        /// </summary>
        public string Password
        {
            get { return mstrPassword; }
            set
            {
                mstrPassword = value;
                RaisePropertyChanged("Password");
            }
        }

    }
}
