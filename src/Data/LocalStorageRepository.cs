/*
 * Keeps data in browser local storage in two ways. The first is a timed cache: each CacheDataKeys
 * value is stored under its name, and its expiry time under the same name plus "-Expiry". The
 * second is one list per Identifiable type, stored under the type's name.
 * RetreiveFromCacheOrSource reads both cache entries and calls the supplied source delegate only
 * when the data is stale or absent. DeleteItem clears both entries, so the next read goes to the
 * source. AddItem and GetById read the whole typed list on each call.
 */
using Blazored.LocalStorage;
using DiscLeague.App.Domain;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace DiscLeague.App.Data
{
    public class LocalStorageRepository : ILocalStorageRepository
    {
        public ILocalStorageService LocalStorage { get; private set; }

        public LocalStorageRepository(ILocalStorageService localStorageService)
        {
            LocalStorage = localStorageService;
        }

        public async Task<T?> RetreiveFromCacheOrSource<T>(CacheDataKeys cacheKey, Func<Task<T?>> retreiveFromSource, int expiryMinutes = 2) where T : class
        {
            var key = cacheKey.ToString();
            var expiryKey = $"{cacheKey}-Expiry";

            var expiry = await LocalStorage.GetItemAsync<DateTime>(expiryKey);
            var cachedData = await LocalStorage.GetItemAsync<T?>(key);

            // Either an expiry time already past or no cached data triggers a refetch. With
            // expiryMinutes 2, data stored at 10:00 is served from the cache until 10:02.
            if (expiry < DateTime.Now || cachedData is null)
            {
                var sourceData = await retreiveFromSource();
                // A null result from the source writes nothing, so older stored entries remain in
                // storage but are not returned.
                if (sourceData is null)
                {
                    return null;
                }

                await LocalStorage.SetItemAsync(expiryKey, DateTime.Now.AddMinutes(expiryMinutes));
                await LocalStorage.SetItemAsync(key, sourceData);
                return sourceData;
            }

            return cachedData;
        }

        public async Task AddItem<T>(T item) where T : Identifiable
        {
            // Each call reads, appends to and rewrites the whole list. No Id check is made, so
            // adding an item with an existing Id stores a second entry.
            var list = (await GetAll<T>()) ?? new List<T>();

            list.Add(item);
            await Save(list);
        }

        public async Task DeleteItem(CacheDataKeys cacheKey)
        {
            var key = cacheKey.ToString();
            var expiryKey = $"{cacheKey}-Expiry";

            await LocalStorage.RemoveItemAsync(key);
            await LocalStorage.RemoveItemAsync(expiryKey);
        }


        public async Task<List<T>?> GetAll<T>() where T : Identifiable
        {
            // The key is the type's short name without its namespace.
            return await LocalStorage.GetItemAsync<List<T>>(typeof(T).Name);
        }


        public async Task<T?> GetById<T>(string id) where T : Identifiable
        {
            var list = await GetAll<T>();
            // The first item with a matching Id wins. The result is null when no list is stored or
            // nothing matches.
            return list?.FirstOrDefault(i => i.Id == id);
        }

        private async Task Save<T>(List<T> list)
        {
            await LocalStorage.SetItemAsync(typeof(T).Name, list);
        }
    }
}
