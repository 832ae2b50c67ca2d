/*
 * Shape of the player data response. utils.crypt carries the base64 key and IV that
 * PlayerDataService decodes for the encrypted game data files, and user carries player_id. The
 * generic subclass lets each game use its own User type, while the services read GenericUser.
 */
using Newtonsoft.Json;
using TaltaTix.Backend;

namespace TaltaTix.UserAuthentication
{
    public abstract class BasePlayerDataModel : ResponseData
    {
        [JsonProperty("utils")] public Utils Utils {get; set;}
        public abstract User GenericUser { get; }
    }
    
    public class BasePlayerDataModel<TUser> : BasePlayerDataModel where TUser : User
    {
        [JsonProperty("user")] public TUser User {get; set;}

        public override User GenericUser => this.User;
    }

    public class Utils
    {
        [JsonProperty("crypt")] public Crypt Crypt { get; set; }
    }

    public class Crypt
    {
        [JsonProperty("IV")]    public string IV { get; set; }
        [JsonProperty("key")]   public string Key { get; set; }
    }

    public class User
    {
        [JsonProperty("player_id")] public string PlayerId { get; set; }
    }
}
