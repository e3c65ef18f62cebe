using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache;
using Innovative.MyLibrary.Domain.Interfaces;
using Innovative.MyLibrary.Domain.Interfaces.Local;
using Innovative.MyLibrary.Domain.Model.Services;
using Innovative.MyLibrary.Infrastructure.LocalStorage.Model;
using Newtonsoft.Json;

namespace Innovative.MyLibrary.Infrastructure.LocalStorage
{
	/// <summary>
	/// All logins share one JSON list under a single key, so every change rewrites the whole list.
	/// </summary>
	public class AuthStorage : BaseStorage, IAuthStorage
	{
		public AuthStorage(ILoggerDispatch loggerDispatch) : base(loggerDispatch)
		{
		}

		public async Task<LibraryLogin> GetLibraryLogin(int siteId)
		{
			var logins = await GetLibraryLogins();
			// Returns null when no login matches; if duplicates exist for the site, the first in
			// stored order wins.
			return logins.Find(l => l.LibraryId == siteId);
		}

		public async Task<List<LibraryLogin>> GetLibraryLogins()
		{
			try
			{
				return await ReadLibraryLogins();
			}
			catch (Exception ex)
			{
				this.LoggerDispatch.SendException(ex);
				return new List<LibraryLogin>(); // just return an empty set, and maybe they get lucky in a few minutes.
			}
		}

		/// <summary>
		/// Unlike GetLibraryLogins, a read or parse failure throws, so AddLogin and RemoveLogin
		/// never write an empty list over the stored logins.
		/// </summary>
		private async Task<List<LibraryLogin>> ReadLibraryLogins()
		{
			var logins = await BaseStorage.GetValueFromStorage(StorageConstants.LoginsKey);
			// A missing entry yields an empty list, so callers can add to it without a null
			// check.
			return logins != null ? JsonConvert.DeserializeObject<List<LibraryLogin>>(logins.Data) : new List<LibraryLogin>();
		}

		public async Task AddLogin(LibraryLogin login)
		{
			try
			{
				var logins = await this.ReadLibraryLogins();
				// Duplicates for a library are not checked here, so repeated calls store several
				// logins for it.
				logins.Add(login);
				await BaseStorage.SetValueInStorage(LocalObjectType.Auth, JsonConvert.SerializeObject(logins), StorageConstants.LoginsKey);
			}
			catch (Exception ex)
			{
				this.LoggerDispatch.SendException(ex);
			}
		}

		public async Task RemoveLogin(int libraryId)
		{
			try
			{
				var logins = await ReadLibraryLogins();

				// there is a bug where multiple logins for the same library are getting saved.  So filter them all out.
				logins = logins.FindAll((l) => l.LibraryId != libraryId);

				// The stored entry is cleared before the filtered list is written back under the
				// same key, so the list read earlier is the only copy during this gap; a failed
				// write leaves no logins saved.
				await BlobCache.LocalMachine.Invalidate(StorageConstants.LoginsKey);
				await BaseStorage.SetValueInStorage(LocalObjectType.Auth, JsonConvert.SerializeObject(logins), StorageConstants.LoginsKey);
			}
			catch (Exception ex)
			{
				this.LoggerDispatch.SendException(ex);
			}
		}
	}
}
