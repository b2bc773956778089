/*
 * Lists the kinds of material an item can be classed as.
 */
namespace RalroLin.Models
{
    public enum Category
    {
        TextBook,
        StoryBook,
        Workbook,
        Supplementary,
        Manual
    }
}
