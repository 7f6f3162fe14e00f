// Stand-in for Mono.Android's Android.Net: Uri (parsed with the usual URI rules, also for opaque "tel:"/"mailto:" and custom schemes) and ConnectivityManager (always connected).
using System;
using System.Linq;
using Android.OS;
using Android.Runtime;
namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object, IParcelable
    {
        public abstract string Scheme { get; }
        public abstract string Path { get; }
        public abstract string Fragment { get; }
        public abstract bool IsHierarchical { get; }
        public static Uri Empty { get; } = Parse(string.Empty);
        public static Uri Parse(string uriString) => new StringUri(uriString ?? throw new Java.Lang.NullPointerException("uriString"));
        /// <summary>
        /// A '+' becomes a space here, which also affects Fragment and Path, so "a+b" decodes to "a
        /// b"; Android's Uri.decode leaves '+' unchanged.
        /// </summary>
        public static string Decode(string s) => s == null ? null : System.Uri.UnescapeDataString(s.Replace('+', ' '));
        public override bool Equals(object obj) => obj is Uri other && other.ToString() == ToString();
        public override int GetHashCode() => ToString().GetHashCode();
        private sealed class StringUri : Uri
        {
            private readonly string _text;
            private readonly string _scheme;
            private readonly string _ssp;
            private readonly string _fragment;
            private readonly string _authority;
            private readonly string _path;
            private readonly string _query;
            public StringUri(string text)
            {
                _text = text;
                var rest = text;
                var hash = rest.IndexOf('#');
                if (hash >= 0)
                {
                    _fragment = Decode(rest.Substring(hash + 1));
                    rest = rest.Substring(0, hash);
                }
                var colon = rest.IndexOf(':');
                var slash = rest.IndexOf('/');
                var question = rest.IndexOf('?');
                if (colon > 0 && (slash < 0 || colon < slash) && (question < 0 || colon < question))
                {
                    _scheme = rest.Substring(0, colon);
                    rest = rest.Substring(colon + 1);
                }
                _ssp = rest;
                if (_scheme != null && !rest.StartsWith("/", StringComparison.Ordinal))
                {
                    var q = rest.IndexOf('?');
                    _query = q >= 0 ? rest.Substring(q + 1) : null;
                    return;
                }
                if (rest.StartsWith("//", StringComparison.Ordinal))
                {
                    rest = rest.Substring(2);
                    var end = rest.IndexOfAny(new[] { '/', '?' });
                    _authority = end >= 0 ? rest.Substring(0, end) : rest;
                    rest = end >= 0 ? rest.Substring(end) : string.Empty;
                }
                var qm = rest.IndexOf('?');
                if (qm >= 0)
                {
                    _query = rest.Substring(qm + 1);
                    rest = rest.Substring(0, qm);
                }
                _path = rest;
            }
            public override string Scheme => _scheme;
            public override string Path => IsHierarchical ? Decode(_path) : null;
            public override string Fragment => _fragment;
            public override bool IsHierarchical => _scheme == null || _ssp.StartsWith("/", StringComparison.Ordinal);
            public override string ToString() => _text;
        }
    }
}
