/*
 * Caches a patron's account data as JSON strings through two BaseStorage tiers: a memory tier for
 * the profile, the e-title checkout, and the holds, checkouts and fines snapshots, and a storage
 * tier for per-library item id lists, ephemeral holds and notifications. Each public method
 * serializes with Newtonsoft.Json on write and deserializes on read. Every method catches its own
 * exceptions, reports them through LoggerDispatch and returns a fallback instead of throwing.
 * Profile and e-title keys end with the library id, while the holds, checkouts and fines snapshots
 * use one fixed key each. Ephemeral holds and notifications are invalidated in Akavache's
 * BlobCache.LocalMachine before each rewrite.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime;
using System.Threading.Tasks;
using Akavache;
using Innovative.MyLibrary.Domain.Interfaces;
using Innovative.MyLibrary.Domain.Interfaces.Local;
using Innovative.MyLibrary.Domain.Model.ApiModel;
using Innovative.MyLibrary.Domain.Model.Services;
using Innovative.MyLibrary.Infrastructure.LocalStorage.Model;
using Newtonsoft.Json;

namespace Innovative.MyLibrary.Infrastructure.LocalStorage
{
    public class AccountStorage : BaseStorage, IAccountStorage
    {
        /// <summary>
        /// The logger goes to BaseStorage, which exposes it as LoggerDispatch for every catch block
        /// below.
        /// </summary>
        public AccountStorage(ILoggerDispatch loggerDispatch) : base(loggerDispatch)
        {
        }

        /// <summary>
        /// Stores the profile under AccountProfileKey plus the library id, so library 42 uses
        /// AccountProfileKey followed by "42" and each library keeps its own profile; a failure is
        /// logged and otherwise ignored.
        /// </summary>
        public async Task AddProfileToMemory(Profile profile, int libraryId)
        {
            try
            {
                await SetValueInMemory(LocalObjectType.Account, JsonConvert.SerializeObject(profile),
                    StorageConstants.AccountProfileKey + libraryId.ToString());
            }
            catch (Exception e)
            {
                LoggerDispatch.SendException(e);
            }
        }
        
        /// <summary>
        /// Uses the same per-library keying as AddProfileToMemory, under AccountEtitleCheckOut;
        /// GetEtitleCheckoutFromMemory reads it back with the same id.
        /// </summary>
        public async Task AddEtitleCheckoutToMemory(EtitleCheckoutApiModel eTitle, int libraryId)
        {
            try
            {
                await SetValueInMemory(LocalObjectType.Account, JsonConvert.SerializeObject(eTitle),
                    StorageConstants.AccountEtitleCheckOut + libraryId.ToString());
            }
            catch (Exception e)
            {
                LoggerDispatch.SendException(e);
            }
        }
        
        public async Task<Profile> GetLibraryProfileFromMemory(int libraryId)
        {
            try
            {
                var str = await GetValueFromMemory(StorageConstants.AccountProfileKey + libraryId.ToString());
                // Null comes back both when nothing is stored for this library and when the read
                // or deserialization fails, so callers cannot tell the two apart.
                return str == null ? null : JsonConvert.DeserializeObject<Profile>(str.Data);
            }
            catch (Exception e)
            {
                LoggerDispatch.SendException(e);
                return null;
            }
        }

        /// <summary>
        /// Removes only the profile for this library; the e-title checkout stored under the same id
        /// stays in place.
        /// </summary>
        public async Task DeleteLibraryProfileFromMemory(int libraryId)
        {
            try
            {
                await DeleteValueFromMemory(StorageConstants.AccountProfileKey + libraryId.ToString());
            }
            catch (Exception e)
            {
                LoggerDispatch.SendException(e);
            }
        }
        
        /// <summary>
        /// Mirrors GetLibraryProfileFromMemory for the e-title entry and returns null when it is
        /// absent or on failure.
        /// </summary>
        public async Task<EtitleCheckoutApiModel> GetEtitleCheckoutFromMemory(int libraryId)
        {
            try
            {
                var str = await GetValueFromMemory(StorageConstants.AccountEtitleCheckOut + libraryId.ToString());
                return str == null ? null : JsonConvert.DeserializeObject<EtitleCheckoutApiModel>(str.Data);

            }
            catch (Exception e)
            {
                LoggerDispatch.SendException(e);
                return null;
            }
        }

        /// <summary>
        /// Replaces the whole holds snapshot under one fixed key that carries no library id, so
        /// each call overwrites whatever snapshot was stored before.
        /// </summary>
        public async Task SetHoldsToMemory(List<Hold> holds)
        {
            try
            {
                await SetValueInMemory(LocalObjectType.Account, JsonConvert.SerializeObject(holds),
                    StorageConstants.AccountHoldsKey);
            }
            catch (Exception e)
            {
                LoggerDispatch.SendException(e);
            }
        }

        /// <summary>
        /// Whole-list replacement as in SetHoldsToMemory, under AccountCheckoutsKey.
        /// </summary>
        public async Task SetCheckoutsToMemory(List<Checkout> checkouts)
        {
            try
            {
                await SetValueInMemory(LocalObjectType.Account, JsonConvert.SerializeObject(checkouts),
                    StorageConstants.AccountCheckoutsKey);
            }
            catch (Exception e)
            {
                LoggerDispatch.SendException(e);
            }
        }

        /// <summary>
        /// Whole-list replacement as in SetHoldsToMemory, under AccountFinesKey.
        /// </summary>
        public async Task SetFinesToMemory(List<Fine> fines)
        {
            try
            {
                await SetValueInMemory(LocalObjectType.Account, JsonConvert.SerializeObject(fines),
                    StorageConstants.AccountFinesKey);
            }
            catch (Exception e)
            {
                LoggerDispatch.SendException(e);
            }
        }

        public async Task<List<Fine>> GetAccountFinesFromMemory()
        {
            try
            {
                var value = await GetValueFromMemory(StorageConstants.AccountFinesKey);
                if (value != null)
                    return JsonConvert.DeserializeObject<List<Fine>>(value.Data);
            }
            catch (Exception e)
            {
                LoggerDispatch.SendException(e);
            }

            // Reached both when no fines were stored and after a caught failure, so null means
            // either case.
            return null;
        }
        
        /// <summary>
        /// Same null-on-missing-or-failure pattern as GetAccountFinesFromMemory.
        /// </summary>
        public async Task<List<Hold>> GetAccountHoldsFromMemory()
        {
            try
            {
                var value = await GetValueFromMemory(StorageConstants.AccountHoldsKey);
                if (value != null)
                    return JsonConvert.DeserializeObject<List<Hold>>(value.Data);
            }
            catch (Exception e)
            {
                LoggerDispatch.SendException(e);
            }

            return null;
        }

        /// <summary>
        /// Same null-on-missing-or-failure pattern as GetAccountFinesFromMemory.
        /// </summary>
        public async Task<List<Checkout>> GetAccountCheckoutsFromMemory()
        {
            try
            {
                var value = await GetValueFromMemory(StorageConstants.AccountCheckoutsKey);
                if (value != null)
                    return JsonConvert.DeserializeObject<List<Checkout>>(value.Data);
            }
            catch (Exception e)
            {
                LoggerDispatch.SendException(e);
            }

            return null;
        }

        /// <summary>
        /// Records one vendor item id under the Holds type for the given library; GetHolds reads
        /// the list back with the same library id.
        /// </summary>
        public async Task AddToHolds(string vendorItemId, int libraryId)
        {
            try
            {
                await AddValueToStorage(LocalObjectType.Holds, vendorItemId, libraryId.ToString());
            }
            catch (Exception e)
            {
                LoggerDispatch.SendException(e);
            }
        }

        /// <summary>
        /// Same as AddToHolds but under the Checkouts type, read back by GetCheckouts.
        /// </summary>
        public async Task AddToCheckouts(string vendorItemId, int libraryId)
        {
            try
            {
                await AddValueToStorage(LocalObjectType.Checkouts, vendorItemId, libraryId.ToString());
            }
            catch (Exception e)
            {
                LoggerDispatch.SendException(e);
            }
        }

        /// <summary>
        /// Removes one vendor item id from this library's Holds list.
        /// </summary>
        public async Task RemoveFromHolds(string vendorItemId, int libraryId)
        {
            try
            {
                await RemoveValueFromStorage(LocalObjectType.Holds, vendorItemId, libraryId.ToString());
            }
            catch (Exception e)
            {
                LoggerDispatch.SendException(e);
            }
        }

        public async Task RemoveFromCheckouts(string vendorItemId, int libraryId)
        {
            try
            {
                await RemoveValueFromStorage(LocalObjectType.Checkouts, vendorItemId, libraryId.ToString());
            }
            catch (Exception e)
            {
                LoggerDispatch.SendException(e);
            }
        }

        /// <summary>
        /// Takes no library id; the clear is requested for the Holds type as a whole.
        /// </summary>
        public async Task RemoveAllHolds()
        {
            try
            {
                await RemoveAllValuesFromStorage(LocalObjectType.Holds);
            }
            catch (Exception e)
            {
                LoggerDispatch.SendException(e);
            }
        }

        public async Task RemoveAllCheckouts()
        {
            try
            {
                await RemoveAllValuesFromStorage(LocalObjectType.Checkouts);
            }
            catch (Exception e)
            {
                LoggerDispatch.SendException(e);
            }
        }

        public async Task<List<string>> GetCheckouts(int libraryId)
        {
            try
            {
                return await GetDataInternal(LocalObjectType.Checkouts, libraryId.ToString());
            }
            catch (Exception e)
            {
                LoggerDispatch.SendException(e);
                // On failure the caller gets an empty list rather than null, unlike the memory
                // getters above.
                return new List<string>();
            }
        }

        public async Task<List<string>> GetHolds(int libraryId)
        {
            try
            {
                return await GetDataInternal(LocalObjectType.Holds, libraryId.ToString());
            }
            catch (Exception e)
            {
                LoggerDispatch.SendException(e);
                return new List<string>();
            }
        }

        public async Task<List<EphemeralHold>> GetEphemeralHolds()
        {
            try
            {
                var str = await GetValueFromStorage(StorageConstants.EphemeralHoldsKey);
                // Keeps only holds created less than five minutes ago by the local clock: a hold
                // created at 10:00 survives a read at 10:04 but not one at 10:05, because the
                // comparison is strict. Expired entries are filtered out of the result, not
                // deleted from storage.
                if (str != null)
                    return JsonConvert.DeserializeObject<List<EphemeralHold>>(str.Data)
                        .Where(h => h.CreatedDate.AddMinutes(5) > DateTime.Now).ToList();
            }
            catch (Exception e)
            {
                LoggerDispatch.SendException(e);
            }

            // A missing key or any failure yields an empty list and never null, which
            // AddToEphemeralHolds relies on when it calls Add.
            return new List<EphemeralHold>();
        }

        public async Task SetEphemeralHolds(List<EphemeralHold> holds)
        {
            try
            {
                // The old key is invalidated first, so if the write then fails the key holds
                // nothing rather than the earlier list.
                await BlobCache.LocalMachine.Invalidate(StorageConstants.EphemeralHoldsKey);
                await SetValueInStorage(LocalObjectType.EphemeralHolds, JsonConvert.SerializeObject(holds),
                    StorageConstants.EphemeralHoldsKey);
            }
            catch (Exception e)
            {
                LoggerDispatch.SendException(e);
            }
        }

        public async Task AddToEphemeralHolds(EphemeralHold hold)
        {
            try
            {
                // Builds on the filtered read, so each add also drops expired holds from storage;
                // if the read fails it yields an empty list and the rewrite keeps only the new
                // hold.
                var holds = await GetEphemeralHolds();
                holds.Add(hold);
                // Same invalidate-then-write order as SetEphemeralHolds.
                await BlobCache.LocalMachine.Invalidate(StorageConstants.EphemeralHoldsKey);
                await SetValueInStorage(LocalObjectType.EphemeralHolds, JsonConvert.SerializeObject(holds),
                    StorageConstants.EphemeralHoldsKey);
            }
            catch (Exception e)
            {
                LoggerDispatch.SendException(e);
            }
        }

        public async Task RemoveAllEphemeralHolds()
        {
            try
            {
                // Invalidating the key is the whole removal; nothing else is touched.
                await BlobCache.LocalMachine.Invalidate(StorageConstants.EphemeralHoldsKey);
            }
            catch (Exception e)
            {
                LoggerDispatch.SendException(e);
            }
        }

        public async Task SetNotificationsToStorage(List<NotificationApiModel> notifications)
        {
            try
            {
                // Replaces the stored notifications in the same invalidate-then-write order as
                // ephemeral holds.
                await BlobCache.LocalMachine.Invalidate(StorageConstants.NotificationsKey);
                await SetValueInStorage(LocalObjectType.Notifications, JsonConvert.SerializeObject(notifications),
                    StorageConstants.NotificationsKey);
            }
            catch (Exception e)
            {
                LoggerDispatch.SendException(e);
            }
        }
        
        public async Task<List<NotificationApiModel>> GetNotifications()
        {
            try
            {
                var n = await GetValueFromStorage(StorageConstants.NotificationsKey);
                // Unlike GetEphemeralHolds, a missing key or a failure returns null.
                return n != null ? JsonConvert.DeserializeObject<List<NotificationApiModel>>(n.Data) : null;
            }
            catch (Exception e)
            {
                LoggerDispatch.SendException(e);
                return null;
            }
        }

        public async Task RemoveNotifications()
        {
            try
            {
                await BlobCache.LocalMachine.Invalidate(StorageConstants.NotificationsKey);
            }
            catch (Exception e)
            {
                LoggerDispatch.SendException(e);
            }
        }
    }
}
