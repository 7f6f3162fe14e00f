/*
 * Checks the ScaleFade transition and OloWebViewClient's page callbacks. The first test runs one
 * ScaleFade twice on the same root and checks that a view from the first run keeps its scale when
 * only a new view appears in the second run. The second test calls the client's callbacks directly
 * and records which delegates fire.
 */
using System.Collections.Generic;
using Android.Transitions;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AppCoreUI.Droid;
using AppCoreUI.Droid.Animations;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;
using Tests.Harness;
using Xunit;

namespace Tests.Rules
{
    /// <summary>
    /// Issue 32: the scale-fade transition and the web view client's page events.
    /// </summary>
    public class TransitionAndWebClientRules
    {
        [Fact]
        public void ScaleFadeLeavesAnEarlierViewAloneOnALaterRun()
        {
            using var app = App.Start();
            var context = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            var root = new FrameLayout(context);
            var fade = new ScaleFade();
            var first = new View(context);
            fade.OnAppear(root, first, null, null);
            TransitionManager.BeginDelayedTransition(root, fade);
            app.Run("screen");

            // The scale is set after the first run; the second run, which covers only the new
            // view, must leave it at 0.5.
            first.ScaleX = 0.5f;
            fade.OnAppear(root, new View(context), null, null);
            TransitionManager.BeginDelayedTransition(root, fade);
            app.Run("screen");
            Assert.Equal(0.5f, first.ScaleX);
        }

        [Fact]
        public void FailedPageReportsItsErrorAndOneFinishOnly()
        {
            using var app = App.Start();
            var webView = new WebView(Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity);
            var events = new List<string>();
            // The first constructor argument is null; only the three delegates are read through
            // the events list.
            var client = new OloWebViewClient(null, webView)
            {
                PageLoadError = (code, description, url) => events.Add("error"),
                PageLoadSuccess = url => events.Add("success"),
                PageLoadFinished = url => events.Add("finished"),
            };
            const string page = "https://example.com/";
#pragma warning disable CS0618
            client.OnPageStarted(webView, page, null);
            client.OnReceivedError(webView, default(ClientError), "net::ERR_INTERNET_DISCONNECTED", page);
#pragma warning restore CS0618
            client.OnPageFinished(webView, page);
            // After an error, success must never fire and finished must fire exactly once, after
            // the error.
            Assert.Equal(new[] { "error", "finished" }, events);
        }
    }
}
