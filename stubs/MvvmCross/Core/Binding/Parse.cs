// Stand-in for MvvmCross 5's MvvmCross.Binding.Parse.Binding: the parser of MvxBind and MvxLang texts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using MvvmCross.Binding.Bindings;
using MvvmCross.Binding.Combiners;
using MvvmCross.Localization;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;

namespace MvvmCross.Binding.Parse.Binding
{
    // "Target Source[, Key=Value]*; ..." with Source a path ("." is the data context), a 'literal', a number, or Name(arg, ...) of a
    // registered combiner (or converter, with an optional parameter); keys Path, Converter, ConverterParameter, FallbackValue, Mode.
    // MvxLang: "Target Key[, Key=Value]*". A binding that cannot be parsed is skipped with a warning.
    public class MvxBindingDescriptionParser
    {
        private readonly string _text;
        private int _pos;

        private MvxBindingDescriptionParser(string text) => _text = text;

        private bool AtEnd => _pos >= _text.Length;

        private char Peek => _text[_pos];

        public static List<MvxBindingDescription> Parse(string text, bool language)
        {
            var result = new List<MvxBindingDescription>();
            var parser = new MvxBindingDescriptionParser(text ?? string.Empty);
            while (!parser.Skip())
            {
                var start = parser._pos;
                try
                {
                    if (parser.Peek != ';')
                    {
                        result.Add(parser.ParseBinding(language));
                    }

                    if (!parser.Skip() && parser.Peek != ';')
                    {
                        throw new FormatException("';' expected");
                    }
                }
                catch (FormatException ex)
                {
                    // Only the binding that fails is dropped here, and parsing resumes after the
                    // next ';'. MvvmCross's parser instead rejects the whole binding text when any
                    // part of it cannot be parsed.
                    Mvx.Warning("Binding '{0}' not understood at {1}: {2}", text.Substring(start), parser._pos, ex.Message);
                    while (!parser.AtEnd && parser.Peek != ';')
                    {
                        parser._pos++;
                    }
                }

                parser._pos++;
            }

            return result;
        }

        private MvxBindingDescription ParseBinding(bool language)
        {
            var description = new MvxBindingDescription { TargetName = ReadWhile(c => char.IsLetterOrDigit(c) || c == '_' || c == '.') };
            Skip();
            if (language)
            {
                var key = ReadWhile(c => c != ',' && c != ';').Trim();
                description.Source = new MvxSourceStepDescription { LanguageKey = key, ConverterParameter = key, Converter = FindConverter("Language") ?? new MvxLanguageConverter() };
                description.Mode = MvxBindingMode.OneWay;
            }
            else if (!AtEnd && Peek != ',' && Peek != ';' && !AtOption())
            {
                description.Source = ParseSource();
            }

            while (!Skip() && Peek == ',')
            {
                _pos++;
                Skip();
                var key = ReadWhile(char.IsLetter);
                if (Skip() || Peek != '=')
                {
                    throw new FormatException("'=' expected after " + key);
                }

                _pos++;
                Skip();
                var source = description.Source;
                switch (key)
                {
                    case "Path":
                        description.Source = ParseSource();
                        description.Source.Converter = source.Converter;
                        description.Source.ConverterParameter = source.ConverterParameter;
                        description.Source.FallbackValue = source.FallbackValue;
                        break;
                    case "Converter":
                        var name = ReadValue()?.ToString();
                        source.Converter = FindConverter(name);
                        if (source.Converter == null)
                        {
                            Mvx.Warning("Value converter '{0}' not found", name);
                        }

                        break;
                    case "ConverterParameter":
                        source.ConverterParameter = ReadValue();
                        break;
                    case "FallbackValue":
                        source.FallbackValue = ReadValue();
                        break;
                    case "Mode":
                        description.Mode = Enum.Parse<MvxBindingMode>(ReadValue()?.ToString() ?? string.Empty, true);
                        break;
                    default:
                        // Options outside these five are rejected here, including
                        // CommandParameter, which MvvmCross's binding syntax accepts.
                        throw new FormatException("unknown option " + key);
                }
            }

            return description;
        }

        private MvxSourceStepDescription ParseSource()
        {
            if (Skip())
            {
                throw new FormatException("source expected");
            }

            if (Peek == '\'' || Peek == '"' || char.IsDigit(Peek) || Peek == '-')
            {
                return new MvxSourceStepDescription { IsLiteral = true, Literal = ReadValue() };
            }

            var path = ReadWhile(c => char.IsLetterOrDigit(c) || c == '_' || c == '.');
            if (path is "true" or "false" or "null")
            {
                return new MvxSourceStepDescription { IsLiteral = true, Literal = path == "null" ? null : path == "true" };
            }

            if (Skip() || Peek != '(')
            {
                return new MvxSourceStepDescription { Path = path == "." ? string.Empty : path };
            }

            _pos++;
            var combiner = (Mvx.TryResolve<IMvxValueCombinerRegistry>(out var registry) ? (registry as MvxValueCombinerRegistry)?.Find(path) : null)
                ?? (FindConverter(path) is IMvxValueConverter converter ? new MvxConverterCombiner(converter) : throw new FormatException("no combiner or converter " + path));
            var description = new MvxSourceStepDescription { Combiner = combiner };
            while (!Skip() && Peek != ')')
            {
                description.InnerSteps.Add(ParseSource());
                if (!Skip() && Peek == ',')
                {
                    _pos++;
                }
            }

            _pos++;
            return description;
        }

        private object ReadValue()
        {
            if (Peek == '\'' || Peek == '"')
            {
                var quote = Peek;
                var builder = new StringBuilder();
                for (_pos++; !AtEnd && Peek != quote; _pos++)
                {
                    builder.Append(Peek == '\\' && _pos + 1 < _text.Length ? _text[++_pos] : Peek);
                }

                _pos++;
                return builder.ToString();
            }

            var text = ReadWhile(c => c != ',' && c != ';' && c != ')').Trim();
            return text switch
            {
                "true" => true,
                "false" => false,
                "null" => null,
                _ => int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i
                    : double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : text
            };
        }

        private bool AtOption()
        {
            var start = _pos;
            ReadWhile(char.IsLetter);
            var result = !Skip() && Peek == '=';
            _pos = start;
            return result;
        }

        private string ReadWhile(Func<char, bool> predicate)
        {
            var start = _pos;
            while (!AtEnd && predicate(Peek))
            {
                _pos++;
            }

            return _text.Substring(start, _pos - start);
        }

        // Skips whitespace; true at the end of the text.
        private bool Skip()
        {
            while (!AtEnd && char.IsWhiteSpace(Peek))
            {
                _pos++;
            }

            return AtEnd;
        }

        private static IMvxValueConverter FindConverter(string name)
            => Mvx.TryResolve<IMvxValueConverterLookup>(out var lookup) ? lookup.Find(name) : null;

        private class MvxConverterCombiner : MvxValueCombiner
        {
            private readonly IMvxValueConverter _converter;

            public MvxConverterCombiner(IMvxValueConverter converter) => _converter = converter;

            public override bool TryGetValue(IList<object> values, out object value)
            {
                value = _converter.Convert(values[0], typeof(object), values.Count > 1 ? values[1] : null, CultureInfo.CurrentUICulture);
                return true;
            }
        }
    }
}
