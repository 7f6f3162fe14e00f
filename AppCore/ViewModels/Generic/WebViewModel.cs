/*
 * In-app web view state. Init sets URL, title and whether actions are hidden. Loading succeeds
 * only when a URL was given. Links the page opens are tested against the app's own URL scheme, and
 * ProcessUrlCommand hands such URLs to UrlProcessor together with the resolved presenter.
 */
using System;
using System.Threading.Tasks;
using AppCore.Presentation;
using AppCore.Services;
using AppCore.ViewModels.Base;
using MvvmCross.Core.ViewModels;

namespace AppCore.ViewModels.Generic
{
    /// <summary>
    /// A web page inside the app (or a file shipped with it, "local://name").
    /// </summary>
    public class WebViewModel : ViewModelBase
    {
        private string _url;
        private string _title;
        private bool _hideActions;

        public WebViewModel() => ProcessUrlCommand = CreateSyncCommand<string>(ProcessUrl);

        public string Url
        {
            get { return _url; }
            protected set { SetProperty(ref _url, value); }
        }
        public string Title
        {
            get { return _title; }
            protected set { SetProperty(ref _title, value); }
        }
        public bool HideActions
        {
            get { return _hideActions; }
            protected set { SetProperty(ref _hideActions, value); }
        }
        public IMvxCommand ProcessUrlCommand { get; }

        public void Init(string url, string title, bool hideActions = false)
        {
            Url = url;
            Title = title;
            HideActions = hideActions;
        }

        /// <summary>
        /// Load fails for a null or empty Url, so a page opened without a URL does not load.
        /// </summary>
        protected override Task<bool> LoadAsync() => Task.FromResult(!string.IsNullOrEmpty(Url));

        public virtual bool ShouldHandleUrlInApp(string url)
        {
            var scheme = Configuration?.UrlScheme;
            // True only for a URL starting with the configured scheme plus a colon, ignoring case.
            // With scheme "abc", "ABC:menu" matches but "abcd:menu" does not. A missing URL or
            // scheme gives false.
            return !string.IsNullOrEmpty(url) && !string.IsNullOrEmpty(scheme)
                && url.StartsWith(scheme + ":", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The presenter comes from TryResolve and is passed on as resolved, which may be null.
        /// </summary>
        protected virtual void ProcessUrl(string url) => UrlProcessor.HandleNavigationResult(url, TryResolve<IPresenter>());
    }
}
