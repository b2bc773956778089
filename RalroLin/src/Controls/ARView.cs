using Xamarin.Forms;

namespace RalroLin.Controls
{
    /// <summary>
    /// Placeholder for the AR scene; the platform renderer supplies the native surface.
    /// </summary>
    public class ARView : View
    {
    }
}
