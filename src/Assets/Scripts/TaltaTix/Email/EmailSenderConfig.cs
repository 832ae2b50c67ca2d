/*
 * ScriptableObject asset, created from the TaltaTix/Generics/EmailSenderConfig menu, that holds a
 * sender address and password set in the Inspector and exposes them read-only for
 * EmailManager.SendEmail.
 */
using UnityEngine;

namespace TaltaTix.Email
{
    [CreateAssetMenu(menuName = "TaltaTix/Generics/EmailSenderConfig")]
    public class EmailSenderConfig : ScriptableObject
    {
        [SerializeField] private string emailAddress;
        [SerializeField] private string password;

        public string EmailAddress
        {
            get
            {
                return emailAddress;
            }
        }

        public string Password
        {
            get
            {
                return password;
            }
        }

    }
}
