/*
 * Holds a name, a description, a services text and a maximum subscription count.
 */
namespace RalroLin.Models
{
    public class Package
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Services { get; set; }
        public int MaxSubscriptions { get; set; }
    }
}
