// Stand-in for I2 Localization (I2.Loc): not the package; Get and the generated term properties that src/ reads.
namespace I2.Loc
{
    /// <summary>Each property is Get of its term; a term not in the source gives the term name.</summary>
    public static class ScriptLocalization
    {
        public static string Get(string Term)
        {
            return LocalizationManager.GetTermTranslation(Term);
        }

        public static string OFF { get { return Get("OFF"); } }
        public static string Yes { get { return Get("Yes"); } }
        public static string No { get { return Get("No"); } }
        public static string Low { get { return Get("Low"); } }
        public static string Good { get { return Get("Good"); } }
        public static string Beautiful { get { return Get("Beautiful"); } }
        public static string Ultra { get { return Get("Ultra"); } }
        public static string Keep_changes_ { get { return Get("Keep changes?"); } }
        public static string ObjectiveCompleteText { get { return Get("ObjectiveCompleteText"); } }
    }
}
