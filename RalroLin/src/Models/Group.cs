/*
 * Lists the three fixed groups an item can belong to.
 */
namespace RalroLin.Models
{
    public enum Group
    {
        DEXT,
        MathTutorial,
        Protocode
    }
}
