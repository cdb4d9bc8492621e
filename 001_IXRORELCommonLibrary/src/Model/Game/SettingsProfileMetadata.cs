using IXROREL.CommonLibrary.Model.Enums;

namespace IXROREL.CommonLibrary.Model.Game
{
    /// <summary>
    /// Holds meta data of settings profiles
    /// </summary>
    public class SettingsProfileMetadata
    {
        /// <summary>
        /// init <see cref="SettingsProfileMetadata"/> class
        /// </summary>
        /// <param name="id">profile id</param>
        /// <param name="type"><see cref="SettingsProfileType"/> type</param>
        /// <param name="name">profile name</param>
        public SettingsProfileMetadata(int id, SettingsProfileType type, string name)
        {
            // Identifier and ProfileType can only be set here, so they stay fixed for the object's
            // lifetime; only Name can change later.
            Identifier = id;
            ProfileType = type;
            Name = name;
        }

        /// <summary>
        /// Getter of settings profile Id
        /// </summary>
        public int Identifier { get; }

        /// <summary>
        /// settings profile name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Type of profile
        /// </summary>
        public SettingsProfileType ProfileType { get; }
    }
}
