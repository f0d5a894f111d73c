/*
 * Fetches positions asynchronously as an ObservableCollection, which raises change notifications
 * to bound views.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using ZalbeRio.Models;

namespace ZalbeRio.Abstractions
{
    public interface IPositionsService
    {
        Task<ObservableCollection<Position>> GetAsync();
    }
}
