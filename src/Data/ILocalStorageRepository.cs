/*
 * Declares operations over the exposed Blazored local storage: methods keyed by CacheDataKeys, one
 * taking a source delegate with a two-minute default expiry, and generic add and lookup methods
 * limited to Identifiable types.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using DiscLeague.App.Domain;

namespace DiscLeague.App.Data;

public interface ILocalStorageRepository
{
    ILocalStorageService LocalStorage { get; }
    Task<T> RetreiveFromCacheOrSource<T>(CacheDataKeys cacheKey, Func<Task<T>> retreiveFromSource, int expiryMinutes = 2) where T : class;
    Task AddItem<T>(T item) where T: Identifiable;
    Task DeleteItem(CacheDataKeys cacheKey);
    Task<List<T>> GetAll<T>() where T : Identifiable;
    Task<T> GetById<T>(string id) where T : Identifiable;
}
