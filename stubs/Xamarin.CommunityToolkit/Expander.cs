// Stand-in for Xamarin.CommunityToolkit's Expander: shows its Header above its Content (always
// expanded; nothing opens or closes it here).
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public class Expander : StackLayout
    {
        View header, content;

        public View Header { get => header; set => Swap(ref header, value, 0); }
        public View Content { get => content; set => Swap(ref content, value, header == null ? 0 : 1); }

        void Swap(ref View slot, View view, int index)
        {
            if (slot != null) Children.Remove(slot);
            slot = view;
            if (view != null) Children.Insert(index, view);
        }
    }
}
