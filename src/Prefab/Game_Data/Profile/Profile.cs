/*
 * Holds the gender identifiers as plain string constants, so values are compared as strings rather
 * than enum members.
 */
using Newtonsoft.Json;
using TaltaTix.Hope.MainGameplay;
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
