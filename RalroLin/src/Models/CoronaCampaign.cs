/*
 * Groups an animation name, its text and an instruction text.
 */
namespace RalroLin.Models
{
    public class CoronaCampaign
    {
        public string AnimationName { get; set; }

        public string AnimationText { get; set; }

        public string InstructionText { get; set; }
    }
}
