// Stand-in for Fusillade's request Priority.
namespace Fusillade
{
    public enum Priority { UserInitiated }
}
