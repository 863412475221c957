#region File Description
//-----------------------------------------------------------------------------
// SaveProfile.cs
//
// Represents a save profile, that may be a cloud save profile,
// or a local save profile.
//-----------------------------------------------------------------------------
#endregion

namespace CydeTia.Gameplay.Managers
{
    /// <summary>
    /// Represents a a save profile used by the program.
    /// </summary>
    public class SaveProfile
    {
        /// <summary>
        /// The name of the profile (not to be confused with display name).
        /// </summary>
        public string Name;
        /// <summary>
        /// Holds whether or not this profile is on cloud.
        /// </summary>
        public bool IsCloud;
        /// <summary>
        /// Holds a cloud/local profile.
        /// </summary>
        public SaveProfile(string name, bool isCloud)
        {
            Name = name;
            IsCloud = isCloud;
            if (isCloud)
            {
                // Cloud names are stored lowercase, so Name may differ from the name passed in. A
                // null name throws here when isCloud is true.
                Name = name.ToLowerInvariant();
            }
        }
        /// <summary>
        /// The display name of this profile (printed).
        /// </summary>
        public string DisplayName
        {
            get
            {
                // For example, a cloud profile "slot1" shows as "slot1 [Cloud]"; local profiles
                // show the bare name.
                return Name + (IsCloud ? " [Cloud]" : "");
            }
        }
        /// <summary>
        /// Turns into a ToString with good formatting.
        /// </summary>
        /// <returns>A string.</returns>
        public override string ToString()
        {
            // For example, a local "Slot1" gives "Slot1 - Local".
            return Name + " - " + (IsCloud ? "Cloud" : "Local");
        }
        /// <summary>
        /// Holds whether or not this profile is the same as the other profile.
        /// </summary>
        /// <param name="p">The second profile to compare against.</param>
        /// <returns>Returns true if the two profiles are the same.</returns>
        public bool IsSame(SaveProfile p)
        {
            // Names match ordinal, ignoring case, so "Slot" and "slot" count as one profile; a
            // cloud and a local profile with the same name never match. Throws if p is null.
            return string.Compare(p.Name, Name, System.StringComparison.OrdinalIgnoreCase) == 0 && p.IsCloud == IsCloud;
        }
    }
}
