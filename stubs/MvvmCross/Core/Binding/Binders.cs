// Stand-in for MvvmCross 5's MvvmCross.Binding.Binders: binding a target from MvxBind / MvxLang text.
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Binding.Bindings;
using MvvmCross.Binding.Parse.Binding;
using MvvmCross.Platform;

namespace MvvmCross.Binding.Binders
{
    public interface IMvxBinder
    {
        IEnumerable<IMvxUpdateableBinding> Bind(object source, object target, string bindingText);

        IEnumerable<IMvxUpdateableBinding> LanguageBind(object source, object target, string bindingText);
    }

    public class MvxFromTextBinder : IMvxBinder
    {
        public IEnumerable<IMvxUpdateableBinding> Bind(object source, object target, string bindingText)
            => Bind(source, target, MvxBindingDescriptionParser.Parse(bindingText, false));

        public IEnumerable<IMvxUpdateableBinding> LanguageBind(object source, object target, string bindingText)
            => Bind(source, target, MvxBindingDescriptionParser.Parse(bindingText, true));

        public static IMvxUpdateableBinding BindSingle(object source, object target, MvxBindingDescription description)
        {
            try
            {
                return new MvxFullBinding(source, target, description);
            }
            catch (Exception ex)
            {
                Mvx.Warning("Binding {0} could not be made: {1}", description, ex);
                return null;
            }
        }

        private static IEnumerable<IMvxUpdateableBinding> Bind(object source, object target, IEnumerable<MvxBindingDescription> descriptions)
            => descriptions.Select(d => BindSingle(source, target, d)).Where(b => b != null).ToList();
    }
}
