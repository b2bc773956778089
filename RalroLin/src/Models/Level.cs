/*
 * Lists audience levels, with Everyone as a catch-all; the underlying values start at zero in
 * declaration order.
 */
namespace RalroLin.Models
{
    public enum Level
    {
        PreSchool,
        LowerPrimary,
        LowerTeens,
        UpperPrimary,
        UpperTeens,
        JuniorHigh,
        SeniorHigh,
        Everyone
    }
}
