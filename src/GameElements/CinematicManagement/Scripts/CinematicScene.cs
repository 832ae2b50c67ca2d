/*
 * String-enum values naming cinematic scenes; CinematicManager loads each Value additively and
 * later unloads it.
 */
using TaltaTix.Utilities;

namespace TaltaTix.Hope.CinematicManagement {
    public class CinematicScene : TAStringEnum<CinematicScene> {
        public CinematicScene(string value) : base(value) {
        }

        public static readonly CinematicScene Intro = new CinematicScene("Valiant_Intro");
        public static readonly CinematicScene Outro = new CinematicScene("Valiant_Outro");
    }
}
