using Newtonsoft.Json;
using TaltaTix.Hope.GameServices;
using TaltaTix.Hope.MainGameplay;
using TaltaTix.Hope.Network;
using TaltaTix.Hope.StoreManagement;
using TaltaTix.Hope.Util;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.UserAuthentication
{
    public class Gender
    {
	    public const string Male = "ch_gender_m";
	    public const string Female = "ch_gender_f";
	    public const string Minion = "minion";
    }
}
