namespace TaltaTix.SocialMedia
{
    /// <summary>
    /// Base user record. ID and Name can only be set by subclasses.
    /// </summary>
    public abstract class SocialMediaUser
    {
        /// <summary>
        /// Should use JWT token when need to compare account
        /// </summary>
        public string ID { get; protected set; }

        /// <summary>
        /// Character's name in game
        /// </summary>
        public string Name { get; protected set; }
    }
}
