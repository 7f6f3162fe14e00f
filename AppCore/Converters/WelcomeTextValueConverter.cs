using System;
using System.Globalization;
using AppCore.Localizations;
using MvvmCross.Platform.Converters;
using OloApiClient.Entities;

namespace AppCore.Converters
{
    /// <summary>
    /// The home screen's title from the current user: "Welcome, Ann!" when signed in with a first name, else "Welcome!".
    /// </summary>
    public class WelcomeTextValueConverter : MvxValueConverter<User, string>
    {
        protected override string Convert(User value, Type targetType, object parameter, CultureInfo culture)
        {
            var language = AppLanguageBinder.Current;
            return string.IsNullOrWhiteSpace(value?.FirstName)
                ? language.GetText("Home_Welcome")
                : language.GetText("Home_WelcomeUser", value.FirstName.Trim());
        }
    }
}
