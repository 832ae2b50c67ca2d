/*
 * Base share payload holding a title and description for platform-specific subclasses.
 */
namespace TaltaTix.SocialMedia
{
    public abstract class ShareContent
    {
        public string Title;
        public string Desciption;
    }
}
