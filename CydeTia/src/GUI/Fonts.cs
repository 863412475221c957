// ---------------------------------------------
//  Ring Runners
//  FONTS FOR GUI
//    A full list of font combinations for easy access
// ---------------------------------------------

namespace CydeTia.GUI {
    /// <summary>
    /// Complete Listed Fonts
    /// </summary>
    public static class Fonts {
        #region The "A" NEW FONTS

        //Normal Tahoma
        public static UIFont Tahoma_40_Normal_Normal,
            Tahoma_24_Normal_Normal;


        /// <summary>
        /// Must run before Refresh, because Refresh dereferences both fields. Asset names put the
        /// size last, unlike the field names.
        /// </summary>
        public static void Initialize() {
            #region Tahoma

            //Normal Tahoma
            Tahoma_40_Normal_Normal = new UIFont("Tahoma_Normal_Normal_40");
            Tahoma_24_Normal_Normal = new UIFont("Tahoma_Normal_Normal_24");

            #endregion
        }

        public static void Refresh() {
            Tahoma_24_Normal_Normal.Refresh();
            Tahoma_40_Normal_Normal.Refresh();
        }

        #endregion
    }
}
