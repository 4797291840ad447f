/*
 * Implements IUDiscDataService over a live websocket to the "LiveSyncAddress" endpoint instead of
 * HTTP. Round lists go through the local storage cache for ten minutes. Scores are fetched fresh
 * on every call. Each fetch opens its own UDiscWebsocketClient and disposes it when the method
 * ends.
 */
using DiscLeague.App.Data.UDisc.Models;
using DiscLeague.App.Domain;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Websocket.Client;

namespace DiscLeague.App.Data.UDisc
{
    public class UDiscLegacyDataService : IUDiscDataService
    {
        private readonly ILocalStorageRepository _localStorageRepository;
        private readonly IConfiguration _configuration;

        public UDiscLegacyDataService(ILocalStorageRepository localStorageRepository, IConfiguration configuration)
        {
            _configuration = configuration;
            _localStorageRepository = localStorageRepository;
        }

        public async Task<List<UDiscEvent>?> GetRounds(bool refresh = false)
        {
            // Removing both the cached rounds and their expiry forces the fetch below to go to the
            // websocket.
            if (refresh)
                await _localStorageRepository.DeleteItem(CacheDataKeys.Rounds);

            return await _localStorageRepository.RetreiveFromCacheOrSource<List<UDiscEvent>?>(CacheDataKeys.Rounds, async () =>
            {
                using var client = new UDiscWebsocketClient(_configuration["LiveSyncAddress"]!);
                var request = new RoundRequest("YOUR_LEAGUE_ID");
                // Collects collection frames until twenty events arrive or the server signals that
                // the subscription is ready.
                return await client.GetResponses<UDiscEvent, string>(request, 20);
            }, 10);
        }

        public async Task<List<UDiscScoresResult>?> GetScores(string id)
        {
            using var client = new UDiscWebsocketClient(_configuration["LiveSyncAddress"]!);
            var request = new ScoresRequest(id);
            // Sends a single method call and returns its result field. The result is not cached.
            return await client.GetResponse<List<UDiscScoresResult>, object>(request);
        }
    }
}
