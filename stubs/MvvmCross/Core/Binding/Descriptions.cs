// Stand-in for MvvmCross 5's binding descriptions (MvvmCross.Binding.Bindings): what a binding connects, parsed from text or built fluently.
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Binding.Combiners;
using MvvmCross.Platform.Converters;

namespace MvvmCross.Binding.Bindings
{
    public abstract class MvxSourceStepDescription
    {
        public IMvxValueConverter Converter { get; set; }

        public object ConverterParameter { get; set; }

        public object FallbackValue { get; set; }
    }

    public class MvxPathSourceStepDescription : MvxSourceStepDescription
    {
        /// <summary>
        /// Dotted path with optional indexers ("A.B[0].C"); "" or "." is the whole data context.
        /// </summary>
        public string SourcePropertyPath { get; set; }

        public override string ToString() => string.IsNullOrEmpty(SourcePropertyPath) ? "." : SourcePropertyPath;
    }

    public class MvxLiteralSourceStepDescription : MvxSourceStepDescription
    {
        public object Literal { get; set; }

        public override string ToString() => "'" + Literal + "'";
    }

    public class MvxCombinerSourceStepDescription : MvxSourceStepDescription
    {
        public IMvxValueCombiner Combiner { get; set; }

        public List<MvxSourceStepDescription> InnerSteps { get; set; } = new List<MvxSourceStepDescription>();

        public override string ToString() => (Combiner?.GetType().Name ?? "?") + "(" + string.Join(", ", InnerSteps.Select(s => s.ToString())) + ")";
    }

    /// <summary>
    /// The source of an MvxLang binding: the data context's TextSource (or Language) property when it has one, else
    /// the registered IMvxLanguageBinder; the converter (Language) turns it and the key into text.
    /// </summary>
    public class MvxLanguageSourceStepDescription : MvxSourceStepDescription
    {
        public string Key { get; set; }

        public override string ToString() => "lang:" + Key;
    }

    public class MvxBindingDescription
    {
        public MvxBindingDescription()
        {
        }

        public MvxBindingDescription(string targetName, MvxSourceStepDescription source, MvxBindingMode mode)
        {
            TargetName = targetName;
            Source = source;
            Mode = mode;
        }

        public string TargetName { get; set; }

        public MvxSourceStepDescription Source { get; set; }

        public MvxBindingMode Mode { get; set; }

        /// <summary>
        /// When set, a command coming from the source is wrapped so that it runs with this parameter.
        /// </summary>
        public object CommandParameter { get; set; }

        public bool HasCommandParameter { get; set; }

        public override string ToString() => TargetName + " " + Source + (Mode == MvxBindingMode.Default ? string.Empty : " " + Mode);
    }

    public class MvxBindingRequest
    {
        public MvxBindingRequest(object source, object target, MvxBindingDescription description)
        {
            Source = source;
            Target = target;
            Description = description;
        }

        public object Source { get; set; }

        public object Target { get; set; }

        public MvxBindingDescription Description { get; set; }
    }

    public interface IMvxUpdateableBinding : IMvxBinding
    {
        object DataContext { get; set; }
    }
}
