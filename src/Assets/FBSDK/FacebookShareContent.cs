/*
 * Facebook share payload that adds the link to share; the title and description default to empty
 * strings.
 */
using System;
using UnityEngine;

namespace TaltaTix.SocialMedia
{
    public class FacebookShareContent : ShareContent
    {
        public FacebookShareContent(Uri link, string title = "", string description = "")
        {
            Debug.Assert(link != null, "Link cannot be null");
            Title = title;
            Desciption = description;
            ShareLink = link;
        }

        public Uri ShareLink { get; private set; }
    }
}
