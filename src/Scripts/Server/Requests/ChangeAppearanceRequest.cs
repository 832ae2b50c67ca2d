/*
 * Builds the change_character_appearance request from the player ID, name, gender, face preset and
 * hair, eye and skin colors, all sent as strings. The reply is read as ChangeAppearanceResult,
 * which holds the updated user.
 */
using System;
using TaltaTix.Backend;
using Debug = UnityEngine.Debug;

namespace TaltaTix.Hope.Shop
{
    public class ChangeAppearanceRequest : GameRequest
    {
        public override Type ModelDataType => typeof(ChangeAppearanceResult);

        public override string ActionName => "change_character_appearance";

        public struct Params
        {
            public string PlayerID;
            public string Name;
            public string Gender;
            public string FacePreset;
            public string HairColor;
            public string SkinColor;
            public string EyeColor;
        }

        public ChangeAppearanceRequest(Params param, Action<Response> responseCallback)
            : base(responseCallback)
        {
            Debug.Assert(!string.IsNullOrEmpty(param.PlayerID), "Required PlayerID");
            Debug.Assert(!string.IsNullOrEmpty(param.Name), "Required Name");
            Debug.Assert(!string.IsNullOrEmpty(param.Gender), "Required Gender");
            // Gender must be exactly "ch_gender_m" or "ch_gender_f"; any other value logs this
            // assertion but is still sent below, since Unity's Debug.Assert does not throw.
            Debug.Assert(param.Gender == "ch_gender_m" || param.Gender == "ch_gender_f", $"Incorrect gender. Must be ch_gender_m or ch_gender_f but got {param.Gender}");
            Debug.Assert(!string.IsNullOrEmpty(param.FacePreset), "Required Face Preset");
            Debug.Assert(!string.IsNullOrEmpty(param.HairColor), "Required Hair Color");
            Debug.Assert(!string.IsNullOrEmpty(param.EyeColor), "Required Eye color");
            Debug.Assert(!string.IsNullOrEmpty(param.SkinColor), "Required Skin Color");

            AddParameter("player_id", param.PlayerID);
            AddParameter("name", param.Name);
            AddParameter("gender", param.Gender);
            // ToString on these string fields returns the same string, so the values pass
            // unchanged, but a null field throws here.
            AddParameter("face_preset", param.FacePreset.ToString());
            AddParameter("hair_color", param.HairColor.ToString());
            AddParameter("eye_color", param.EyeColor.ToString());
            AddParameter("skin_color", param.SkinColor.ToString());
        }
    }
}
