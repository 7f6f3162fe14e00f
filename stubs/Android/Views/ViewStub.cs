// Stand-in for Mono.Android's android.view.ViewStub: an invisible placeholder that inflates its layout in its place.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Util;

namespace Android.Views
{
    public sealed class ViewStub : View
    {
        public ViewStub(Context context)
            : base(context)
        {
            base.Visibility = ViewStates.Gone;
        }

        public ViewStub(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            var layout = attrs?.GetAttributeValue(ResourceStore.AndroidNamespace, "layout");
            LayoutResource = layout == null ? 0 : ResourceStore.ReferenceId(layout);
            var inflatedId = attrs?.GetAttributeValue(ResourceStore.AndroidNamespace, "inflatedId");
            InflatedId = inflatedId == null ? NoId : LayoutInflater.ResolveIdReference(inflatedId);
            base.Visibility = ViewStates.Gone;
        }

        public int LayoutResource { get; set; }

        public int InflatedId { get; set; } = NoId;

        public LayoutInflater LayoutInflater { get; set; }

        public override ViewStates Visibility
        {
            get => base.Visibility;
            set
            {
                if (value != ViewStates.Gone && Parent != null)
                {
                    Inflate().Visibility = value;
                    return;
                }
                base.Visibility = value;
            }
        }

        public View Inflate()
        {
            if (!(Parent is ViewGroup parent))
            {
                throw new Java.Lang.IllegalStateException("ViewStub must have a non-null ViewGroup viewParent");
            }
            if (LayoutResource == 0)
            {
                throw new Java.Lang.IllegalArgumentException("ViewStub must have a valid layoutResource");
            }
            var inflater = LayoutInflater ?? LayoutInflater.From(Context);
            var view = inflater.Inflate(LayoutResource, parent, false);
            if (InflatedId != NoId)
            {
                view.Id = InflatedId;
            }
            var index = parent.IndexOfChild(this);
            var lp = LayoutParametersOrNull;
            parent.RemoveViewAt(index);
            if (lp != null)
            {
                parent.AddView(view, index, lp);
            }
            else
            {
                parent.AddView(view, index);
            }
            return view;
        }
    }
}
