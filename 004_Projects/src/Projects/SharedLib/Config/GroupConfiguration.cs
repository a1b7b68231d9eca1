using System;
using System.Runtime.Serialization;

namespace SharedLib.Configuration
{
    /// <summary>
    /// Repsonsible for preserving group configuration objects.
    /// </summary>
    [Serializable]
    [DataContract]
    public class GroupConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the GroupConfiguration class.
        /// </summary>
        /// <param name="computerGroup">The id of the computer group that this configuartion is assigend to.</param>
        /// <param name="userGroupId">The id of the user group that this configuration is assigned to.</param>
        /// <param name="appProfile">The application profile for this configuraiton.</param>
        /// <param name="secProfile">The security profile forthis configuration.</param>
        /// <param name="disableStorage">Whether personals storage should be disabled for this configuration.</param>
        public GroupConfiguration(int computerGroup, int userGroupId, int appProfile, int secProfile, bool disableStorage)
        {
            // Setters are protected, so after construction only this constructor, a subclass or a
            // serializer can change these values. The parameterless constructor leaves every id at
            // 0. The computerGroup argument is stored as GroupId.
            GroupId = computerGroup;
            UserGroupId = userGroupId;
            AppProfile = appProfile;
            SecurityProfile = secProfile;
            // True means personal storage is disabled for this pairing; false, the default, leaves
            // it on.
            PersonalStorageDisabled = disableStorage;
        }
        /// <summary>
        /// Initializes a new instance of the GroupConfiguraiton class.
        /// </summary>
        public GroupConfiguration()
        {
        }
        /// <summary>
        /// Gets the assigned application profile.
        /// </summary>
        [DataMember]
        public int AppProfile { get; protected set; }

        /// <summary>
        /// Gets the assigned security profile.
        /// </summary>
        [DataMember]
        public int SecurityProfile { get; protected set; }

        /// <summary>
        /// Gets whether personal storage should be allowed.
        /// </summary>
        [DataMember]
        public bool PersonalStorageDisabled { get; protected set; }

        /// <summary>
        /// Gets the id of the computer group this configuration is assigned to.
        /// </summary>
        [DataMember]
        public int GroupId { get; protected set; }

        /// <summary>
        /// Gets the id of the user group this configuraiton is assigned to.
        /// </summary>
        [DataMember]
        public int UserGroupId { get; protected set; }

    }
}
