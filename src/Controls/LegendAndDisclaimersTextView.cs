/*
 * Builds the styled text for menu label disclaimers: an optional legend with one icon-and-name
 * line per label, followed by the disclaimer texts in which each label's code is replaced by its
 * icon. Setting Disclaimers or ShowLegend starts an asynchronous rebuild that downloads each
 * label's mobile-app image with Picasso, sizes it to the theme's medium title font and assigns the
 * result to TextFormatted. Nothing is drawn until ShowLegend has been assigned at least once and a
 * non-empty list is present, so the two properties can be bound in either order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Widget;
using AppCore.Extensions;
using AppCoreUI.Droid.Extensions;
using OloApiClient.Entities;
using Square.Picasso;
using Android.Support.V7.Widget;
using Resource = AppCoreUI.DroidResources.Resource;

namespace AppCoreUI.Droid.Controls
{
    public class LegendAndDisclaimersTextView : AppCompatTextView
    {
        /// <summary>
        /// Null until ShowLegend is first assigned, which SetDisclaimers uses to wait for that
        /// binding; the getter reports true in the meantime.
        /// </summary>
        bool? _showLegend;
        public LegendAndDisclaimersTextView(Context context, IAttributeSet attrs) : base(context, attrs, 0)
        {
        }

        public bool ShowLegend
        {
            get => _showLegend ?? true;
            set
            {
                _showLegend = value;
                SetDisclaimers();
            }
        }

        IReadOnlyList<MenuItemLabelDisclaimer> _disclaimers;
        public IReadOnlyList<MenuItemLabelDisclaimer> Disclaimers
        {
            get => _disclaimers;
            set
            {
                // Assigning null is ignored, which keeps the previous list and the text already
                // shown.
                if (value == null)
                    return;

                _disclaimers = value;
                SetDisclaimers();

            }
        }

        /// <summary>
        /// Counts the rebuilds started, so a rebuild that a later one overtook drops its text.
        /// </summary>
        int _rebuilds;

        /// <summary>
        /// Because the method is async void, every call runs on its own; overlapping calls each
        /// wait for their downloads, and only the one started last sets the text.
        /// </summary>
        async void SetDisclaimers()
        {
            if (_disclaimers.IsNullOrEmpty() || !_showLegend.HasValue)
                return;

            var rebuild = ++_rebuilds;

            // Kept in a local so the loop keeps working on the list captured at the start even if
            // Disclaimers is replaced during an await.
            var disclaimers = _disclaimers;

            var legendText = new SpannableStringBuilder();
            var disclaimerText = new SpannableStringBuilder();
            foreach (var disclaimer in disclaimers)
            {
                Drawable imageDrawable = null;


                if (disclaimer.Images != null)
                {
                    // Only the image in the "mobile-app" group is used; if there is none, the URL
                    // is null and GetDrawable returns null, so the label is treated as having no
                    // icon.
                    imageDrawable = await GetDrawable(disclaimer.Images.FirstOrDefault(i => i.GroupName == "mobile-app")?.Url, Context);

                    if (imageDrawable != null)
                    {
                        // The target height is the theme's medium title font size plus 1 dp, in
                        // pixels; the null check covers the case where that dimension is not
                        // available.
                        var imageSize = Context.GetThemeDimensionAsPixels(Resource.Attribute.olo_font_title_medium_size)
                            + Context.DpToPx(1);

                        if (imageSize != null) {
                            // The intrinsic sizes keep their aspect: for example, a 100x32 image
                            // gives a ratio of 3.125, so its bounds are 3.125 times imageSize wide
                            // and imageSize high.
                            var ratio = (float)imageDrawable.IntrinsicWidth / imageDrawable.IntrinsicHeight;
                            imageDrawable.SetBounds(0, 0, (int)(ratio * imageSize.Value), imageSize.Value);
                        }
                    }
                }

                if (imageDrawable != null && ShowLegend)
                {
                    if (legendText.Length() != 0)
                        legendText.Append("\n");

                    // A single space is appended and the ImageSpan covers just that character, so
                    // the icon is drawn in its place and each legend line reads as the icon, " -
                    // ", then the name.
                    var imageSpan = new ImageSpan(imageDrawable, SpanAlign.Baseline);
                    legendText.Append(" ");
                    legendText.SetSpan(imageSpan, legendText.Length() - 1, legendText.Length(),
                        SpanTypes.ExclusiveExclusive);
                    legendText.Append(" - " + disclaimer.Name);
                }

                if (disclaimerText.Length() != 0)
                    disclaimerText.Append("\n");

                // There are three cases: with no code the disclaimer is used as it is; with a code
                // but no icon every occurrence of the code is removed; otherwise the text is split
                // on the code and icons are placed between the pieces.
                if (string.IsNullOrWhiteSpace(disclaimer.Code))
                {
                    disclaimerText.Append(disclaimer.Disclaimer);
                }
                else if (imageDrawable == null)
                {
                    disclaimerText.Append(disclaimer.Disclaimer.Replace(disclaimer.Code,
                        ""));
                }
                else
                {
                    // Empty pieces are kept, so a code at either end still gets its icon: with
                    // code "*", the text "A* B*" splits into "A", " B" and "" and is appended as
                    // "A " and " B " with the icon on each of those spaces, followed by " ".
                    var splits = disclaimer.Disclaimer.Split(new string[] { disclaimer.Code },
                        System.StringSplitOptions.None);

                    for (var i = 0; i < splits.Length; i++)
                    {
                        disclaimerText.Append(splits[i]+ " ");
                        var imageSpan = new ImageSpan(imageDrawable, SpanAlign.Baseline);
                        // The last piece gets no icon, because the code only separates pieces
                        // here.
                        if (i != splits.Length -1)
                            disclaimerText.SetSpan(imageSpan, disclaimerText.Length() - 1, disclaimerText.Length(),
                                SpanTypes.ExclusiveExclusive);

                    }
                }
            }

            var builder = new SpannableStringBuilder();
            // The legend comes first and is followed by a blank line; when no label has an icon
            // the legend is empty and is left out.
            if (ShowLegend && !string.IsNullOrEmpty(legendText.ToString()))
            {
                builder.Append(legendText);
                builder.Append("\n\n");
            }

            builder.Append(disclaimerText);
            if (rebuild == _rebuilds)
                TextFormatted = builder;
        }

        /// <summary>
        /// Turns Picasso's callback-based load into a Task: the image is loaded into a throwaway
        /// ImageView, the success callback returns that view's drawable, and the error callback
        /// returns null.
        /// </summary>
        private static async Task<Drawable> GetDrawable(string imageUrl, Context context)
        {
            if (string.IsNullOrWhiteSpace(imageUrl))
                return null;

            var tcs = new TaskCompletionSource<Drawable>();
            var imageView = new ImageView(context);
            Picasso.With(context).Load(imageUrl).NoFade()
                .Into(imageView, setResult, delegate { tcs.SetResult(null); });
            return await tcs.Task;

            void setResult()
            {
                tcs.SetResult(imageView.Drawable);
            }
        }
    }
}
