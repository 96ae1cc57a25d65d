// Stand-in for the maker's historical-weather web service (a remote service that cannot be had):
// it answers truthfully that it has no weather data for any fact.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MyFamily.Shared.HistoricalWeather
{
    public enum HistoricalWeatherStatus
    {
        NotGenerated,
        Generated,
        NoData,
    }

    /// <summary>
    /// The weather report for one fact.
    /// </summary>
    public interface IHistoricalWeatherResponse
    {
        FactID FactId { get; }

        HistoricalWeatherStatus Status { get; }

        string HistoricalWeather { get; }
    }

    public class HistoricalWeatherServiceAgent
    {
        public Task<IEnumerable<IHistoricalWeatherResponse>> GetHistoricalWeather(IEnumerable<FactID> factIds)
        {
            IEnumerable<IHistoricalWeatherResponse> responses = factIds.Select(id => (IHistoricalWeatherResponse)new NoDataResponse(id)).ToList();
            return Task.FromResult(responses);
        }

        private sealed class NoDataResponse : IHistoricalWeatherResponse
        {
            public NoDataResponse(FactID factId)
            {
                FactId = factId;
            }

            public FactID FactId { get; }

            public HistoricalWeatherStatus Status => HistoricalWeatherStatus.NoData;

            public string HistoricalWeather => null;
        }
    }
}
