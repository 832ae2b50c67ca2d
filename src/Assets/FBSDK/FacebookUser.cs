/*
 * Facebook account data with an optional profile texture. The setters let the platform fill in the
 * name after an asynchronous query and change the id or picture later.
 */
using UnityEngine;

namespace TaltaTix.SocialMedia
{
    public class FacebookUser : SocialMediaUser
    {
        public FacebookUser(string id, string name, Texture2D pic)
        {
            ID = id;
            Name = name;
            ProfilePic = pic;
        }

        public Texture2D ProfilePic { get; private set; }

        public void SetProfileTexture(Texture2D pic)
        {
            ProfilePic = pic;
        }

        public void SetName(string name)
        {
            Name = name;
        }

        public void SetFacebookID(string id)
        {
            ID = id;
        }
    }
}
