// Stand-in for Photon PUN 1.x AuthenticationValues: the user id this client connects with.
public class AuthenticationValues
{
    public AuthenticationValues(string userId)
    {
        UserId = userId;
    }

    public string UserId { get; set; }
}
