/*
 * Caches the positions list in one observable collection that callers keep a reference to.
 * GetAsync reloads it from the API when it is empty or more than an hour old, and otherwise
 * returns it as is.
 */
using ZalbeRio.Abstractions;
using ZalbeRio.Localization;
using ZalbeRio.Models;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace ZalbeRio.Services
{
    public class PositionsService : IPositionsService
    {
        private readonly ObservableCollection<Position> positions;
        private readonly IApiService apiService;
        private readonly IAuthenticationService authenticationService;

        private DateTime lastLoaded;

        public PositionsService(IAuthenticationService authenticationService , IApiService apiService)
        {
            this.apiService = apiService;
            this.authenticationService = authenticationService;
            this.positions = new ObservableCollection<Position>();
        }

        public async Task<ObservableCollection<Position>> GetAsync()
        {
            // lastLoaded starts at DateTime.MinValue, so the first call always loads. A list
            // loaded at 10:00 UTC is reused until just after 11:00.
            if (this.positions.Count == 0 || this.lastLoaded.AddHours(1) < DateTime.UtcNow)
            {
                var positionsResponse = await this.apiService.GetPositionsAsync();

                // The list is cleared before errors are checked. A failed reload therefore leaves
                // it empty and lastLoaded unchanged, so the next call retries.
                this.positions.Clear();

                if (positionsResponse.HasErrors)
                {
                    await App.Current.MainPage.DisplayAlert(TextResources.Alert_Title_Error, positionsResponse.Error.Message, TextResources.OK);

                    return this.positions;
                }

                foreach (var position in positionsResponse.Positions)
                {
                    this.positions.Add(position);
                }

                this.lastLoaded = DateTime.UtcNow;
            }

            return this.positions;
        }
    }
}
