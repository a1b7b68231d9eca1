/*
 * Wraps app, enterprise, statistics, category, security-profile and news operations as synchronous
 * dispatcher operations of type CommandType.HostBase, each tagged with a ManagerToServiceOpType
 * value. Every call checks the dispatcher, creates the operation, starts it and then waits for
 * completion, so the reply is in opParam.Data, an object array. Add and update calls copy the
 * returned identifiers or state back onto the caller's entity. Each Async variant runs its
 * synchronous counterpart on the thread pool through Task.Run, so exceptions surface when the task
 * is awaited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SharedLib;
using SharedLib.Commands;
using SharedLib.Dispatcher;
using Welvinex.DAL;
using Welvinex.DAL.Entities;
using ServerService;
using SharedLib.Extensions;

namespace Manager.Services
{
	using App = Welvinex.DAL.Entities.App;
	public partial class WelvinexService : PropertyChangedBase, IRemoteWelvinexService , IHostServiceAsync, IConfigurableServiceAsync , IUserServiceAsync  , IReservationService
	{
		/// <summary>
		/// Sends the whole App graph and writes the Id values from the reply back onto the caller's
		/// objects. Most children are matched by Guid, but MaxUsers and Tasks are matched by
		/// position.
		/// </summary>
		public void AppUpdate(App entity)
		{
			// Checked first so that no operation is created or sent for a null entity.
			if (entity == null)
			{
				throw new ArgumentNullException(nameof(entity));
			}

			// StartEx must come before WaitCompleteEx, and Data is read only after the wait
			// returns, when it holds the reply.
			Dispatcher.ThrowIfInvalidDispatcher();
			var opParam = Dispatcher.CreateSyncOperation(CommandType.HostBase, ManagerToServiceOpType.AppUpdateEntity,
				entity);
			opParam.StartEx();
			opParam.WaitCompleteEx();

			// The first reply element is cast with as. If it is not an App, result is null and the
			// next statement throws NullReferenceException.
			var result = (opParam.Data as object[])[0] as App;

			// Single throws unless exactly one local link has the returned Guid. Every returned
			// link must therefore exist locally, and local Guids must be unique.
			result.AppLinks.ToList().ForEach(newEntity =>
			{
				entity.AppLinks.Where(guidEntity => guidEntity.Guid == newEntity.Guid).Single().Id = newEntity.Id;
			});

			// The local exe found by Guid receives the Id, and its child collections are then
			// updated from the returned exe's children.
			result.AppExes.ToList().ForEach(newEntity =>
			{
				var oldEntity = entity.AppExes.Where(appExe => appExe.Guid == newEntity.Guid).Single();
				oldEntity.Id = newEntity.Id;
				// Matched by index: the position of maxUser in the returned list selects the local
				// element through ElementAt. For example, the returned entry at index 2 updates
				// local element 2. Both collections must be in the same order, and the local one
				// must be at least as long, or ElementAt throws.
				newEntity.MaxUsers.ToList().ForEach(maxUser =>
				{
					(oldEntity.MaxUsers.ElementAt(newEntity.MaxUsers.ToList().IndexOf(maxUser))).Id = maxUser.Id;
					oldEntity.MaxUsers.ElementAt(newEntity.MaxUsers.ToList().IndexOf(maxUser)).AppExeId = maxUser.AppExeId;
				});
				// Tasks use the same positional matching as MaxUsers, so the local and returned
				// task orders must agree.
				newEntity.Tasks.ToList().ForEach(newTask =>
				{
					oldEntity.Tasks.ElementAt(newEntity.Tasks.ToList().IndexOf(newTask)).Id = newTask.Id;
				});
				// CD images go back to Guid matching, with the same exactly-one requirement
				// enforced by Single.
				newEntity.AppExeCdImages.ToList().ForEach(newCdImage =>
				{
					oldEntity.AppExeCdImages.Where(guidEntity => guidEntity.Guid == newCdImage.Guid).Single().Id = newCdImage.Id;
				});
				// PersonalFiles holds link entries, so both sides are projected to the
				// PersonalFile they reference before matching by Guid.
				newEntity.PersonalFiles.Select(x => x.PersonalFile).ToList().ForEach(newPersonalFile =>
				{
					oldEntity.PersonalFiles.Select(x => x.PersonalFile).Where(guidEntity => guidEntity.Guid == newPersonalFile.Guid).Single().Id = newPersonalFile.Id;
				});
				newEntity.Deployments.Select(x => x.Deployment).ToList().ForEach(newDeployment =>
				{
					oldEntity.Deployments.Select(x => x.Deployment).Where(guidEntity => guidEntity.Guid == newDeployment.Guid).Single().Id = newDeployment.Id;
				});
				// A license is found by Guid through its link entry, and then its LicenseKeys are
				// matched by Guid inside that license only.
				newEntity.Licenses.Select(x => x.License).ToList().ForEach(newLicense =>
				{
					var oldLicense = oldEntity.Licenses.Select(x => x.License).Where(guidEntity => guidEntity.Guid == newLicense.Guid).Single();
					oldLicense.Id = newLicense.Id;
					newLicense.LicenseKeys.ToList().ForEach(newLicenseKey =>
					{
						oldLicense.LicenseKeys.Where(guidEntity => guidEntity.Guid == newLicenseKey.Guid).Single().Id = newLicenseKey.Id;
					});
				});
			});
		}
		/// <summary>
		/// Task.Run moves the blocking wait off the caller's thread; the entity is still updated in
		/// place.
		/// </summary>
		public Task AppUpdateAsync(App entity)
		{
			return Task.Run(() => AppUpdate(entity));
		}
		/// <summary>
		/// Returns nothing and reads no reply data, so the method completes once WaitCompleteEx
		/// returns.
		/// </summary>
		public void AppRemove(int entityId)
		{

			Dispatcher.ThrowIfInvalidDispatcher();
			var opParam = Dispatcher.CreateSyncOperation(CommandType.HostBase, ManagerToServiceOpType.AppRemoveEntity,
				entityId);
			opParam.StartEx();
			opParam.WaitCompleteEx();
		}
		public Task AppRemoveAsync(int entityId)
		{
			return Task.Run(() => AppRemove(entityId));
		}

		public void AppRename(int entityId, string newName)
		{

			Dispatcher.ThrowIfInvalidDispatcher();
			var opParam = Dispatcher.CreateSyncOperation(CommandType.HostBase, ManagerToServiceOpType.AppRenameEntity,
				entityId, newName);
			opParam.StartEx();
			opParam.WaitCompleteEx();
		}
		public Task AppRenameAsync(int entityId, string newName)
		{
			return Task.Run(() => AppRename(entityId, newName));
		}
		/// <summary>
		/// Unlike the other getters, the result may legitimately be absent.
		/// </summary>
		public AppImage AppGetImage(int entityId)
		{

			Dispatcher.ThrowIfInvalidDispatcher();
			var opParam = Dispatcher.CreateSyncOperation(CommandType.HostBase, ManagerToServiceOpType.AppGetImageEntity,
				entityId);
			opParam.StartEx();
			opParam.WaitCompleteEx();

			// An empty reply array yields null. A non-empty reply whose first element is not an
			// AppImage also yields null because of the as cast.
			return ((object[])opParam.Data).Length == 0 ? null : ((object[])opParam.Data)[0] as AppImage ;
		}

		public Task<AppImage> AppGetImageAsync(int appId)
		{
			return Task.Run(() => AppGetImage(appId));
		}

		public void AppMove(int entityId, int categoryId)
		{

			Dispatcher.ThrowIfInvalidDispatcher();
			var opParam = Dispatcher.CreateSyncOperation(CommandType.HostBase, ManagerToServiceOpType.AppMoveEntity,
				entityId, categoryId);
			opParam.StartEx();
			opParam.WaitCompleteEx();
		}
		public Task AppMoveAsync(int entityId, int newCategoryId)
		{
			return Task.Run(() => AppMove(entityId, newCategoryId));
		}

		#region AppEnterprise

		public IEnumerable<AppEnterprise> AppEnterpriseGet()
		{

			Dispatcher.ThrowIfInvalidDispatcher();
			var opParam = Dispatcher.CreateSyncOperation(CommandType.HostBase, ManagerToServiceOpType.AppEnterpriseGetEntity);
			opParam.StartEx();
			opParam.WaitCompleteEx();

			// The typed result is extracted by GetProtoResult rather than by indexing Data
			// directly.
			return GetProtoResult<IEnumerable<AppEnterprise>>(opParam);
		}
		public async Task<IEnumerable<AppEnterprise>> AppEnterpriseGetAsync()
		{
			return await Task.Run(() => AppEnterpriseGet());
		}

		/// <summary>
		/// After the wait, the new Id from the reply is stored on the caller's entity, so callers
		/// can use entity.Id once the call returns.
		/// </summary>
		public void AppEnterpriseAdd(AppEnterprise entity)
		{


			Dispatcher.ThrowIfInvalidDispatcher();
			var opParam = Dispatcher.CreateSyncOperation(CommandType.HostBase, ManagerToServiceOpType.AppEnterpriseAddEntity,
				entity);
			opParam.StartEx();
			opParam.WaitCompleteEx();

			// The first reply element is unboxed with an explicit cast, which throws
			// InvalidCastException unless it is a boxed int.
			entity.Id = (int)(opParam.Data as object[])[0];
		}
		public async Task AppEnterpriseAddAsync(AppEnterprise entity)
		{
			await Task.Run(() => AppEnterpriseAdd(entity));
		}


		public void AppEnterpriseUpdate(AppEnterprise entity)
		{

			Dispatcher.ThrowIfInvalidDispatcher();
			var opParam = Dispatcher.CreateSyncOperation(CommandType.HostBase, ManagerToServiceOpType.AppEnterpriseUpdateEntity,
				entity);
			opParam.StartEx();
			opParam.WaitCompleteEx();
		}
		public Task AppEnterpriseUpdateAsync(AppEnterprise entity)
		{
			return Task.Run(() => AppEnterpriseUpdate(entity));
		}
		public void AppEnterpriseRemove(int entityId)
		{

			Dispatcher.ThrowIfInvalidDispatcher();
			var opParam = Dispatcher.CreateSyncOperation(CommandType.HostBase, ManagerToServiceOpType.AppEnterpriseRemoveEntity,
				entityId);
			opParam.StartEx();
			opParam.WaitCompleteEx();

		}
		public Task AppEnterpriseRemoveAsync(int entityId)
		{
			return Task.Run(() => AppEnterpriseRemove(entityId));

		}

		#endregion

		#region AppStat

		/// <summary>
		/// The parameterless overload delegates with Filter.Default, so both overloads send the
		/// same operation type.
		/// </summary>
		public IEnumerable<AppStat> AppStatGet()
		{
			return AppStatGet(Filter.Default);
		}
		public Task<IEnumerable<AppStat>> AppStatGetAsync()
		{
			return Task.Run(() => AppStatGet(Filter.Default));
		}

		public IEnumerable<AppStat> AppStatGet(IEnumerable<Filter> filter)
		{

			Dispatcher.ThrowIfInvalidDispatcher();
			// The filter sequence is passed as the operation argument as given.
			var opParam = Dispatcher.CreateSyncOperation(CommandType.HostBase, ManagerToServiceOpType.AppStatGetEntity, filter);
			opParam.StartEx();
			opParam.WaitCompleteEx();

			return GetProtoResult<IEnumerable<AppStat>>(opParam);
		}
		public async Task<IEnumerable<AppStat>> AppStatGetAsync(IEnumerable<Filter> filter)
		{
			return await Task.Run(() => AppStatGet(filter));
		}
		#endregion

		#region AppCategory

		/// <summary>
		/// Takes no arguments, so the operation carries only its type.
		/// </summary>
		public IEnumerable<AppCategory> AppCategoryGet()
		{

			Dispatcher.ThrowIfInvalidDispatcher();
			var opParam = Dispatcher.CreateSyncOperation(CommandType.HostBase, ManagerToServiceOpType.AppCategoryGetEntity);
			opParam.StartEx();
			opParam.WaitCompleteEx();

			return GetProtoResult<IEnumerable<AppCategory>>(opParam);
		}
		public async Task<IEnumerable<AppCategory>> AppCategoryGetAsync()
		{
			return await Task.Run(() => AppCategoryGet());
		}



		/// <summary>
		/// Like AppEnterpriseAdd, it writes the Id returned as the first reply element back onto
		/// the entity. A non-int reply throws on the cast.
		/// </summary>
		public void AppCategoryAdd(AppCategory entity)
		{

			Dispatcher.ThrowIfInvalidDispatcher();
			var opParam = Dispatcher.CreateSyncOperation(CommandType.HostBase, ManagerToServiceOpType.AppCategoryAddEntity,
				entity);
			opParam.StartEx();
			opParam.WaitCompleteEx();

			var result = (int)(opParam.Data as object[])[0];
			entity.Id = result;
		}
		public async Task AppCategoryAddAsync(AppCategory entity)
		{
			await Task.Run(() => AppCategoryAdd(entity));
		}

		public void AppCategoryUpdate(AppCategory entity)
		{

			Dispatcher.ThrowIfInvalidDispatcher();
			var opParam = Dispatcher.CreateSyncOperation(CommandType.HostBase, ManagerToServiceOpType.AppCategoryUpdateEntity,
				entity);
			opParam.StartEx();
			opParam.WaitCompleteEx();
		}
		public async Task AppCategoryUpdateAsync(AppCategory entity)
		{
			await Task.Run(() => AppCategoryUpdate(entity));
		}

		public void AppCategoryRemove(int entityId)
		{

			Dispatcher.ThrowIfInvalidDispatcher();
			var opParam = Dispatcher.CreateSyncOperation(CommandType.HostBase, ManagerToServiceOpType.AppCategoryRemoveEntity,
				entityId);
			opParam.StartEx();
			opParam.WaitCompleteEx();
		}
		public async Task AppCategoryRemoveAsync(int entityId)
		{
			await Task.Run(() => AppCategoryRemove(entityId));
		}

		/// <summary>
		/// categoryId is nullable, and the value, including null, is forwarded unchanged as the
		/// second operation argument.
		/// </summary>
		public void AppCategoryMove(int entityId, int? categoryId)
		{

			Dispatcher.ThrowIfInvalidDispatcher();
			var opParam = Dispatcher.CreateSyncOperation(CommandType.HostBase, ManagerToServiceOpType.AppCategoryMoveEntity,
				entityId, categoryId);
			opParam.StartEx();
			opParam.WaitCompleteEx();
		}
		/// <summary>
		/// Awaits the inner task, so the returned task completes only after the dispatcher wait has
		/// finished.
		/// </summary>
		public async Task AppCategoryMoveAsync(int entityId, int? categoryId)
		{
			await Task.Run(() => AppCategoryMove(entityId, categoryId));
		}

		#endregion

		#region SecurityProfile

		public IEnumerable<SecurityProfile> SecurityProfileGet()
		{

			Dispatcher.ThrowIfInvalidDispatcher();
			var opParam = Dispatcher.CreateSyncOperation(CommandType.HostBase, ManagerToServiceOpType.SecurityProfileGetEntity);
			opParam.StartEx();
			opParam.WaitCompleteEx();

			return GetProtoResult<IEnumerable<SecurityProfile>>(opParam);
		}
		public async Task<IEnumerable<SecurityProfile>> SecurityProfileGetAsync()
		{
			return await Task.Run(() => SecurityProfileGet());
		}

		/// <summary>
		/// The first reply element is cast directly to SecurityProfile, so a reply of another type
		/// throws InvalidCastException. SyncEntity is then called on that returned profile with the
		/// caller's entity and propertiesSet.
		/// </summary>
		public void SecurityProfileAdd(SecurityProfile entity)
		{

			Dispatcher.ThrowIfInvalidDispatcher();
			var opParam = Dispatcher.CreateSyncOperation(CommandType.HostBase, ManagerToServiceOpType.SecurityProfileAddEntity,
				entity);
			opParam.StartEx();
			opParam.WaitCompleteEx();

			((SecurityProfile)(opParam.Data as object[])[0]).SyncEntity(entity, propertiesSet);


		}
		public async Task SecurityProfileAddAsync(SecurityProfile entity)
		{
			await Task.Run(() => SecurityProfileAdd(entity));

		}

		/// <summary>
		/// Ends with the same SyncEntity call as SecurityProfileAdd, using the profile returned by
		/// the update.
		/// </summary>
		public void SecurityProfileUpdate(SecurityProfile entity)
		{

			Dispatcher.ThrowIfInvalidDispatcher();
			var opParam = Dispatcher.CreateSyncOperation(CommandType.HostBase, ManagerToServiceOpType.SecurityProfileUpdateEntity,
				entity);
			opParam.StartEx();
			opParam.WaitCompleteEx();
			((SecurityProfile)(opParam.Data as object[])[0]).SyncEntity(entity, propertiesSet);
		}
		public async Task SecurityProfileUpdateAsync(SecurityProfile entity)
		{
			await Task.Run(() => SecurityProfileUpdate(entity));
		}

		/// <summary>
		/// Sends only the identifier; no reply data is read.
		/// </summary>
		public void SecurityProfileRemove(int entityId)
		{

			Dispatcher.ThrowIfInvalidDispatcher();
			var opParam = Dispatcher.CreateSyncOperation(CommandType.HostBase, ManagerToServiceOpType.SecurityProfileRemoveEntity,
				entityId);
			opParam.StartEx();
			opParam.WaitCompleteEx();
		}
		public async Task SecurityProfileRemoveAsync(int entityId)
		{
			await Task.Run(() => SecurityProfileRemove(entityId));

		}

		#endregion


		/// <summary>
		/// The first reply element is read with as instead of GetProtoResult, so a reply of another
		/// type returns null rather than throwing.
		/// </summary>
		public IEnumerable<News> NewsGet()
		{

			Dispatcher.ThrowIfInvalidDispatcher();
			var opParam = Dispatcher.CreateSyncOperation(CommandType.HostBase, ManagerToServiceOpType.NewsGetAll);
			opParam.StartEx();
			opParam.WaitCompleteEx();

			return (opParam.Data as object[])[0] as IEnumerable<News>;
		}
		/// <summary>
		/// Wraps NewsGet in Task.Run, so the blocking dispatcher wait happens on a pool thread.
		/// </summary>
		public async Task<IEnumerable<News>> NewsGetAsync()
		{
			return await Task.Run(() => NewsGet());
		}

	}
}
