/*
 * Supplies the program's display texts: CurrentLanguage is read once from the saved settings and
 * cached, GetLocalizedString hands back the caller's default for every identifier,
 * ApplyLanguageToControlTree walks a control tree through it, and the nested classes hold the
 * shape tree's text templates with @…@ placeholders.
 */
using System.Windows.Forms;
using Weltalor.SavingLoading;

namespace Weltalor.Localization
{
    /// <summary>
    /// The program has one language: every text is the one its caller gives. The shape templates
    /// below are the texts of the shape tree's nodes; the shapes' ToString methods fill their
    /// placeholders.
    /// </summary>
    public static class Localizer
    {
        private static string sCurrentLanguage;

        /// <summary>
        /// The language of the settings file, when there is one; else Bulgarian.
        /// </summary>
        public static string CurrentLanguage
        {
            get
            {
                // Null is the only "not yet read" mark, so Settings.Load runs at most once, even
                // when it gives null or no language and "bg" is stored.
                if (sCurrentLanguage == null)
                {
                    var settings = Settings.Load();
                    sCurrentLanguage = settings == null || settings.CurrentLanguage == null ? "bg" : settings.CurrentLanguage;
                }
                return sCurrentLanguage;
            }
        }

        /// <summary>
        /// ident is ignored, so the result is always defaultText, null included.
        /// </summary>
        public static string GetLocalizedString(string ident, string defaultText)
        {
            return defaultText;
        }

        public static void ApplyLanguageToControlTree(Control control)
        {
            // The identifier is the control's Name plus ".Text"; since the lookup returns the
            // current Text, every text stays as it was.
            control.Text = GetLocalizedString(control.Name + ".Text", control.Text);
            // Recursion is depth first over Controls, so every nested control is reached, and a
            // deep tree means equally deep recursion.
            foreach (Control child in control.Controls)
                ApplyLanguageToControlTree(child);
        }

        public static class HShapeAbstract
        {
            public static string NoName = "(без име)";
        }

        public static class HLine
        {
            public static class Text
            {
                public static string Independent = "права @label@";
                public static string OnePoint = "@name@ през @ancLabel0@";
                public static string TwoPoints = "@name@ през @ancLabel0@@separator@@ancLabel1@";
                public static string LinePointParallel = "@name@ ∥ @ancLabel0@ през @ancLabel1@";
                public static string LinePointPerpendicular = "@name@ ⊥ @ancLabel0@ през @ancLabel1@";
                /// <summary>
                /// Inside ∠ the labels run 1, 0, 2, so ancestor 1 is written as the middle letter
                /// of the angle.
                /// </summary>
                public static string AngleBisector = "@name@, ъглополовяща на ∠@ancLabel1@@separator@@ancLabel0@@separator@@ancLabel2@";
            }
        }

        public static class HCircle
        {
            public static class Text
            {
                public static string Independent = "окръжност @label@";
                public static string CenterPlusPoint = "окръжност @label@ с център @ancLabel0@ през @ancLabel1@";
                /// <summary>
                /// ancLabel1 and ancLabel2 are written with nothing between them, as are the two
                /// labels in Middle and Scalar.
                /// </summary>
                public static string CenterPlusRadius = "окръжност @label@ с център @ancLabel0@ и радиус @ancLabel1@@ancLabel2@";
            }
        }

        public static class HEllipse
        {
            public static class Text
            {
                public static string Center2P = "елипса @label@ с център @ancLabel0@ през @ancLabel1@ и @ancLabel2@";
            }
        }

        public static class HFinitePoint
        {
            public static class Text
            {
                public static string Free = "точка @label@";
                public static string OnCurve = "@name@ върху @ancLabel0@";
                public static string Intersection = "@name@ = @ancLabel0@ ∩ @ancLabel1@";
                public static string Middle = "@name@, среда на @ancLabel0@@ancLabel1@";
                public static string Scalar = "@name@ в @ancLabel0@@ancLabel1@ при @relpos@";
                public static string TangencyEllipse = "@name@, допирна точка от @ancLabel1@ до @ancLabel0@";
                /// <summary>
                /// Circle and ellipse tangency use the same text: ancestor 1 follows "от" and
                /// ancestor 0 follows "до".
                /// </summary>
                public static string TangencyCircle = "@name@, допирна точка от @ancLabel1@ до @ancLabel0@";
            }
        }

        public static class HInfinitePoint
        {
            public static class Text
            {
                public static string Free = "безкрайна точка @label@";
                public static string OnLine = "@name@ върху @ancLabel0@";
            }
        }
    }
}
