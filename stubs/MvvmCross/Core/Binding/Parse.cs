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
    public interface IMvxBindingDescriptionParser
    {
        IEnumerable<MvxBindingDescription> Parse(string text);

        IEnumerable<MvxBindingDescription> LanguageParse(string text);

        MvxBindingDescription ParseSingle(string text);
    }

    /// <summary>
    /// Parses "Target Source[, Key=Value]*; Target2 ...". Source is a path ("A.B[0]", "." for the data context), a
    /// literal ('text', "text", numbers, true, false, null), a function Name(arg, ...) (a registered combiner, or a
    /// converter applied to its first argument with the second as parameter), or !expr. Keys: Path, Converter,
    /// ConverterParameter, FallbackValue, Mode, CommandParameter. MvxLang texts are "Target Key[, Key=Value]*".
    /// </summary>
    public class MvxBindingDescriptionParser : IMvxBindingDescriptionParser
    {
        public const string LanguageConverterName = "Language";

        private string _text;
        private int _pos;

        public IEnumerable<MvxBindingDescription> Parse(string text) => ParseAll(text, false);

        public IEnumerable<MvxBindingDescription> LanguageParse(string text) => ParseAll(text, true);

        public MvxBindingDescription ParseSingle(string text)
        {
            var all = ParseAll(text, false);
            return all.Count > 0 ? all[0] : null;
        }

        private List<MvxBindingDescription> ParseAll(string text, bool language)
        {
            var result = new List<MvxBindingDescription>();
            if (string.IsNullOrWhiteSpace(text))
            {
                return result;
            }

            lock (this)
            {
                _text = text;
                _pos = 0;
                while (true)
                {
                    SkipWhitespace();
                    if (AtEnd)
                    {
                        break;
                    }

                    if (Peek == ';')
                    {
                        _pos++;
                        continue;
                    }

                    var start = _pos;
                    try
                    {
                        var description = language ? ParseLanguageBinding() : ParseBinding();
                        SkipWhitespace();
                        if (!AtEnd && Peek != ';')
                        {
                            throw Error("';' expected");
                        }

                        if (description != null)
                        {
                            result.Add(description);
                        }
                    }
                    catch (FormatException ex)
                    {
                        Mvx.Warning("Binding '{0}' not understood: {1}", text.Substring(start), ex.Message);
                        SkipToNextBinding();
                    }
                }
            }

            return result;
        }

        private MvxBindingDescription ParseBinding()
        {
            var targetName = ReadDottedIdentifier();
            if (targetName.Length == 0)
            {
                throw Error("target name expected");
            }

            var description = new MvxBindingDescription { TargetName = targetName, Mode = MvxBindingMode.Default };
            SkipWhitespace();
            MvxSourceStepDescription source = null;
            if (!AtEnd && Peek != ';' && Peek != ',' && !AtKeyValue())
            {
                source = ParseExpression();
            }

            source ??= new MvxPathSourceStepDescription { SourcePropertyPath = string.Empty };
            string converterName = null;
            var options = new Dictionary<string, object>();
            ParseOptions(options, ref source);
            description.Source = source;
            ApplyOptions(description, options, ref converterName);
            return description;
        }

        private MvxBindingDescription ParseLanguageBinding()
        {
            var targetName = ReadDottedIdentifier();
            SkipWhitespace();
            var key = ReadBareValue();
            MvxSourceStepDescription source = new MvxLanguageSourceStepDescription
            {
                Key = key,
                ConverterParameter = key,
                Converter = FindConverter(LanguageConverterName) ?? new MvxLanguageConverter()
            };
            var description = new MvxBindingDescription { TargetName = targetName, Source = source, Mode = MvxBindingMode.OneWay };
            var options = new Dictionary<string, object>();
            ParseOptions(options, ref source);
            string converterName = null;
            ApplyOptions(description, options, ref converterName);
            return description;
        }

        private void ParseOptions(Dictionary<string, object> options, ref MvxSourceStepDescription source)
        {
            while (true)
            {
                SkipWhitespace();
                if (AtEnd || Peek == ';')
                {
                    return;
                }

                if (Peek == ',')
                {
                    _pos++;
                    SkipWhitespace();
                }

                if (AtEnd || Peek == ';')
                {
                    return;
                }

                var key = ReadIdentifier();
                SkipWhitespace();
                if (AtEnd || Peek != '=')
                {
                    throw Error("'=' expected after " + key);
                }

                _pos++;
                SkipWhitespace();
                if (key == "Path")
                {
                    var keepConverter = source.Converter;
                    var keepParameter = source.ConverterParameter;
                    var keepFallback = source.FallbackValue;
                    source = ParseExpression();
                    source.Converter ??= keepConverter;
                    source.ConverterParameter ??= keepParameter;
                    source.FallbackValue ??= keepFallback;
                }
                else
                {
                    options[key] = ReadOptionValue();
                }
            }
        }

        private void ApplyOptions(MvxBindingDescription description, Dictionary<string, object> options, ref string converterName)
        {
            var source = description.Source;
            foreach (var option in options)
            {
                switch (option.Key)
                {
                    case "Converter":
                        converterName = option.Value?.ToString();
                        source.Converter = FindConverter(converterName);
                        if (source.Converter == null)
                        {
                            Mvx.Warning("Value converter '{0}' not found", converterName);
                        }

                        break;
                    case "ConverterParameter":
                        source.ConverterParameter = option.Value;
                        break;
                    case "FallbackValue":
                        source.FallbackValue = option.Value;
                        break;
                    case "Mode":
                        if (Enum.TryParse<MvxBindingMode>(option.Value?.ToString(), true, out var mode))
                        {
                            description.Mode = mode;
                        }
                        else
                        {
                            Mvx.Warning("Binding mode '{0}' not known", option.Value);
                        }

                        break;
                    case "CommandParameter":
                        description.CommandParameter = option.Value;
                        description.HasCommandParameter = true;
                        break;
                    default:
                        Mvx.Warning("Binding option '{0}' ignored", option.Key);
                        break;
                }
            }
        }

        private MvxSourceStepDescription ParseExpression()
        {
            SkipWhitespace();
            if (AtEnd)
            {
                throw Error("source expected");
            }

            var c = Peek;
            if (c == '!')
            {
                _pos++;
                var inner = ParseExpression();
                return new MvxCombinerSourceStepDescription { Combiner = new MvxNotValueCombiner(), InnerSteps = { inner } };
            }

            if (c == '\'' || c == '"')
            {
                return new MvxLiteralSourceStepDescription { Literal = ReadQuoted() };
            }

            if (char.IsDigit(c) || (c == '-' && _pos + 1 < _text.Length && char.IsDigit(_text[_pos + 1])))
            {
                return new MvxLiteralSourceStepDescription { Literal = ReadNumber() };
            }

            if (c == '.' && (_pos + 1 >= _text.Length || !IsIdentifierChar(_text[_pos + 1])))
            {
                _pos++;
                return new MvxPathSourceStepDescription { SourcePropertyPath = string.Empty };
            }

            var start = _pos;
            var path = ReadPath();
            SkipWhitespace();
            if (!AtEnd && Peek == '(' && path.IndexOfAny(new[] { '.', '[' }) < 0)
            {
                _pos++;
                var args = new List<MvxSourceStepDescription>();
                SkipWhitespace();
                if (!AtEnd && Peek == ')')
                {
                    _pos++;
                }
                else
                {
                    while (true)
                    {
                        args.Add(ParseExpression());
                        SkipWhitespace();
                        if (AtEnd)
                        {
                            throw Error("')' expected");
                        }

                        if (Peek == ',')
                        {
                            _pos++;
                            continue;
                        }

                        if (Peek == ')')
                        {
                            _pos++;
                            break;
                        }

                        throw Error("',' or ')' expected");
                    }
                }

                return new MvxCombinerSourceStepDescription { Combiner = FindCombinerOrConverter(path), InnerSteps = args };
            }

            switch (path)
            {
                case "true":
                    return new MvxLiteralSourceStepDescription { Literal = true };
                case "false":
                    return new MvxLiteralSourceStepDescription { Literal = false };
                case "null":
                    return new MvxLiteralSourceStepDescription { Literal = null };
            }

            if (path.Length == 0)
            {
                _pos = start;
                throw Error("source expected");
            }

            return new MvxPathSourceStepDescription { SourcePropertyPath = path };
        }

        private IMvxValueCombiner FindCombinerOrConverter(string name)
        {
            if (Mvx.TryResolve<IMvxValueCombinerLookup>(out var combiners))
            {
                var combiner = combiners.Find(name);
                if (combiner != null)
                {
                    return combiner;
                }
            }

            var converter = FindConverter(name);
            if (converter != null)
            {
                return new MvxValueConverterValueCombiner(converter);
            }

            throw Error("no combiner or converter named " + name);
        }

        private static IMvxValueConverter FindConverter(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            return Mvx.TryResolve<IMvxValueConverterLookup>(out var lookup) ? lookup.Find(name) : null;
        }

        private object ReadOptionValue()
        {
            SkipWhitespace();
            if (AtEnd)
            {
                return null;
            }

            var c = Peek;
            if (c == '\'' || c == '"')
            {
                return ReadQuoted();
            }

            var bare = ReadBareValue();
            switch (bare)
            {
                case "true":
                    return true;
                case "false":
                    return false;
                case "null":
                    return null;
            }

            if (int.TryParse(bare, NumberStyles.Integer, CultureInfo.InvariantCulture, out var integer))
            {
                return integer;
            }

            if (bare.IndexOf('.') >= 0 && double.TryParse(bare, NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
            {
                return number;
            }

            return bare;
        }

        private string ReadBareValue()
        {
            var start = _pos;
            var depth = 0;
            while (!AtEnd)
            {
                var c = Peek;
                if (c == '(')
                {
                    depth++;
                }
                else if (c == ')')
                {
                    depth--;
                }
                else if ((c == ',' || c == ';') && depth <= 0)
                {
                    break;
                }

                _pos++;
            }

            return _text.Substring(start, _pos - start).Trim();
        }

        private object ReadNumber()
        {
            var start = _pos;
            if (Peek == '-')
            {
                _pos++;
            }

            while (!AtEnd && (char.IsDigit(Peek) || Peek == '.'))
            {
                _pos++;
            }

            var text = _text.Substring(start, _pos - start);
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var integer))
            {
                return integer;
            }

            if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var longValue))
            {
                return longValue;
            }

            return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private string ReadQuoted()
        {
            var quote = Peek;
            _pos++;
            var builder = new StringBuilder();
            while (!AtEnd && Peek != quote)
            {
                if (Peek == '\\' && _pos + 1 < _text.Length)
                {
                    _pos++;
                    var escaped = Peek;
                    builder.Append(escaped == 'n' ? '\n' : escaped == 't' ? '\t' : escaped);
                }
                else
                {
                    builder.Append(Peek);
                }

                _pos++;
            }

            if (AtEnd)
            {
                throw Error("unterminated string");
            }

            _pos++;
            return builder.ToString();
        }

        private string ReadPath()
        {
            var builder = new StringBuilder();
            while (!AtEnd)
            {
                var c = Peek;
                if (IsIdentifierChar(c) || c == '.')
                {
                    builder.Append(c);
                    _pos++;
                }
                else if (c == '[')
                {
                    var end = _text.IndexOf(']', _pos);
                    if (end < 0)
                    {
                        throw Error("']' expected");
                    }

                    builder.Append(_text, _pos, end - _pos + 1);
                    _pos = end + 1;
                }
                else
                {
                    break;
                }
            }

            return builder.ToString();
        }

        private string ReadDottedIdentifier()
        {
            SkipWhitespace();
            var start = _pos;
            while (!AtEnd && (IsIdentifierChar(Peek) || Peek == '.'))
            {
                _pos++;
            }

            return _text.Substring(start, _pos - start);
        }

        private string ReadIdentifier()
        {
            var start = _pos;
            while (!AtEnd && IsIdentifierChar(Peek))
            {
                _pos++;
            }

            return _text.Substring(start, _pos - start);
        }

        private bool AtKeyValue()
        {
            var save = _pos;
            var identifier = ReadIdentifier();
            SkipWhitespace();
            var result = identifier.Length > 0 && !AtEnd && Peek == '=' && (_pos + 1 >= _text.Length || _text[_pos + 1] != '=');
            _pos = save;
            return result;
        }

        private void SkipToNextBinding()
        {
            var depth = 0;
            char quote = '\0';
            while (!AtEnd)
            {
                var c = Peek;
                if (quote != '\0')
                {
                    if (c == quote)
                    {
                        quote = '\0';
                    }
                }
                else if (c == '\'' || c == '"')
                {
                    quote = c;
                }
                else if (c == '(')
                {
                    depth++;
                }
                else if (c == ')')
                {
                    depth--;
                }
                else if (c == ';' && depth <= 0)
                {
                    return;
                }

                _pos++;
            }
        }

        private static bool IsIdentifierChar(char c) => char.IsLetterOrDigit(c) || c == '_';

        private bool AtEnd => _pos >= _text.Length;

        private char Peek => _text[_pos];

        private void SkipWhitespace()
        {
            while (!AtEnd && char.IsWhiteSpace(Peek))
            {
                _pos++;
            }
        }

        private FormatException Error(string message) => new FormatException(message + " at position " + _pos);
    }
}
