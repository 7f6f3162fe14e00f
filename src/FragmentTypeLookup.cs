/*
 * Maps view model types to fragment types by name. The constructor scans this assembly once for
 * concrete IMvxFragmentView types and indexes each under its name with a trailing View or
 * ViewModel removed. TryGetFragmentType strips the view model's name the same way and looks it up,
 * so a pair matches only when their names agree apart from that suffix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MvvmCross.Platform.IoC;
using IMvxFragmentView = MvvmCross.Droid.Shared.Fragments.IMvxFragmentView;

namespace AppCoreUI.Droid
{
    public class FragmentTypeLookup : IFragmentTypeLookup
    {
        readonly IDictionary<string, Type> _fragmentLookup = new Dictionary<string, Type>();

        public FragmentTypeLookup()
        {
            var fragmentTypes = GetType().Assembly.ExceptionSafeGetTypes()
                          .Where(type => !type.IsAbstract)
                          .Where(type => !type.IsInterface)
                          .Where(type => typeof(IMvxFragmentView).IsAssignableFrom(type));

            foreach (var fragmentType in fragmentTypes)
            {
                // The indexer overwrites, so if two fragments strip to the same name, the one
                // enumerated last wins.
                _fragmentLookup[getStrippedName(fragmentType)] = fragmentType;
            }
        }

        public bool TryGetFragmentType(Type viewModelType, out Type fragmentType)
        {
            var strippedViewModelTypeName = getStrippedName(viewModelType);
            // Names without a matching fragment, including any that do not end in View or
            // ViewModel, report false with a null type.
            if (!_fragmentLookup.ContainsKey(strippedViewModelTypeName))
            {
                fragmentType = null;
                return false;
            }

            fragmentType = _fragmentLookup[strippedViewModelTypeName];
            return true;
        }

        string getStrippedName(Type type)
        {
            // Only the literal suffix is stripped: both "NotifyOrderingAvailableView" and
            // "NotifyOrderingAvailableViewModel" become "NotifyOrderingAvailable".
            return Regex.Replace(type.Name, "View(Model)?$", string.Empty);
        }
    }
}
