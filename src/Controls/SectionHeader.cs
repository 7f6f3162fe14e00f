/*
 * A RelativeLayout header that inflates a text container with title, subtitle and explanation
 * views and binds each from a property, optionally seeded from XML attributes. Setters store the
 * value and then call a Bind method, which does nothing until the child views exist. The
 * subtitle's visibility follows ShowSubtitle, and the explanation's follows whether its text is
 * empty. Either change recomputes the container's vertical padding: multi-line padding when any
 * second line shows, single-line padding otherwise. The title also becomes the header's
 * ContentDescription.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AppCoreUI.Droid.Extensions;
using AppCoreUI.DroidResources;

namespace AppCoreUI.Droid.Controls
{
    public class SectionHeader : RelativeLayout
    {
        private TextView _title;
        private TextView _subtitle;
        private TextView _explanation;
        private View _textContainer;

        private string _titleText;
        private string _subtitleText;
        private bool _showSubtitle;
        private string _explanationText;

        /// <summary>
        /// Padding in dp is converted to pixels on each update: 9 top and 8 bottom for a single
        /// line, 6 and 6 when a second line is visible.
        /// </summary>
        private static readonly int SINGLE_LINE_TOP_PADDING_DP = 9;
        private static readonly int SINGLE_LINE_BOTTOM_PADDING_DP = 8;
        private static readonly int MULTIPLE_LINES_TOP_PADDING_DP = 6;
        private static readonly int MULTIPLE_LINES_BOTTOM_PADDING_DP = 6;

        /// <summary>
        /// Passing 0 for defStyle means no default style attribute is applied.
        /// </summary>
        public SectionHeader(Context context) : this(context, null, 0)
        {
        }

        public SectionHeader(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public SectionHeader(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            InflateView(context, attrs);
        }

        protected SectionHeader(IntPtr javaRef, JniHandleOwnership transfer) : base(javaRef, transfer)
        {
        }

        private void InflateView(Context context, IAttributeSet attrs)
        {
            var view = Inflate(context, Resource.Layout.Control_SectionHeader, this);

            _textContainer = view.FindViewById(Resource.Id.text_container);
            // The text views are looked up inside the container whose padding
            // UpdateVerticalPadding adjusts.
            _title = _textContainer.FindViewById<TextView>(Resource.Id.title);
            _subtitle = _textContainer.FindViewById<TextView>(Resource.Id.subtitle);
            _explanation = _textContainer.FindViewById<TextView>(Resource.Id.explanation);

            // Without attrs, no text is set, the padding is left as inflated, and
            // ImportantForAccessibility keeps its default.
            if (attrs == null)
            {
                return;
            }

            var attributes = context.ObtainStyledAttributes(attrs, Resource.Styleable.SectionHeader, 0, 0);
            // GetString returns null for absent attributes, so these setters may receive null; a
            // missing explanation hides that view.
            TitleText = attributes.GetString(Resource.Styleable.SectionHeader_titleText);
            SubtitleText = attributes.GetString(Resource.Styleable.SectionHeader_subtitleText);
            ExplanationText = attributes.GetString(Resource.Styleable.SectionHeader_explanationText);
            // The subtitle stays hidden unless the attribute explicitly sets it to true.
            ShowSubtitle = attributes.GetBoolean(Resource.Styleable.SectionHeader_showSubtitle, false);
            attributes.Recycle();
            // This marks the header itself as not important for accessibility, and it is reached
            // only for headers inflated with attributes.
            ImportantForAccessibility = ImportantForAccessibility.No;
        }

        public string TitleText
        {
            get => _titleText;

            set
            {
                _titleText = value;
                BindTitleText();
            }
        }

        public string SubtitleText
        {
            get => _subtitleText;

            set
            {
                _subtitleText = value;
                BindSubtitleText();
            }
        }

        public bool ShowSubtitle
        {
            get => _showSubtitle;

            set
            {
                _showSubtitle = value;
                BindSubtitleVisibility();
            }
        }

        public string ExplanationText
        {
            get => _explanationText;

            set
            {
                _explanationText = value;
                BindExplanationText();
            }
        }

        private void BindTitleText()
        {
            if (_title != null)
            {
                _title.Text = TitleText;
                // The title doubles as the header's accessibility label.
                ContentDescription = TitleText;
            }
        }

        private void BindSubtitleText()
        {
            if (_subtitle != null)
            {
                _subtitle.Text = SubtitleText;
            }
        }

        private void BindExplanationText()
        {
            if (_explanation == null)
            {
                return;
            }

            _explanation.Text = ExplanationText;
            // Null or empty text collapses the explanation, and the padding is recomputed from the
            // new visibility.
            _explanation.Visibility = string.IsNullOrEmpty(ExplanationText) ? ViewStates.Gone : ViewStates.Visible;
            UpdateVerticalPadding();
        }

        private void BindSubtitleVisibility()
        {
            if (_subtitle == null)
            {
                return;
            }

            // Visibility follows only the flag, so a shown subtitle with empty text still counts
            // as a second line for padding.
            _subtitle.Visibility = ShowSubtitle ? ViewStates.Visible : ViewStates.Gone;
            UpdateVerticalPadding();
        }

        private void UpdateVerticalPadding()
        {
            if (_textContainer == null)
            {
                return;
            }

            var topPadding = SINGLE_LINE_TOP_PADDING_DP;
            var bottomPadding = SINGLE_LINE_BOTTOM_PADDING_DP;
            // Since && binds tighter than ||, either a visible subtitle or a visible explanation
            // selects multi-line padding. For example, with the subtitle Gone and the explanation
            // shown, the padding is 6/6 dp.
            if (_subtitle != null && _subtitle.Visibility == ViewStates.Visible ||
                _explanation != null && _explanation.Visibility == ViewStates.Visible)
            {
                topPadding = MULTIPLE_LINES_TOP_PADDING_DP;
                bottomPadding = MULTIPLE_LINES_BOTTOM_PADDING_DP;
            }

            var topPaddingPx = Context.DpToPx(topPadding);
            var bottomPaddingPx = Context.DpToPx(bottomPadding);
            // Left and right padding are kept as they are, and only the top and bottom change.
            _textContainer.SetPadding(_textContainer.PaddingLeft, topPaddingPx, _textContainer.PaddingRight, bottomPaddingPx);
        }
    }
}
