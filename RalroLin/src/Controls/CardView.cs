using Xamarin.Forms;

namespace RalroLin.Controls
{
    /// <summary>
    /// A card: a frame with a shadow and rounded corners whose content fills it edge to edge.
    /// </summary>
    public class CardView : Frame
    {
        public CardView()
        {
            Padding = 0;
            CornerRadius = 4;
            HasShadow = true;
        }
    }
}
