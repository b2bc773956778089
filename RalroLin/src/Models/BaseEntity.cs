/*
 * Gives derived models a string Id along with Prism's property-change support.
 */
using Prism.Mvvm;

namespace RalroLin.Models
{
    public class BaseEntity : BindableBase
    {
        public string Id { get; set; }
    }
}
