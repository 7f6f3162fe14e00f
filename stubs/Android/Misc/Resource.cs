// Stand-in for Mono.Android's Android.Resource (android.R): framework ids and attributes with their real public values; lookups by name and id.
using System;
using System.Collections.Generic;

namespace Android
{
    public sealed partial class Resource
    {
        private static Dictionary<string, int> _byName;
        private static Dictionary<int, KeyValuePair<string, string>> _byId;

        public sealed class Attribute
        {
            public const int StateEnabled = 16842910;
            public const int StatePressed = 16842919;
            public const int StateSelected = 16842913;
            public const int StateFocused = 16842908;
            public const int StateChecked = 16842912;
            public const int StateActivated = 16843518;
            public const int StateCheckable = 16842911;
            public const int StateWindowFocused = 16842909;
            public const int ListChoiceIndicatorSingle = 16843289;
            public const int ListChoiceIndicatorMultiple = 16843290;
            public const int SelectableItemBackground = 16843534;
            public const int SelectableItemBackgroundBorderless = 16843868;
            public const int ColorPrimary = 16843827;
            public const int ColorPrimaryDark = 16843828;
            public const int ColorAccent = 16843829;
            public const int ColorControlNormal = 16843817;
            public const int ColorControlActivated = 16843818;
            public const int ColorBackground = 16842801;
            public const int TextColorPrimary = 16842806;
            public const int TextColorSecondary = 16842808;
            public const int TextColor = 16842904;
            public const int TextColorHint = 16842906;
            public const int TextSize = 16842901;
            public const int ActionBarSize = 16843499;
            public const int WindowBackground = 16842836;
            public const int Background = 16842964;
            public const int Text = 16843087;
            public const int Hint = 16843088;
            public const int Src = 16843033;
            public const int Id = 16842960;
            public const int Orientation = 16842948;
            public const int Visibility = 16842972;
            public const int Enabled = 16842766;
            public const int Checked = 16843014;
            public const int ContentDescription = 16843379;
            public const int FontFamily = 16843692;
            public const int TextStyle = 16842903;
            public const int Typeface = 16842902;
            public const int Gravity = 16842927;
            public const int LayoutWidth = 16842996;
            public const int LayoutHeight = 16842997;
            public const int Padding = 16842965;
            public const int Tint = 16843041;
            public const int InputType = 16843296;
            public const int MaxLength = 16843104;
            public const int ImeOptions = 16843364;
            public const int TextAllCaps = 16843660;
            public const int HomeAsUpIndicator = 16843531;
            public const int DividerHorizontal = 16843564;
            public const int ListDivider = 16843284;
            public const int EditTextColor = 16843601;
            public const int TextAppearance = 16842804;
        }

        public sealed class Id
        {
            public const int Home = 16908332;
            public const int ButtonPanel = 16908778;
            public const int Content = 16908290;
            public const int Text1 = 16908308;
            public const int Text2 = 16908309;
            public const int Icon = 16908294;
            public const int Title = 16908310;
            public const int Message = 16908299;
            public const int Button1 = 16908313;
            public const int Button2 = 16908314;
            public const int Button3 = 16908315;
            public const int List = 16908298;
            public const int Custom = 16908331;
            public const int Empty = 16908292;
            public const int Checkbox = 16908289;
            public const int Edit = 16908291;
            public const int Summary = 16908304;
            public const int Progress = 16908301;
            public const int Tabhost = 16908306;
            public const int Tabs = 16908307;
            public const int Tabcontent = 16908305;
        }

        public sealed class Layout
        {
            public const int SimpleListItem1 = 17367043;
            public const int SimpleListItem2 = 17367044;
            public const int SimpleListItemSingleChoice = 17367055;
            public const int SimpleListItemMultipleChoice = 17367056;
            public const int SimpleListItemChecked = 17367045;
            public const int SimpleSpinnerItem = 17367048;
            public const int SimpleSpinnerDropDownItem = 17367049;
            public const int SelectDialogItem = 17367057;
            public const int SelectDialogSingleChoice = 17367058;
            public const int SelectDialogMultiChoice = 17367059;
            public const int SimpleDropDownItem1Line = 17367050;
        }

        public sealed class Color
        {
            public const int White = 17170443;
            public const int Black = 17170444;
            public const int Transparent = 17170445;
            public const int DarkerGray = 17170432;
            public const int HoloRedDark = 17170455;
            public const int HoloRedLight = 17170454;
            public const int HoloBlueDark = 17170451;
            public const int HoloBlueLight = 17170450;
            public const int HoloGreenDark = 17170453;
            public const int HoloGreenLight = 17170452;
            public const int HoloOrangeDark = 17170457;
            public const int HoloOrangeLight = 17170456;
            public const int BackgroundLight = 17170447;
            public const int BackgroundDark = 17170446;
            public const int PrimaryTextLight = 17170435;
            public const int PrimaryTextDark = 17170433;
            public const int SecondaryTextLight = 17170439;
            public const int TertiaryTextLight = 17170449;
        }

        public sealed class String
        {
        }

        public sealed class Drawable
        {
            public const int BtnStar = 17301514;
            public const int ScreenBackgroundLight = 17301657;
            public const int ScreenBackgroundDark = 17301656;
        }

        /// <summary>The id of a public framework resource ("attr", "state_pressed"); 0 if unknown.</summary>
        internal static int GetFrameworkId(string type, string name)
        {
            EnsureTable();
            return name != null && _byName.TryGetValue(type + "/" + name, out var id) ? id : 0;
        }

        /// <summary>The type and name of a public framework resource id, or null.</summary>
        internal static KeyValuePair<string, string>? GetFrameworkName(int id)
        {
            EnsureTable();
            return _byId.TryGetValue(id, out var entry) ? entry : (KeyValuePair<string, string>?)null;
        }

        private static void EnsureTable()
        {
            if (_byId != null)
            {
                return;
            }
            var byName = new Dictionary<string, int>(StringComparer.Ordinal);
            var byId = new Dictionary<int, KeyValuePair<string, string>>();
            foreach (var entry in FrameworkTable.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var eq = entry.IndexOf('=');
                var slash = entry.IndexOf('/');
                var id = int.Parse(entry.Substring(eq + 1), System.Globalization.CultureInfo.InvariantCulture);
                byName[entry.Substring(0, eq)] = id;
                byId[id] = new KeyValuePair<string, string>(entry.Substring(0, slash), entry.Substring(slash + 1, eq - slash - 1));
            }
            _byName = byName;
            _byId = byId;
        }
    }

    public sealed class Manifest
    {
        public sealed class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string AccessNetworkState = "android.permission.ACCESS_NETWORK_STATE";
            public const string Camera = "android.permission.CAMERA";
            public const string CallPhone = "android.permission.CALL_PHONE";
            public const string Internet = "android.permission.INTERNET";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
            public const string Vibrate = "android.permission.VIBRATE";
        }
    }
}
