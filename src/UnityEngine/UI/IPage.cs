/*
 * What a PageIndicator needs of the pager it shows: the page that is current.
 */
namespace UnityEngine.UI
{
    public interface IPage
    {
        int currentPage { get; }
    }
}
