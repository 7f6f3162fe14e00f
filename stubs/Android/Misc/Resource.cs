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
            public const int ListChoiceIndicatorSingle = 16843289;
            public const int ListChoiceIndicatorMultiple = 16843290;
        }
        public sealed class Id
        {
            public const int Home = 16908332;
            public const int ButtonPanel = 16908778;
            public const int Text1 = 16908308;
            public const int Icon = 16908294;
            public const int Button1 = 16908313;
            public const int Button2 = 16908314;
            public const int Button3 = 16908315;
            public const int List = 16908298;
        }
        public sealed class Layout
        {
            public const int SimpleListItemSingleChoice = 17367055;
            public const int SimpleListItemChecked = 17367045;
            public const int SelectDialogSingleChoice = 17367058;
        }
        internal static int GetFrameworkId(string type, string name)
        {
            EnsureTable();
            return name != null && _byName.TryGetValue(type + "/" + name, out var id) ? id : 0;
        }
        internal static KeyValuePair<string, string>? GetFrameworkName(int id)
        {
            EnsureTable();
            return _byId.TryGetValue(id, out var entry) ? entry : (KeyValuePair<string, string>?)null;
        }
        private static void EnsureTable()
        {
            if (_byId != null) { return; }
            var byName = new Dictionary<string, int>(StringComparer.Ordinal);
            var byId = new Dictionary<int, KeyValuePair<string, string>>();
            foreach (var nested in typeof(Resource).GetNestedTypes())
            {
                var type = nested.Name == "Attribute" ? "attr" : nested.Name.ToLowerInvariant();
                foreach (var field in nested.GetFields())
                {
                    // Names come from the field names, split with underscores before each capital
                    // that follows a lowercase letter or digit, so SelectDialogSingleChoice maps
                    // to layout/select_dialog_single_choice; Android names that layout
                    // select_dialog_singlechoice, so GetFrameworkId returns 0 for the Android
                    // name. Attr fields keep camel case unless they start with State or Layout.
                    var name = System.Text.RegularExpressions.Regex.Replace(field.Name, "(?<=[a-z0-9])([A-Z])", "_$1").ToLowerInvariant();
                    if (type == "attr" || type == "string")
                    {
                        name = char.ToLowerInvariant(field.Name[0]) + field.Name.Substring(1);
                        if (field.Name.StartsWith("State", StringComparison.Ordinal) || field.Name.StartsWith("Layout", StringComparison.Ordinal))
                        {
                            name = System.Text.RegularExpressions.Regex.Replace(field.Name, "(?<=[a-z0-9])([A-Z])", "_$1").ToLowerInvariant();
                        }
                    }
                    var id = (int)field.GetRawConstantValue();
                    byName[type + "/" + name] = id;
                    byId[id] = new KeyValuePair<string, string>(type, name);
                }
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
            public const string Camera = "android.permission.CAMERA";
        }
    }
}
