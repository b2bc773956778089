/*
 * Supplies an API client of type T chosen by request priority; the out modifier makes the
 * interface covariant in T.
 */
namespace RalroLin.Services
{
    public interface IApiService<out T>
    {
        T GetApi(Fusillade.Priority priority);
    }
}
