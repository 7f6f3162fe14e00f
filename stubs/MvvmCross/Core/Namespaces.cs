// Stand-in for namespaces of MvvmCross that the app imports but takes nothing from (MvvmCross, MvvmCross.Binding.Converters).
namespace MvvmCross
{
}

namespace MvvmCross.Binding.Converters
{
    public static class MvxBuiltInConverterNames
    {
        public const string Language = "Language";
    }
}
