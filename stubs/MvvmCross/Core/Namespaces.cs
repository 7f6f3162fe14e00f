// Stand-in for namespaces of MvvmCross that the app imports but takes nothing from (MvvmCross, MvvmCross.Binding.Converters).
namespace MvvmCross
{
    public static class MvxVersionInfo
    {
        public const string Version = "5.1.1";
    }
}

namespace MvvmCross.Binding.Converters
{
    public static class MvxBuiltInConverterNames
    {
        public const string Language = "Language";
    }
}
