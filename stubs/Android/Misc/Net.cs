// Stand-in for Mono.Android's Android.Net: Uri (parsed with the usual URI rules, also for opaque "tel:"/"mailto:" and custom schemes) and ConnectivityManager (always connected).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Runtime;
namespace Android.Net;
public abstract class Uri : Java.Lang.Object, IParcelable
{
    public abstract string Scheme { get; }
    public abstract string SchemeSpecificPart { get; }
    public abstract string Authority { get; }
    public abstract string Host { get; }
    public abstract int Port { get; }
    public abstract string Path { get; }
    public abstract IList<string> PathSegments { get; }
    public abstract string LastPathSegment { get; }
    public abstract string Query { get; }
    public abstract string Fragment { get; }
    public abstract string UserInfo { get; }
    public abstract bool IsHierarchical { get; }
    public static Uri Empty { get; } = Parse(string.Empty);
    public static Uri Parse(string uriString) => new StringUri(uriString ?? throw new Java.Lang.NullPointerException("uriString"));
    public static string Decode(string s) => s == null ? null : System.Uri.UnescapeDataString(s.Replace('+', ' '));
    public ICollection<string> QueryParameterNames
    {
        get
        {
            var query = RawQuery;
            if (string.IsNullOrEmpty(query)) { return new List<string>(); }
            return query.Split('&').Select(p => Decode(p.Split('=')[0])).Distinct().ToList();
        }
    }
    public override bool Equals(object obj) => obj is Uri other && other.ToString() == ToString();
    public override int GetHashCode() => ToString().GetHashCode();
    internal abstract string RawQuery { get; }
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
        public override string SchemeSpecificPart => Decode(_ssp);
        public override string Authority => _authority == null ? null : Decode(_authority);
        public override string Host
        {
            get
            {
                if (_authority == null) { return null; }
                var host = _authority;
                var at = host.LastIndexOf('@');
                if (at >= 0) { host = host.Substring(at + 1); }
                var colon = host.LastIndexOf(':');
                if (colon >= 0 && !host.EndsWith("]", StringComparison.Ordinal)) { host = host.Substring(0, colon); }
                return Decode(host);
            }
        }
        public override int Port
        {
            get
            {
                if (_authority == null) { return -1; }
                var colon = _authority.LastIndexOf(':');
                return colon >= 0 && int.TryParse(_authority.Substring(colon + 1), out var port) ? port : -1;
            }
        }
        public override string UserInfo
        {
            get
            {
                var at = _authority?.LastIndexOf('@') ?? -1;
                return at >= 0 ? Decode(_authority.Substring(0, at)) : null;
            }
        }
        public override string Path => IsHierarchical ? Decode(_path) : null;
        public override IList<string> PathSegments => IsHierarchical && !string.IsNullOrEmpty(_path) ? _path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Decode).ToList() : new List<string>();
        public override string LastPathSegment => PathSegments.LastOrDefault();
        public override string Query => _query == null ? null : Decode(_query);
        internal override string RawQuery => _query;
        public override string Fragment => _fragment;
        public override bool IsHierarchical => _scheme == null || _ssp.StartsWith("/", StringComparison.Ordinal);
        public override string ToString() => _text;
    }
}
