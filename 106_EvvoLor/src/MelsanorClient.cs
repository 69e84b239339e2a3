/*
 * Puts one set of generic data-model operations in front of a local storage cache and a remote
 * web-service backend. Each operation takes an OperationScope, and its IsLocalOperation and
 * IsRemoteOperation flags decide which backend runs. Where both run, the cache work starts first.
 * The remote call then bumps PendingRequests, and its callback copies the server's fields onto the
 * caller's object by reflection, clears locallyModified and saves the object to the cache before
 * the response is dispatched. Synchronize pulls objects changed since the stored last-sync time,
 * merges them with ProcessSynchronizeList and stores the new sync time. It then pushes locally
 * modified objects through DeviceToCloud and pending collection membership changes through
 * SyncLocalCollectionMemberChanges. Several paths read a value set inside a cache callback right
 * after the call, so they depend on the cache invoking its callbacks before returning.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Reflection;

using EvvoLor.Backends;
using EvvoLor.DataModel;
using EvvoLor.Dispatch;

namespace EvvoLor {
	/// <summary>
	/// Responses reach callers through DispatchResponse from the MelsanorResponseDispatcher base
	/// class. When a scope has both the local and the remote flag, a callback can be invoked twice:
	/// first with the cached result and later with the server-backed one. RetrieveById and
	/// RetrieveAllHelper both work this way.
	/// </summary>
	public class MelsanorClient : MelsanorResponseDispatcher, INotifyPropertyChanged, IMelsanorClient {
		/// <summary>
		/// Local store that every operation reads and writes, created in the constructor through
		/// LocalStorageBackend.CreateLocalStorageBackend.
		/// </summary>
		internal LocalStorageBackend cache;
		/// <summary>
		/// Remote backend. UserId, BearerToken, UserCountry and Timeout on this client forward to
		/// it, and CountRemoteObjects and SynchronizeLowMem change its RequestPageSize for the
		/// length of one call.
		/// </summary>
		internal MelsanorWebServiceBackend melsanor;
		internal static Task asyncTask = null;

		/// <summary>
		/// Starts with a count of 1, so one Synchronize per client holds it at a time. A second
		/// call blocks its thread in Wait until the first releases it. SynchronizeLowMem does not
		/// take it.
		/// </summary>
		private SemaphoreSlim syncSemaphore = new SemaphoreSlim(1);

		/// <summary>
		/// The field initializer runs before either constructor body, so the backend is created
		/// with 30 through the Timeout getter. Later changes reach the backend through the setter
		/// below.
		/// </summary>
		private int _timeout = 30;
		public int Timeout {
			get { return _timeout; }
			set {
				// Only a changed value is forwarded, and only once the backend exists.
				if (_timeout != value) {
					_timeout = value;
					if (melsanor != null) {
						melsanor.Timeout = value;
					}
				}
			}
		}
		
		private int _pendingRequests = 0;
		/// <summary>
		/// Counts remote calls in flight. Each remote path increments it just before calling the
		/// backend and decrements it first thing in the backend callback, so it returns to 0 once
		/// every outstanding call has answered. The setter acts only on a real change: going from 1
		/// to 0 raises PropertyChanged and writes the completion debug line, while setting 0 again
		/// does nothing.
		/// </summary>
		public int PendingRequests {
			get { return _pendingRequests; }
			internal set {
				if (_pendingRequests != value) {
					_pendingRequests = value;
					NotifyPropertyChanged("PendingRequests");
					Debug.WriteLine((_pendingRequests == 0) ? "ALL REQUESTS COMPLETED" : String.Format("{0} request(s) pending", _pendingRequests));
				}
			}
		}

		/// <summary>
		/// The getter reads the backend without a null check. The setter also writes the static
		/// LocalStorageBackend.UserId, which every client instance shares. RetrieveUsingAccessKey
		/// and RetrieveCollectionMembersUsingAccessKey switch this value to another creator id for
		/// a while and then restore it.
		/// </summary>
		public string UserId {
			get { return melsanor.UserId; }
			set {
				if (melsanor != null && melsanor.UserId != value) {
					melsanor.UserId = value;
				}
				LocalStorageBackend.UserId = value;
			}
		}
		
		/// <summary>
		/// Kept only on the backend; a value set while melsanor is null is dropped.
		/// </summary>
		public string BearerToken {
			get { return melsanor.BearerToken; }
			set {
				if (melsanor != null && melsanor.BearerToken != value) {
					melsanor.BearerToken = value;
				}
			}
		}

		public string UserCountry {
			get { return melsanor.UserCountry; }
			set {
				if (melsanor != null && melsanor.UserCountry != value) {
					melsanor.UserCountry = value;
				}
			}
		}

		public Collection<Uri> TileUriWhitelist { get; set; }

		// List of MELSANOR public object properties that should never be synchronized remote -> device
		private static readonly IList<string> PropertySyncBlacklist = new ReadOnlyCollection<string>(
			new List<string> {
				"localId", "locallyModified",
				"localCollectionId", "localCollectionIdAdded", "localCollectionIdRemoved"
			}
		);
		
		/// <summary>
		/// Lets the storage backend pick its own database type. The internal overload below takes
		/// an explicit LocalStorageDatabaseType and is otherwise identical.
		/// </summary>
		public MelsanorClient(MelsanorEnvironment environment = MelsanorEnvironment.ExternalTestingEnvironment) {
			cache = LocalStorageBackend.CreateLocalStorageBackend();
			melsanor = new MelsanorWebServiceBackend(environment) { Timeout = Timeout };
		}

		internal MelsanorClient(LocalStorageDatabaseType dbType, MelsanorEnvironment environment = MelsanorEnvironment.ExternalTestingEnvironment) {
			cache = LocalStorageBackend.CreateLocalStorageBackend(dbType);
			melsanor = new MelsanorWebServiceBackend(environment) { Timeout = Timeout };
		}
		
		/// <summary>
		/// Registers a batch of new objects in one multi-create call. Validation failures are
		/// dispatched to the callback rather than thrown. A local-only scope writes to the cache
		/// and stops. A local-plus-remote scope writes to the cache first and stops if that fails.
		/// Any remote scope then sends the whole list to the server.
		/// </summary>
		public MelsanorRequestHandle Register<T>(List<T> localObjects, Action<MelsanorMultiCreateResponse<T>> callback, OperationScope scope = OperationScope.AutomaticScope) where T : MelsanorObject, new() {
			// Consistency checks
			var melsanorReqHandle = new MelsanorRequestHandle();
			// A null list gets ArgumentNullException and an empty list gets ArgumentException,
			// both with no cache or server work.
			if (localObjects == null || localObjects.Count == 0) {
				var errResponse = new MelsanorMultiCreateResponse<T>();
				if (localObjects == null) { errResponse.ErrorException = new ArgumentNullException(); }
				else if (localObjects.Count == 0) { errResponse.ErrorException = new ArgumentException(); }
				DispatchResponse(errResponse, callback);
				return melsanorReqHandle;
			}

			// Child data models must be registered one at a time through the single-object
			// overload, which checks each object's parent.
			if (MelsanorObject.IsAChild(typeof(T))) {
				DispatchResponse(new MelsanorMultiCreateResponse<T> { ErrorException = new InvalidOperationException("Register List not allowed for child datamodel") }, callback);
				return melsanorReqHandle;
			}

			// The local-only branch stamps the member-limit order property with the backend
			// timestamp, as the single-object overload does, and hands the caller's callback
			// straight to the cache.
			if (!scope.IsRemoteOperation()) {
				// local operation, respond locally and go on w/ remote operation if needed
				var lastmodProp = MelsanorObject.GetMemberLimitOrderProperty(typeof(T));
				foreach (var localObject in localObjects) {
					localObject.locallyModified = true;
					if (lastmodProp != null) {
						lastmodProp.SetValue(localObject, MelsanorWebServiceBackend.Timestamp(), null);
					}
				}
				cache.Register(melsanorReqHandle, localObjects, callback);
			} else if (scope.IsLocalOperation()) {
				// This branch sets no order timestamp. The cache response is captured in the
				// lambda and read as soon as Register returns, so this relies on the cache calling
				// back synchronously. A failed local register ends the operation before any
				// network call.
				foreach (var localObject in localObjects) {
					localObject.locallyModified = true;
				}	
				MelsanorMultiCreateResponse<T> registerResponse = null;
				cache.Register(melsanorReqHandle, localObjects, localResponse => { registerResponse = localResponse; });
				if (registerResponse.Status != MelsanorResponseStatus.Completed) {
					// local register fails, return straigt away
					DispatchResponse(registerResponse, callback);
					return melsanorReqHandle;
				}
			}
			
			// Reached for remote-only and combined scopes. In the combined case the objects are
			// already in the cache and flagged locallyModified.
			if (scope.IsRemoteOperation()) {
				// from this point on local success if different scope is specified
				PendingRequests++;

				melsanor.Register(melsanorReqHandle, localObjects, response => {
					PendingRequests--;
					if (response.Status != MelsanorResponseStatus.Completed) {
						DispatchResponse(response, callback, "Failed to register " + typeof(T) + " object: " + response.HttpStatusDescription);
						return;
					}
					var remoteObjects = response.Data;
					List<T> localResponseObjects = new List<T>();
					foreach (var remoteObject in remoteObjects) {
						// Each server object is matched back to the caller's object by clientId.
						// First throws if the server returns a clientId that is not in
						// localObjects.
						var localObject = localObjects.Where(o => o.clientId == remoteObject.clientId).First();
						// instanceId is nulled on the server copy, so the reflection copy below
						// clears it on the local object too.
						remoteObject.instanceId = null;
						if (scope.IsLocalOperation()) {
							SyncLocalObjectFromRemoteObject(localObject, remoteObject);
							// With local scope each synced object is marked clean and saved. The
							// dispatched list holds the caller's own instances, now carrying
							// server values, not the server copies.
							localObject.locallyModified = false;
							cache.Update(melsanorReqHandle, localObject, updateResponse => {
								if (updateResponse.Status != MelsanorResponseStatus.Completed) {
									DispatchResponse(response, callback, "Failed to register " + typeof(T) + " object: " + response.HttpStatusDescription);
								}
							});
						} else {
							SyncLocalObjectFromRemoteObject(localObject, remoteObject);
						}
						localResponseObjects.Add(localObject);
					}
					response.Data = localResponseObjects;
					DispatchResponse(response, callback);
				});
			}
			return melsanorReqHandle;
		}

		/// <summary>
		/// Same flow as the list overload for one object. With local scope, the final response
		/// comes from cache.Update rather than from a direct dispatch.
		/// </summary>
		public MelsanorRequestHandle Register<T>(T localObject, Action<MelsanorResponse<T>> callback, OperationScope scope = OperationScope.AutomaticScope) where T : MelsanorObject, new() {
			var melsanorReqHandle = new MelsanorRequestHandle();

			// Consistency checks
			if (localObject == null) {
				DispatchResponse(new MelsanorResponse<T> { ErrorException = new ArgumentNullException() }, callback);
				return melsanorReqHandle;
			}

			if (MelsanorObject.IsAChild(typeof(T))) {
				var childrenData = localObject as IMelsanorChildObject;
				// A child object needs a parent with a non-empty id and a non-empty type. For
				// example, a parent whose type is empty fails here before any storage work.
				if (childrenData == null || childrenData.parent == null || string.IsNullOrEmpty(childrenData.parent.id) || string.IsNullOrEmpty(childrenData.parent.type)) {
					DispatchResponse(new MelsanorResponse<T> { ErrorException = new InvalidOperationException("Attemping to register child datamodel without parent id or type") }, callback);
					return melsanorReqHandle;
				}
			}

			if (!scope.IsRemoteOperation()) {
				// mark local obj as locally modified
				localObject.locallyModified = true;

				// this will push the object to the bottom of the lastmod RetrieveAll queue. If DM has a Limit configuration, will also enforce the Limit
				var lastmodProp = MelsanorObject.GetMemberLimitOrderProperty(typeof(T));
				if (lastmodProp != null) {
					lastmodProp.SetValue(localObject, MelsanorWebServiceBackend.Timestamp(), null);
				}
				cache.Register(melsanorReqHandle, localObject, callback);
			} else if (scope.IsLocalOperation()) {
				// mark local obj as locally modified
				localObject.locallyModified = true;

				MelsanorResponse<T> registerResponse = null;
				// As in the list overload, the captured local response is read right after the
				// call, so a failed cache register stops the operation before the server is
				// contacted.
				cache.Register(melsanorReqHandle, localObject, localResponse => { registerResponse = localResponse; });
				if (registerResponse.Status != MelsanorResponseStatus.Completed) {
					// local register fails, return straigt away
					DispatchResponse(registerResponse, callback);
					return melsanorReqHandle;
				}
			}

			if (scope.IsRemoteOperation()) {
				// from this point on local success if different scope is specified
				PendingRequests++;

				melsanor.Register(melsanorReqHandle, localObject, response => {
					PendingRequests--;
					if (response.Status != MelsanorResponseStatus.Completed) {
						DispatchResponse(response, callback, string.Format("Failed to register {0} object: {1}", MelsanorObject.MelsanorTypeName(typeof(T)), response.HttpStatusDescription));
						return;
					}
					// The server copy's values are copied onto the caller's object, so the
					// caller's reference is what the callback finally receives in both branches.
					T remoteObject = response.Data;
					if (scope.IsLocalOperation()) {
						SyncLocalObjectFromRemoteObject(localObject, remoteObject);
						localObject.locallyModified = false;
						cache.Update(melsanorReqHandle, localObject, callback);
					} else {
						SyncLocalObjectFromRemoteObject(localObject, remoteObject);
						response.Data = localObject;
						DispatchResponse(response, callback);
					}
				});
			}
			return melsanorReqHandle;
		}

		/// <summary>
		/// Rejects data models that do not support sync, then delegates to RetrieveAllHelper with
		/// the default filter for T.
		/// </summary>
		public MelsanorRequestHandle RetrieveAll<T>(Action<MelsanorListResponse<T>> callback, OperationScope scope = OperationScope.AutomaticScope) where T : MelsanorObject, new() {
			// Consistency checks
			if (!MelsanorObject.SupportsSync(typeof(T)))
			{
				var emptyRequestHandle = new MelsanorRequestHandle();
				var errResponse = new MelsanorListResponse<T>();
				errResponse.ErrorException = new InvalidOperationException("Data  model: " + MelsanorObject.MelsanorTypeName(typeof(T)) + " is not Synchronizeable & cannot be used with RetrieveAll ");
				DispatchResponse(errResponse, callback);
				// For AutomaticScope the same error response is dispatched a second time.
				if (scope == OperationScope.AutomaticScope)
				{
					DispatchResponse(errResponse, callback);
				}

				return emptyRequestHandle;
			}

		   // For a soft-delete type this is FilterOptions.Deleted; otherwise it is None.
		   FilterOptions filter = GetDefaultFilterForType(typeof(T));

			return RetrieveAllHelper(callback, scope, filter);
		}
		
		/// <summary>
		/// Shared by RetrieveAll and RetrieveChildren. With local scope the cached list goes to the
		/// callback at once. With remote scope the server list follows, and if local scope is also
		/// set it is merged into the cache first, so a combined scope calls the callback twice.
		/// </summary>
		private MelsanorRequestHandle RetrieveAllHelper<T>(Action<MelsanorListResponse<T>> callback, OperationScope scope = OperationScope.AutomaticScope, FilterOptions filter = FilterOptions.None) where T : MelsanorObject, new() {
			var melsanorReqHandle = new MelsanorRequestHandle();
			// local retrieve & return all
			if (scope.IsLocalOperation()) {
				cache.RetrieveAll(melsanorReqHandle, callback, filter);
			}
			if (scope.IsRemoteOperation()) {
				PendingRequests++;
				melsanor.RetrieveAll<T>(melsanorReqHandle, response => {
					PendingRequests--;
					if (response.Status != MelsanorResponseStatus.Completed) {
						DispatchResponse(response, callback, string.Format("Failed to retrieve {0}: {1}, ", typeof(T).Name, response.HttpStatusDescription));
						return;
					}
						
					// update local cache 
					if (scope.IsLocalOperation()) {
						var remoteObjects = response.Data;
						List<T> localObjects = new List<T>();
						// Each server object is looked up in the cache by server id, then by
						// clientId for an object this cache holds under its client id. Unmatched
						// objects are registered; matched ones take the server values and are
						// saved.
						foreach(var remoteObject in remoteObjects) {
							// The merged list is dispatched right after the loop, so it contains
							// only what these cache callbacks added before returning.
							cache.RetrieveById<T>(melsanorReqHandle, remoteObject.id, cacheResponse => {
								T localObject = cacheResponse.Data;
								if (localObject == null) {
									T prevRegistered = cache.LocalMelsanorObject<T>(remoteObject.clientId);
									if (prevRegistered == null) {
										// Retrieved remote object not in cache, register 
										cache.Register(melsanorReqHandle, remoteObject, registerResponse => {
											if (registerResponse.Status == MelsanorResponseStatus.Completed) {
												localObjects.Add(registerResponse.Data);
											}
										});
									} else {
										// Retrieved remote object registered locally before, save updated copy
										SyncLocalObjectFromRemoteObject(prevRegistered, remoteObject);
										// Unlike the by-id branch below, this branch leaves
										// locallyModified as it was.
										cache.Update(melsanorReqHandle, prevRegistered);
										localObjects.Add(prevRegistered);
									}
								}
								else {
									// Retrieved remote object already in cache, save updated copy
									SyncLocalObjectFromRemoteObject(localObject, remoteObject);
									localObject.locallyModified = false;  //reset since object is now in sync w/Server data
									cache.Update(melsanorReqHandle, localObject);
									localObjects.Add(localObject);
								}
							});
						}
						response.Data = localObjects;
						DispatchResponse(response, callback);
					} else {
						DispatchResponse(response, callback);
					}
				}, filter);
			}
			return melsanorReqHandle;
		}

		/// <summary>
		/// A null id gets ArgumentNullException and an empty id gets ArgumentException, both
		/// dispatched rather than thrown.
		/// </summary>
		public MelsanorRequestHandle RetrieveById<T>(string id, Action<MelsanorResponse<T>> callback, OperationScope scope = OperationScope.AutomaticScope) where T : MelsanorObject, new() {
			var melsanorReqHandle = new MelsanorRequestHandle();

			// Consistency checks
			if (String.IsNullOrEmpty(id)) {
				var errResponse = new MelsanorResponse<T>();
				if (id == null) { errResponse.ErrorException = new ArgumentNullException(); } 
				else if (id == "") { errResponse.ErrorException = new ArgumentException(); }
				DispatchResponse(errResponse, callback);
				return melsanorReqHandle;
			}

			// local retrieve & return
			if (scope.IsLocalOperation()) {
				// With local scope the cached object, or the cache's failure, is delivered first.
				cache.RetrieveById(melsanorReqHandle, id, callback);
			}

			if (scope.IsRemoteOperation()) {
				// from this point on local success if different scope is specified
				PendingRequests++;

				// update from remote
				melsanor.RetrieveById<T>(melsanorReqHandle, id, response => {
					PendingRequests--;
					if (response.Status != MelsanorResponseStatus.Completed) {
						DispatchResponse(response, callback, string.Format("Failed to retrieve {0} by id: {1}, ", typeof(T).Name, response.HttpStatusDescription));
						return;
					}
					// The server result is saved into the cache: registered if absent, otherwise
					// copied over the cached object and marked clean. It is then delivered again
					// through the cache callback.
					if (scope.IsLocalOperation()) {
						T remoteObject = response.Data;
						cache.RetrieveById<T>(melsanorReqHandle, remoteObject.id, cacheResponse => {
							T localObject = cacheResponse.Data;
							if (localObject == null) {
								// Retrieved object from remote not in cache yet, save local copy
								cache.Register(melsanorReqHandle, remoteObject, callback);
							} else {
								// Retrieved remote object already in cache, save updated copy
								SyncLocalObjectFromRemoteObject(localObject, remoteObject);
								localObject.locallyModified = false;  //reset since object is now in sync w/Server data
								cache.Update(melsanorReqHandle, localObject, callback);
							}
						});
					} else {
						DispatchResponse(response, callback);
					}
				});
			}
			return melsanorReqHandle;
		}

		/// <summary>
		/// Any local scope marks the object locallyModified before anything else. That flag is what
		/// DeviceToCloud later looks for.
		/// </summary>
		public MelsanorRequestHandle Update<T>(T localObject, Action<MelsanorResponse<T>> callback, OperationScope scope = OperationScope.AutomaticScope) where T : MelsanorObject, new() {
			var melsanorReqHandle = new MelsanorRequestHandle();

			// Consistency checks
			if (localObject == null) {
				DispatchResponse(new MelsanorResponse<T> { ErrorException = new ArgumentNullException() }, callback);
				return melsanorReqHandle;
			}

			if (scope.IsLocalOperation()) {
				// mark local obj as locally modified
				localObject.locallyModified = true;
				// Exactly LocalScope stamps the member-limit order property, saves to the cache
				// with the caller's callback and returns. Other local scopes save without a
				// callback or timestamp and continue to the server.
				if (scope == OperationScope.LocalScope) {
					// !!! do this any time a lastModified attribute is set on a member of a MemberLimit DM !!!
					PropertyInfo lastmodProp = MelsanorObject.GetMemberLimitOrderProperty(typeof(T));
					if (lastmodProp != null) {
						lastmodProp.SetValue(localObject, MelsanorWebServiceBackend.Timestamp(), null);
					}
					cache.Update(melsanorReqHandle, localObject, callback);

					return melsanorReqHandle;
				}
				cache.Update(melsanorReqHandle, localObject);
			}

			if (scope.IsRemoteOperation()) {
				// If Unregistered object, return error response asynchronously
				if (localObject.id == null) {
					// An object without a server id cannot be updated remotely. If local scope is
					// set and it has a cache row (localId > 0), the call reports Completed with
					// the object, which stays flagged locallyModified in the cache for
					// DeviceToCloud to register later. Otherwise the result is an
					// ArgumentException.
					var response = new MelsanorResponse<T>();
					if (scope.IsLocalOperation() && localObject.localId > 0) {
						response.Status = MelsanorResponseStatus.Completed;
						response.Data = localObject;
					} else {
						response.ErrorException = new ArgumentException("Trying to update an object which is not registered");
					}
					DispatchResponse(response, callback);
					return melsanorReqHandle;
				}
				
				// from this point on local success if different scope is specified
				PendingRequests++;

				melsanor.Update(melsanorReqHandle, localObject, response => {
					PendingRequests--;

					T remoteObject = response.Data;
					// Success needs both a Completed status and a non-null object. Any other
					// response falls through to the failure dispatch with the HTTP description.
					if (response.Status == MelsanorResponseStatus.Completed && remoteObject != null) {
						// update local copy of the object
						if (scope.IsLocalOperation() && localObject.localId > 0) {
							SyncLocalObjectFromRemoteObject(localObject, remoteObject);
							localObject.locallyModified = false;
							cache.Update(melsanorReqHandle, localObject, callback);
							return;
						} 
						
						SyncLocalObjectFromRemoteObject(localObject, remoteObject);
						response.Data = localObject;
						DispatchResponse(response, callback);
						return;
					}
					DispatchResponse(response, callback, string.Format("Failed to update {0}: {1}, ", typeof(T).Name, response.HttpStatusDescription));
				});
			}
			return melsanorReqHandle;
		}

		/// <summary>
		/// Sets deleted and routes through Update, so a soft delete is an ordinary update carrying
		/// the flag. The typed update response is wrapped into an untyped MelsanorResponse for the
		/// caller. The returned handle is a new one, separate from the handle Update creates.
		/// </summary>
		private MelsanorRequestHandle SoftDelete<T>(T localObject, Action<MelsanorResponse> callback, OperationScope scope = OperationScope.AutomaticScope) where T : MelsanorObject, new() {
			var melsanorReqHandle = new MelsanorRequestHandle();

			// Consistency checks
			if (localObject == null) { throw new ArgumentNullException(); }
			if (!MelsanorObject.SupportsSoftDelete(typeof(T))) {
				DispatchResponse(new MelsanorResponse { ErrorException = new ArgumentException("The object does not support soft deletes") }, callback);
				return melsanorReqHandle;
			}
			localObject.deleted = true;
			Update(localObject,
				updateResponse => {
					var delResponse = new MelsanorResponse(updateResponse);
					DispatchResponse(delResponse, callback);
				}, scope
			);
			return melsanorReqHandle;
		}

		/// <summary>
		/// Removes the cache row when local scope is set and the object has a cache row. It deletes
		/// on the server only when the object has a server id and remote scope is set.
		/// </summary>
		internal MelsanorRequestHandle HardDelete<T>(T localObject, Action<MelsanorResponse> callback, OperationScope scope = OperationScope.AutomaticScope) where T : MelsanorObject, new() {
			var melsanorReqHandle = new MelsanorRequestHandle();

			// Consistency checks
			if (localObject == null) { throw new ArgumentNullException(); }

			var deleteResponse = new MelsanorResponse();

			// Delete local copy of the object
			if (scope.IsLocalOperation() && localObject.localId > 0) {
				// The cache response replaces deleteResponse through the callback and is read just
				// below, so the cache delete is expected to have called back by then.
				cache.Delete(melsanorReqHandle, localObject, cacheResponse => { deleteResponse = cacheResponse; });
			}
			// If Unregistered object, return straigt away
			if (localObject.id == null || !scope.IsRemoteOperation()) {
				deleteResponse.Status = MelsanorResponseStatus.Completed;
				DispatchResponse(deleteResponse, callback);
				return melsanorReqHandle;
			}

			// from this point on local success if different scope is specified
			PendingRequests++;

			melsanor.Delete(melsanorReqHandle, localObject, backendResponse => {
				PendingRequests--;
				if (backendResponse.Status != MelsanorResponseStatus.Completed) {
					DispatchResponse(backendResponse, callback, string.Format("Failed to delete {0}: {1}, ", typeof(T).Name, backendResponse.HttpStatusDescription));
					return;
				}
				DispatchResponse(backendResponse, callback);
			});

			return melsanorReqHandle;
		}

		// Delete an object from local storage and CLOUD
		// If object supports soft deletes, marks it as deleted and updates it, otherwise destroys it
		public MelsanorRequestHandle Delete<T>(T localObject, Action<MelsanorResponse> callback, OperationScope scope = OperationScope.AutomaticScope) where T : MelsanorObject, new() {
			// Consistency checks
			if (localObject == null) { 
				DispatchResponse(new MelsanorResponse { ErrorException = new ArgumentNullException() }, callback);
				return new MelsanorRequestHandle();
			}

			// A soft delete needs a server id. For example, a new object with id null is
			// hard-deleted from the cache even if its type supports soft deletes.
			if (MelsanorObject.SupportsSoftDelete(typeof(T)) && localObject.id != null) {
				return SoftDelete<T>(localObject, callback, scope);
			} else {
				return HardDelete<T>(localObject, callback, scope);
			}
		}
		
		/// <summary>
		/// Deletes every T object for the user from the cache and, depending on scope, from the
		/// server. LocalScope ends after the cache delete; other local scopes delete from the cache
		/// without a callback and then call the server.
		/// </summary>
		public MelsanorRequestHandle DeleteUserData<T>(Action<MelsanorResponse> callback, OperationScope scope = OperationScope.AutomaticScope) where T : MelsanorObject, new() {
			var melsanorReqHandle = new MelsanorRequestHandle();

			if (scope.IsLocalOperation()) {
				// Resets the stored last-sync time for T to 0 directly through the cache, because
				// UpdateLastSyncTime ignores values not above 0. The next Synchronize then asks
				// the server for everything since 0.
				cache.UpdateLastSyncTime<T>(UserId, 0);
				if (scope == OperationScope.LocalScope) {
					cache.DeleteUserData<T>(melsanorReqHandle, callback);
					return melsanorReqHandle;
				}
				cache.DeleteUserData<T>(melsanorReqHandle);
			}

			if (scope.IsRemoteOperation()) {
				// from this point on local success if different scope is specified
				PendingRequests++;

				melsanor.DeleteUserData<T>(melsanorReqHandle, response => {
					PendingRequests--;
					if (response.Status != MelsanorResponseStatus.Completed) {
						DispatchResponse(response, callback, string.Format("Failed to delete all {0} objects: {1}", MelsanorObject.MelsanorTypeName(typeof(T)), response.HttpStatusDescription));
						return;
					}
					
					DispatchResponse(response, callback);
				});
			}
			return melsanorReqHandle;
		}
		
		/// <summary>
		/// Follows Update's pattern. LocalScope records the membership in the cache only. A
		/// combined scope records it, checks the synchronous result and then calls the server.
		/// After server success, the object is refreshed and the collection id is recorded through
		/// UpdateLocalCollectionAddedId before the final cache save.
		/// </summary>
		public MelsanorRequestHandle AddToCollection<T>(Collection collection, T localObject, Action<MelsanorResponse<T>> callback, OperationScope scope = OperationScope.AutomaticScope) where T : MelsanorObject, new() {
			var melsanorReqHandle = new MelsanorRequestHandle();

			// Consistency checks
			if (collection == null || localObject == null) { 
				DispatchResponse(new MelsanorResponse<T> { ErrorException = new ArgumentNullException() }, callback);
				return melsanorReqHandle;
			}

			if (!MelsanorObject.SupportsCollections(typeof(T))) {
				DispatchResponse(new MelsanorResponse<T> { ErrorException = new NotSupportedException("Object can not be added to Collection") }, callback);
				return melsanorReqHandle;
			}

			if (scope.IsLocalOperation()) {
				if (scope == OperationScope.LocalScope) {
					cache.AddToCollection(melsanorReqHandle, collection, localObject, callback);
					return melsanorReqHandle;
				}

				// The cache response is captured and read right after the call, so a failed local
				// add stops the operation before any server call.
				MelsanorResponse<T> addToColResponse = null;
				cache.AddToCollection(melsanorReqHandle, collection, localObject, localResponse => { addToColResponse = localResponse; });
				if (addToColResponse.Status != MelsanorResponseStatus.Completed) {
					// local add to collection fails, return straigt away
					DispatchResponse(addToColResponse, callback);
					return melsanorReqHandle;
				}
			}

			if (scope.IsRemoteOperation()) {
				// If Unregistered object, return error response asynchronously
				if (localObject.id == null) {
					var response = new MelsanorResponse<T>();
					// As in Update, an object with a cache row but no server id reports Completed
					// without a server call.
					if (scope.IsLocalOperation() && localObject.localId > 0) {
						response.Status = MelsanorResponseStatus.Completed;
						response.Data = localObject;
					} else {
						response.ErrorException = new ArgumentException("Trying to add an object to collection that was not registered");
					}
					DispatchResponse(response, callback);
					return melsanorReqHandle;
				}

				// from this point on local success if different scope is specified
				PendingRequests++;

				melsanor.AddToCollection(melsanorReqHandle, collection, localObject, response => {
					PendingRequests--;

					T remoteObject = response.Data;
					if (response.Status == MelsanorResponseStatus.Completed && remoteObject != null) {
						// update local copy of the object
						if (scope.IsLocalOperation() && localObject.localId > 0) {
							SyncLocalObjectFromRemoteObject(localObject, remoteObject);
							// The collection's formatId value is recorded as added for this object
							// before the cache save, which delivers the final response.
							cache.UpdateLocalCollectionAddedId(localObject, collection.formatId());
							cache.Update(melsanorReqHandle, localObject, callback);
							return;
						} 
						
						SyncLocalObjectFromRemoteObject(localObject, remoteObject);
						response.Data = localObject;
						DispatchResponse(response, callback);
						return;
					}
					DispatchResponse(response, callback, string.Format("Failed to add {0} object to collection: {1}, ", typeof(T).Name, response.HttpStatusDescription));
				});
			}
			return melsanorReqHandle;
		}
		
		/// <summary>
		/// Mirror of AddToCollection for removal. On server success it records the collection id
		/// through UpdateLocalCollectionRemovedId.
		/// </summary>
		public MelsanorRequestHandle RemoveFromCollection<T>(Collection collection, T localObject, Action<MelsanorResponse<T>> callback, OperationScope scope = OperationScope.AutomaticScope) where T : MelsanorObject, new() {
			var melsanorReqHandle = new MelsanorRequestHandle();
		
			// Consistency checks
			if (collection == null || localObject == null) { 
				DispatchResponse(new MelsanorResponse<T> { ErrorException = new ArgumentNullException() }, callback);
				return melsanorReqHandle;
			}

			if (!MelsanorObject.SupportsCollections(typeof(T))) {
				DispatchResponse(new MelsanorResponse<T> { ErrorException = new NotSupportedException("Object can not be deleted from Collection") }, callback);
				return melsanorReqHandle;
			}

			if (scope.IsLocalOperation()) {
				if (scope == OperationScope.LocalScope) {
					cache.RemoveFromCollection(melsanorReqHandle, collection, localObject, callback);
					return melsanorReqHandle;
				}

				MelsanorResponse<T> remFromColResponse = null;
				cache.RemoveFromCollection(melsanorReqHandle, collection, localObject, localResponse => { remFromColResponse = localResponse; });
				if (remFromColResponse.Status != MelsanorResponseStatus.Completed) {
					// local remove from collection fails, return straigt away
					DispatchResponse(remFromColResponse, callback);
					return melsanorReqHandle;
				}
			}

			if (scope.IsRemoteOperation()) {
				// If Unregistered object, return error response asynchronously
				if (localObject.id == null) {
					var response = new MelsanorResponse<T>();
					if (scope.IsLocalOperation() && localObject.localId > 0) {
						response.Status = MelsanorResponseStatus.Completed;
						response.Data = localObject;
					} else {
						response.ErrorException = new ArgumentException("Trying to remove an object from collection that was not registered");
					}
					DispatchResponse(response, callback);
					return melsanorReqHandle;
				}

				// from this point on local success if different scope is specified
				PendingRequests++;

				melsanor.RemoveFromCollection(melsanorReqHandle, collection, localObject, response => {
					PendingRequests--;

					T remoteObject = response.Data;
					if (response.Status == MelsanorResponseStatus.Completed && remoteObject != null) {
						// update local copy of the object
						if (scope.IsLocalOperation() && localObject.localId > 0) {
							SyncLocalObjectFromRemoteObject(localObject, remoteObject);
							cache.UpdateLocalCollectionRemovedId(localObject, collection.formatId());
							cache.Update(melsanorReqHandle, localObject, callback);
							return;
						} 
						
						SyncLocalObjectFromRemoteObject(localObject, remoteObject);
						response.Data = localObject;
						DispatchResponse(response, callback);
						return;
					}
					DispatchResponse(response, callback, string.Format("Failed to remove {0} object from collection: {1}, ", typeof(T).Name, response.HttpStatusDescription));
				});
			}
			return melsanorReqHandle;
		}

		/// <summary>
		/// These helpers read the cache synchronously and return directly. They take no scope, make
		/// no server call and do not touch PendingRequests.
		/// </summary>
		public T LocalMelsanorObject<T>(int localId) where T : MelsanorObject, new() {
			return cache.LocalMelsanorObject<T>(localId);
		}

		public List<T> RetrieveCollectionMembers<T>(Collection collection) where T : MelsanorObject, new() {
			return cache.RetrieveCollectionMembers<T>(collection);
		}
		
		public List<Collection> RetrieveCollections<T>(T localObject) where T : MelsanorObject, new() {
			return cache.RetrieveCollections<T>(localObject);
		}
		
		/// <summary>
		/// Applies the same default filter as RetrieveAll, so soft-delete types are counted with
		/// FilterOptions.Deleted.
		/// </summary>
		public int Count<T>() where T : MelsanorObject, new() {
			var filter = GetDefaultFilterForType(typeof(T));
			return cache.Count<T>(filter);
		}
		
		/// <summary>
		///  Queries cloud for object counts & updates the LocalStorage dataModel.RemoteObjectCountKey column to reflect the
		///  new remote object count for each collection object containing datamodel type T. 
		/// </summary>
		internal void SyncServerCollectionInfoToDevice<T>() where T : MelsanorObject, new() {
			cache.SyncServerCollectionInfoToDevice<T>();
		}

		internal int CountLocallyModified<T>() where T : MelsanorObject, new() {
			return cache.CountLocallyModified<T>();
		}
		
		/// <summary>
		/// Asks the server for T objects changed since the stored last-sync time. Any allOrSince
		/// value other than SinceLastSync keeps lastSyncTime at 0. A missing UserId is dispatched
		/// as an error before anything is read.
		/// </summary>
		internal MelsanorRequestHandle CountRemoteObjects<T>(CountAllOrSinceLastSync allOrSince, Action<MelsanorListResponse<T>> callback) where T : MelsanorObject, new() {
			var melsanorReqHandle = new MelsanorRequestHandle();

			long lastSyncTime = 0;
			if(String.IsNullOrEmpty(UserId)) {
				DispatchResponse(new MelsanorListResponse<T> { ErrorException = new InvalidOperationException("UserId not specified before synchronizing") }, callback);
				return melsanorReqHandle;
			}
			
			if (allOrSince == CountAllOrSinceLastSync.SinceLastSync) {
				lastSyncTime = cache.RetrieveLastSyncTime<T>(UserId);
			}
			// A negative value from the cache is treated as a failed read of the sync time.
			if (lastSyncTime < 0) {
				DispatchResponse(new MelsanorListResponse<T> { ErrorException = new Exception("Unable to retrieve lastSyncTime") }, callback);
				return melsanorReqHandle;
			}
			
			// Determine which filter to use
			FilterOptions filter = GetDefaultFilterForType(typeof(T));

			// save/set the last requestPageSize setting 
			int saveReqPageSize = melsanor.RequestPageSize;
			// The previous page size is saved above and restored first thing in the callback, so
			// the change lasts only for this request.
			melsanor.RequestPageSize = 1;

			// from this point on local failure is as important as cloud failure, it prohibits proceeding w/Sync
			PendingRequests++;
			melsanor.RetrieveAllSince<T>(melsanorReqHandle, retrieveResponse => {
				PendingRequests--;
				melsanor.RequestPageSize = saveReqPageSize;
				if (retrieveResponse.Status != MelsanorResponseStatus.Completed) {
					DispatchResponse(retrieveResponse, callback, string.Format("Failed to retrieve {0}: {1}, ", typeof(T).Name, retrieveResponse.HttpStatusDescription));
					return;
				}

				DispatchResponse(retrieveResponse, callback);
			}, filter, lastSyncTime);
			return melsanorReqHandle;
		}
		
		/// <summary>
		/// Example: for a type that supports soft deletes the result is None | Deleted, which is
		/// Deleted; for any other type it stays None.
		/// </summary>
		private FilterOptions GetDefaultFilterForType(Type T) {
			FilterOptions filter = FilterOptions.None;
			if (MelsanorObject.SupportsSoftDelete(T)) {
				filter |= FilterOptions.Deleted;
			}
			return filter;
		}
		
		/// <summary>
		/// Copies each writable public property of the local object's runtime type from the remote
		/// object, nulls included. Names in PropertySyncBlacklist are skipped, so localId,
		/// locallyModified and the local collection ids keep their local values while server fields
		/// such as id and deleted are overwritten.
		/// </summary>
		internal void SyncLocalObjectFromRemoteObject(MelsanorObject localObject, MelsanorObject remoteObject) {
			if (localObject == null || remoteObject == null) {
				throw new ArgumentNullException();
			}
			var localType = localObject.GetType();

			// The property list comes from localObject's type, so remoteObject must be that type
			// or derived from it for GetValue to succeed.
			var properties = localType.GetProperties().Where(p => p.CanWrite).ToList();
			foreach (var property in properties)
			{
				if (!PropertySyncBlacklist.Contains(property.Name))
				{
					property.SetValue(localObject, property.GetValue(remoteObject, null), null);
				}
			}
		}
		
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// The handler is copied to a local before the null check, so a subscriber removed between
		/// the check and the call does not cause a null invocation.
		/// </summary>
		private void NotifyPropertyChanged(String propertyName) {
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null) {
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Static, so all client instances share them. RetrieveChildren writes the parent pair and
		/// RetrieveCollectionMembersUsingAccessKey writes accessKeyFilterId just before starting a
		/// request with the ChildOfParent or UseAccessKey filter. A later call overwrites them.
		/// </summary>
		internal static string parentFilterType;
		internal static string parentFilterId;
		internal static string accessKeyFilterId;

		/// <summary>
		/// Retrieves the children of a given parent. T must be a child model and both parent values
		/// must be non-empty; otherwise the error is dispatched, and dispatched again for
		/// AutomaticScope.
		/// </summary>
		public MelsanorRequestHandle RetrieveChildren<T>(string parentType,string parentId,Action<MelsanorListResponse<T>> callback, OperationScope scope = OperationScope.AutomaticScope) where T : MelsanorObject, new()
		{
			if (!MelsanorObject.IsAChild(typeof(T)) || String.IsNullOrEmpty(parentId) || String.IsNullOrEmpty(parentType))
			{
				MelsanorRequestHandle emptyRequestHandle = new MelsanorRequestHandle();

				MelsanorListResponse<T> errResponse = new MelsanorListResponse<T>();
				errResponse.ErrorException = new InvalidOperationException("Attemping to RetrieveChildren of non-Child type: " + MelsanorObject.MelsanorTypeName(typeof(T)) + " or missing parent id or parent type parms");
				DispatchResponse(errResponse, callback);
				if (scope == OperationScope.AutomaticScope)
				{
					DispatchResponse(errResponse, callback);
				}

				return emptyRequestHandle;
			}

			FilterOptions filter = GetDefaultFilterForType(typeof(T));
			// ChildOfParent is added on top of the default filter, so soft-delete child types keep
			// Deleted as well.
			filter |= FilterOptions.ChildOfParent;

			parentFilterType = parentType;
			parentFilterId = parentId;

			return RetrieveAllHelper(callback, scope, filter);
		}

		/// <summary>
		/// Looks an object up through an access key id instead of its own id. The local leg finds
		/// the cached AccessKey with creator filtering disabled and uses its parent.id for a second
		/// cache lookup of T. The remote leg sends the key id with UseAccessKey. With local scope,
		/// the result is then cached under the object's creator, together with a new AccessKey
		/// record when the object was not cached before.
		/// </summary>
		public MelsanorRequestHandle RetrieveUsingAccessKey<T>(string accessKeyId, Action<MelsanorResponse<T>> callback, OperationScope scope = OperationScope.AutomaticScope) where T : MelsanorObject, new()
		{
			var melsanorReqHandle = new MelsanorRequestHandle();

			// Consistency checks
			if (String.IsNullOrEmpty(accessKeyId))
			{
				var errResponse = new MelsanorResponse<T>();
				if (accessKeyId == null) { errResponse.ErrorException = new ArgumentNullException(); }
				else if (accessKeyId == "") { errResponse.ErrorException = new ArgumentException(); }
				DispatchResponse(errResponse, callback);
				return melsanorReqHandle;
			}

			// local retrieve & return
			if (scope.IsLocalOperation())
			{			
				//This will return an AccessKey with CreatorID = ParentClassCreatorId, so can't use CreatorId field as filter,
				//Instead return parent AK instance, so we have the parent id to use with the next RetrieveById 
				cache.RetrieveById<AccessKey>(melsanorReqHandle, accessKeyId, response => {
					//now check if we found the AK
					
					if (response.Status == MelsanorResponseStatus.Completed)
						{
							// A found key leads to T by its parent id, again ignoring the creator.
							// A failed key lookup is re-dispatched as a T response that carries
							// only the status.
							cache.RetrieveById(melsanorReqHandle, response.Data.parent.id, callback, FilterOptions.IgnoreCreatorId);
						}
					else
						{
							//set the response to type<T>
							DispatchResponse(new MelsanorResponse<T> { Status = response.Status}, callback);
						};
					}, FilterOptions.IgnoreCreatorId);
			}

			if (scope.IsRemoteOperation())
			{
				// from this point on local success if different scope is specified
				FilterOptions filter = GetDefaultFilterForType(typeof(T));
				// UseAccessKey is combined with the default filter, so the id passed to the
				// server's RetrieveById is the access key id, not the object's id.
				filter |= FilterOptions.UseAccessKey;
				PendingRequests++;

				// update from remote
				melsanor.RetrieveById<T>(melsanorReqHandle, accessKeyId, response =>
				{
					PendingRequests--;
					if (response.Status != MelsanorResponseStatus.Completed)
					{
						DispatchResponse(response, callback, string.Format("Failed to retrieve {0} by id: {1}, ", typeof(T).Name, response.HttpStatusDescription));
						return;
					}
					if (scope.IsLocalOperation())
					{
						T remoteObject = response.Data;
						string priorUserId = UserId;
					   
						//The remote objects creator must be equal to the localcollection objects creator
						UserId = remoteObject.creatorId;
						T localObject = cache.RetrieveObjectByMelsanorIdWithUserId<T>(remoteObject.id, remoteObject.creatorId, FilterOptions.None);
						if (localObject == null)
						{							
							//Cache it as AccessKey<First>
							 AccessKey responseColl = new AccessKey();
							 responseColl.id = accessKeyId;
							 responseColl.parent = new Parent();
							 responseColl.parent.id = remoteObject.id;
							 responseColl.parent.type = MelsanorObject.MelsanorTypeName(typeof(T));
							 responseColl.creatorId = remoteObject.creatorId;

 							 // Registered without a callback, so a failure to store the key record
 							 // does not change the response.
 							 cache.Register<AccessKey>(melsanorReqHandle, responseColl);

							// Retrieved object from remote not in cache yet, save local copy
							cache.Register(melsanorReqHandle, remoteObject,
							registerResponse =>
							{								
							   //Mirror the response to agree with signature
								response.Status = registerResponse.Status;
								// The cache callbacks copy their status, data and message into the
								// server response. That response is dispatched after UserId is
								// restored, so this relies on the callback having already run.
								response.Data = registerResponse.Data;
								response.ErrorMessage = registerResponse.ErrorMessage;
							});
						}
						else
						{
                            SyncLocalObjectFromRemoteObject(localObject, remoteObject);
                            localObject.locallyModified = false;  //reset since object is now in sync w/Server data
                            cache.Update(melsanorReqHandle, localObject,
                            updateResponse =>
                            {                                
							   //Mirror the response to agree with signature
							   response.Status = updateResponse.Status;
							   response.Data = updateResponse.Data;
							   response.ErrorMessage = updateResponse.ErrorMessage;
							});
						}
						UserId = priorUserId;
						DispatchResponse(response, callback);
					}
					else
					{
						DispatchResponse(response, callback);
					}
				},filter);       
			}
			return melsanorReqHandle;
		}

		/// <summary>
		/// Returns true when it has dispatched the response itself, and false when the caller
		/// should go on to process the data. A failed status is dispatched with the HTTP
		/// description.
		/// </summary>
		private bool EmptyCollectionResponseHelper<T>(string accessKeyId, MelsanorListResponse<T> response, Action<MelsanorListResponse<T>> callback) where T : MelsanorObject, new()
		{
			if (response.Status != MelsanorResponseStatus.Completed)
			{
				DispatchResponse(response, callback, string.Format("Failed to retrieve {0}: {1}, ", typeof(T).Name, response.HttpStatusDescription));
				return true;
			}
			// An empty or null result is checked remotely by resolving the key as a Collection
			// key. If that lookup fails, the empty response becomes an Error with
			// InvalidOperationException; otherwise the empty list is passed on unchanged.
			if (response.Data == null || response.Data.Count == 0)
			{
			   //Handle case where we have an AccessKey for a datamodel that was deleted.
			   //AccessKey is still cached, but the parent not..need to reset the dmLastSync for only this dmType collections
			   RetrieveUsingAccessKey<Collection>(accessKeyId, checkCollectionResponse =>
				{
					if (checkCollectionResponse.Status != MelsanorResponseStatus.Completed)
					{
						response.ErrorException = new InvalidOperationException("Invalid Accesskey Or Not Child of Collection");
						response.Status = MelsanorResponseStatus.Error;
						DispatchResponse(response, callback);
						return;
					}
					//There was no datamodel type of T that was a child of the collection,
					//so DM was deleted and only AccessKey for that type still might exist locally, leavingthe collection sync date up for refresh
					//nothing to do, but return.
					DispatchResponse(response, callback);
				   },OperationScope.RemoteScope);

				return true;
			}
			return false;
		}


		/// <summary>
		/// Fetches the members of a collection reached through an access key. The local leg
		/// resolves the collection with RetrieveUsingAccessKey in LocalScope and returns its cached
		/// members. When both legs run, the server members are written into the cache under the
		/// collection creator's UserId and added to the collection. A remote-only scope returns the
		/// server list unchanged.
		/// </summary>
		public MelsanorRequestHandle RetrieveCollectionMembersUsingAccessKey<T>(string accessKeyId, Action<MelsanorListResponse<T>> callback, OperationScope scope = OperationScope.AutomaticScope) where T : MelsanorObject, new()
		{
			var melsanorReqHandle = new MelsanorRequestHandle();
			// Consistency checks
			if (String.IsNullOrEmpty(accessKeyId))
			{
				var errResponse = new MelsanorListResponse<T>();
				if (accessKeyId == null) { errResponse.ErrorException = new ArgumentNullException(); }
				else if (accessKeyId == "") { errResponse.ErrorException = new ArgumentException(); }
				DispatchResponse(errResponse, callback);
				return melsanorReqHandle;
			}

			// local retrieve & return
			if (scope.IsLocalOperation())
			{
				//Local Access key is the CreatorId for the collections      			
 				 RetrieveUsingAccessKey<Collection>(accessKeyId, responseCollection =>
				  {
					  // A key that resolves to no collection becomes an Error response; otherwise
					  // the members are read from the cache synchronously.
					  MelsanorListResponse<T> response = new MelsanorListResponse<T>();
					 if (responseCollection.Status == MelsanorResponseStatus.Completed)
					 {                     
						 Collection collection = responseCollection.Data;
						 
						response.Data = cache.RetrieveCollectionMembers<T>(collection);							
                        response.Status = MelsanorResponseStatus.Completed;
					   }
					 else   //no matching collection with ak
					   {                     
						 response.ErrorException = new InvalidOperationException("Invalid Accesskey Or Not Child of Collection");
						 response.Status = MelsanorResponseStatus.Error;
					   }
					 DispatchResponse(response, callback);
					 return;					  
					},OperationScope.LocalScope);				  
			} 
			
			if(scope.IsRemoteOperation() && scope.IsLocalOperation())
			{
				var requestHandle = new MelsanorRequestHandle();

				// from this point on local success if different scope is specified
				PendingRequests++;
			 
				// Only UseAccessKey is set here, without the default soft-delete filter; the key
				// id travels through the static accessKeyFilterId.
				FilterOptions filter = FilterOptions.UseAccessKey;
				accessKeyFilterId = accessKeyId;				

				// update from remote using the collectionAK
				melsanor.RetrieveAll<T>(melsanorReqHandle, response =>
							{
								PendingRequests--;

								// Failed and empty server results end here, dispatched by the
								// helper.
								if (EmptyCollectionResponseHelper(accessKeyId, response, callback))
								{
									return;
								}
								
								// This works since paging happens inside retrieve rather than lazy loading when useer iterates through objects,
								// Hence the populate is fairly synchonous and does not return till all objects are retrieved
								// Now update the cache so the operation remains persistent
								T remoteObject;
								T localObject;
								List<T> localObjects = new List<T>();

								// In AutomaticScope, RetrieveUsingAccessKey can call back twice,
								// once from each leg. numResponse counts the calls, and
								// bResponseDispatched lets the first successful call do the cache
								// work and dispatch. A failure is reported only on the second call
								// and only if nothing was dispatched. For example, a cache miss
								// followed by a server miss gives exactly one error response.
								bool bResponseDispatched = false;
								int numResponse = 0;

								//Will always return a AK, either for the child object or a stale AK
								RetrieveUsingAccessKey<Collection>(accessKeyId, responseCollection =>
								 {                            
									Collection collection;
									numResponse++;

									// Object deleted but AK stale, mostly happens with lastSync for cache
									if (responseCollection.Status != MelsanorResponseStatus.Completed)
									{
										if ((numResponse == 2) && (!bResponseDispatched))
										{
											DispatchResponse(response, callback, string.Format("Failed to retrieve {0} using Accesskey:{1}, {2}, ",
											typeof(Collection).Name, accessKeyId, response.HttpStatusDescription));
										}
										return;                                   
									}

									collection = responseCollection.Data;


									//Only once has to save the data
									if (bResponseDispatched)
									return;
									bResponseDispatched = true;

									string priorId = UserId;
									// The collection's creator stands in as UserId while members
									// are looked up and saved, and priorId restores it before
									// dispatch.
									UserId = collection.creatorId; //this simulates the creatorId of the Child-Collection

								localObjects = new List<T>();

									foreach (var child in response.Data)
									{
										// Each member is found by server id and creator, then by
										// clientId. New members are registered and linked to the
										// collection in the cache. Existing ones take the server
										// values, have their collection id marked synced and are
										// saved.
										localObject = cache.RetrieveObjectByMelsanorIdWithUserId<T>(child.id, child.creatorId, FilterOptions.None);
										if (localObject == null)
										{
											remoteObject = cache.LocalMelsanorObject<T>(child.clientId);
											if (remoteObject == null)
											{
												// Retrieved object from remote not in cache yet, save local copy
												cache.Register(melsanorReqHandle, child,
												registerResponse =>
												{
												if (registerResponse.Status == MelsanorResponseStatus.Completed)
													{
														// The cache link is added here with an empty
														// callback, so a failed link does not remove the
														// member from the result.
														localObjects.Add(registerResponse.Data);

														//This is not called by DM level, hence have to add refs to collection at this level
														cache.AddToCollection(melsanorReqHandle, collection, registerResponse.Data,
															responseAddToColl =>
															{
															});
													}
												});
											}
											else
											{
												SyncLocalObjectFromRemoteObject(remoteObject, child);
												cache.UpdateLocalCollectionId(remoteObject); //mark as synced
												cache.Update(melsanorReqHandle, remoteObject);
												localObjects.Add(remoteObject);
											}
										}
										else
										{
											SyncLocalObjectFromRemoteObject(localObject, child);
											localObject.locallyModified = false;  //reset since object is now in sync w/Server data
											cache.UpdateLocalCollectionId(localObject); //mark as synced                                        
											cache.Update(melsanorReqHandle, localObject);
											localObjects.Add(localObject);
										}
									}
									UserId = priorId;
									response.Data = localObjects;
									DispatchResponse(response, callback);
								},OperationScope.AutomaticScope);                   
							}, filter);
			}
			
			// Remote operation only
			if (scope.IsRemoteOperation() && !scope.IsLocalOperation())
			{
				// from this point on local success if different scope is specified
				PendingRequests++;
				
				// The remote-only leg skips the cache entirely, with the same empty-result
				// handling as the combined leg.
				FilterOptions filter = FilterOptions.None;
				filter |= FilterOptions.UseAccessKey;
				accessKeyFilterId = accessKeyId;

				// update from remote
				melsanor.RetrieveAll<T>(melsanorReqHandle, response =>
				{
					PendingRequests--;
						//Handle case where we have an AccessKey for a datamodel that was deleted.
						
					if (EmptyCollectionResponseHelper(accessKeyId, response, callback))
					{
						return;
					}
					
					DispatchResponse(response, callback);
				}, filter);
			}
			return melsanorReqHandle;
		}


		/// <summary>
		/// Builds its result entirely from cached AccessKey records read with ExcludeCreatorId, and
		/// makes no server call. If T is AccessKey, the records themselves are returned. Otherwise,
		/// keys whose parent.type equals T's data model name are resolved to cached T objects under
		/// each key's creator id, and keys whose object is not cached are skipped.
		/// </summary>
		public MelsanorRequestHandle RetrieveShared<T>(Action<MelsanorListResponse<T>> callback) where T : MelsanorObject, new()
		{
			var requestHandle = new MelsanorRequestHandle();

			// In Every operation we can override creatorId with the id included in the AK
			// Need to do this to clear the creatorId FilterOption
			FilterOptions filter = FilterOptions.ExcludeCreatorId;
						
			var melsanorResponse = new MelsanorListResponse<T>();
			melsanorResponse.RequestHandle = requestHandle;
			List<AccessKey> listAK = null;
			
			cache.RetrieveAll<AccessKey>(requestHandle, retrieveAllAKResponse =>
			{
				melsanorResponse.Status = retrieveAllAKResponse.Status;
				melsanorResponse.ErrorMessage = retrieveAllAKResponse.ErrorMessage;
				listAK = retrieveAllAKResponse.Data;

				if ((typeof(T) == typeof(AccessKey)) && retrieveAllAKResponse.Status == MelsanorResponseStatus.Completed)
				{
				  if (listAK != null)
					{
						// T is AccessKey in this branch, so the runtime List<AccessKey> is a
						// List<T> and the cast succeeds.
						var derivList = listAK as List<T>;
						if(derivList != null)
						{
							melsanorResponse.Data = derivList;
						}						
					}
				}
				else if (retrieveAllAKResponse.Status == MelsanorResponseStatus.Completed && listAK != null && listAK.Count() > 0)
				{
					var childAKs = listAK.Where(child => child.parent != null && child.parent.type.Equals(MelsanorObject.MelsanorTypeName(typeof(T))));
						foreach (var child in childAKs)
					{
						var localObject = cache.RetrieveObjectByMelsanorIdWithUserId<T>(child.parent.id, child.creatorId, FilterOptions.None);
						if (localObject != null)
						{
							melsanorResponse.Data.Add(localObject);
						}
					}
				}
				else if (retrieveAllAKResponse.Status == MelsanorResponseStatus.Completed)
				{
					//No Results, so return empty list
					melsanorResponse.Data = new List<T>();
				}

				// Status and message come from the AccessKey read, so a failed read reaches the
				// caller with that status and no data set here.
				DispatchResponse(melsanorResponse, callback);
			},
			filter);

			return requestHandle;
		}

		public bool IsSynchronizing
		{
			// CurrentCount is 0 while a Synchronize holds the semaphore and 1 when it is free.
			get { return syncSemaphore.CurrentCount <= 0; }
		}

		/// <summary>
		/// Pulls changes since the last sync in pages of 5 and merges each page through
		/// ProcessSynchronizeList as it arrives, releasing each page's lists and forcing garbage
		/// collection in between. It does not take syncSemaphore, enforce member limits or sync
		/// collection info. After the last page it stores the sync time if every page succeeded,
		/// restores the page size and pushes local changes.
		/// </summary>
		internal MelsanorRequestHandle SynchronizeLowMem<T>(Action<MelsanorResponse> callback) where T : MelsanorObject, new(){
		 
			var melsanorReqHandle = new MelsanorRequestHandle();
			if(String.IsNullOrEmpty(UserId)) {
				DispatchResponse(new MelsanorResponse { ErrorException = new InvalidOperationException("UserId not specified before synchronizing") }, callback);
				return melsanorReqHandle;
			}
			
			long lastSyncTime = cache.RetrieveLastSyncTime<T>(UserId);
			if (lastSyncTime < 0) {
				DispatchResponse(new MelsanorResponse { ErrorException = new Exception("Unable to retrieve lastSyncTime") }, callback);
				return melsanorReqHandle;
			}
			long newSyncTime = -1; 
			
			// Determine which filter to use
			bool cacheIsEmpty = false;
			bool softDeleteSupported = MelsanorObject.SupportsSoftDelete(typeof(T));
			// cacheIsEmpty is fixed to false here, so the Deleted filter option is not applied to
			// the pull.
			FilterOptions softDeletedFilter = (cacheIsEmpty && softDeleteSupported) ? FilterOptions.Deleted : FilterOptions.None;

			int newObjects = 0; int updatedObjects = 0; int deletedObjects = 0;

			// save/set the last requestPageSize setting 
			int saveReqPageSize = melsanor.RequestPageSize;
			melsanor.RequestPageSize = 5;

			melsanor.RetrieveEachPage<T>(melsanorReqHandle,
				pageResponse => // handle each response page of this operation
				{

					MelsanorSynchronizeResponse<T> response = ProcessSynchronizeList(melsanorReqHandle, pageResponse);

					// Counts add up across pages. For example, pages with 2 and 3 new objects give
					// newObjects 5, reported later as "Synchronized 5/…".
					newObjects += response.New.Count;
					updatedObjects += response.Updated.Count;
					deletedObjects += response.Deleted.Count;

					// Each page overwrites newSyncTime, so the last page's timestamp wins. With no
					// pages it stays -1, and UpdateLastSyncTime skips storing it.
					newSyncTime = response.Timestamp;

					pageResponse.Data.Clear();
					pageResponse = null;

					  response.New.Clear();
					  response.Updated.Clear();
					  response.Deleted.Clear();
					 response = null;

					// Collect, wait for finalizers and collect again, so objects released by
					// finalizers are reclaimed in the second pass.
					System.GC.Collect();
					System.GC.WaitForPendingFinalizers();
					System.GC.Collect();



				},
				successAllPages => // after all pages of the operation are handled
				{

					MelsanorResponse response = new MelsanorResponse();
					if (successAllPages)
					{

						response.Status = MelsanorResponseStatus.Completed;
						response.HttpStatusDescription = String.Format("Synchronized {0}/{1}/{2}", newObjects, updatedObjects, deletedObjects);
					}
					else
					{

						response.Status = MelsanorResponseStatus.Error;
						response.HttpStatusDescription = "Failed to synchronize";
					}

					if (successAllPages)
					{
						UpdateLastSyncTime<T>(newSyncTime);
					}
					melsanor.RequestPageSize = saveReqPageSize;

					System.GC.Collect();
					System.GC.WaitForPendingFinalizers();
					System.GC.Collect();

					// Local changes are pushed only after the pull, so objects the pull just
					// refreshed are not sent back.
					DeviceToCloud<T>(melsanorReqHandle, 
					localChangesResponse =>
					{

						// Help with memory
						localChangesResponse.Data.Clear();
						// The pushed list is cleared and dropped before the status check; only the
						// status is used afterwards.
						localChangesResponse.Data = null;

						if (localChangesResponse.Status == MelsanorResponseStatus.Completed)
						{
							DispatchResponse(response, callback);
						}
						else
						{
							MelsanorSynchronizeResponse<T> pushResponse = new MelsanorSynchronizeResponse<T>(localChangesResponse);                            
							DispatchResponse(pushResponse, (Action<MelsanorSynchronizeResponse<T>>) callback, string.Format("Failed to synchronize local {0}", typeof(T).Name));
						}
					});
					},
				softDeletedFilter, lastSyncTime);
			return melsanorReqHandle;
	   }
	
		
		/// <summary>
		/// Full two-way sync for T. Wait blocks the calling thread while another Synchronize holds
		/// the semaphore. Each exit path releases it before dispatching, so a callback can start
		/// another sync without deadlock.
		/// </summary>
		public MelsanorRequestHandle Synchronize<T>(Action<MelsanorSynchronizeResponse<T>> callback) where T : MelsanorObject, new() {
		   var melsanorReqHandle = new MelsanorRequestHandle();

		  
		  int semCount = syncSemaphore.CurrentCount;
		  syncSemaphore.Wait();
                                          
			if (!MelsanorObject.SupportsSync(typeof(T))) {
				var respErr = new MelsanorSynchronizeResponse<T>();   
				respErr.ErrorException = new InvalidOperationException("Data  model: " + MelsanorObject.MelsanorTypeName(typeof(T)) + " is not Synchronizeable");
				syncSemaphore.Release();
				DispatchResponse(respErr, callback);
				return melsanorReqHandle;
			}
			
			if(String.IsNullOrEmpty(UserId)) {
				MelsanorSynchronizeResponse<T> respErr =new MelsanorSynchronizeResponse<T>();  
				respErr.ErrorException = new InvalidOperationException("UserId not specified before synchronizing");
				syncSemaphore.Release();
				DispatchResponse(respErr, callback);
				return melsanorReqHandle;
			}
			
			long lastSyncTime = cache.RetrieveLastSyncTime<T>(UserId);
			if (lastSyncTime < 0) {
				MelsanorSynchronizeResponse<T> respErr =new MelsanorSynchronizeResponse<T>();  
				respErr.ErrorException = new Exception("Unable to retrieve lastSyncTime");
				syncSemaphore.Release();
				DispatchResponse(respErr, callback);
				
				return melsanorReqHandle;
			}
			
			// Determine which filter to use
			bool cacheIsEmpty = !cache.HasRemoteObjects<T>();
			bool softDeleteSupported = MelsanorObject.SupportsSoftDelete(typeof(T));
			FilterOptions softDeletedFilter = (cacheIsEmpty && softDeleteSupported) ? FilterOptions.Deleted : FilterOptions.None;

			// from this point on local failure is as important as cloud failure, it prohibits proceeding w/Sync
			PendingRequests++;
			melsanor.RetrieveAllSince<T>(melsanorReqHandle, retrieveResponse => {
				PendingRequests--;
				MelsanorSynchronizeResponse<T> response = null;
				if (retrieveResponse.Status != MelsanorResponseStatus.Completed) {
					response = new MelsanorSynchronizeResponse<T>(retrieveResponse);
					syncSemaphore.Release();
					DispatchResponse(response, callback, string.Format("Failed to synchronize {0}: {1}, ", typeof(T).Name, response.HttpStatusDescription));
					return;
				}
					
				List<T> syncedObjects = new List<T>();

				// Cache is empty, so register server response objects into cache
				if (cacheIsEmpty)
				{
					// With an empty cache there is nothing to compare, so every server object is
					// registered in one batch and reported as New.
					response = new MelsanorSynchronizeResponse<T>(retrieveResponse);
					cache.Register(melsanorReqHandle, retrieveResponse.Data, registerResponse =>
					{
						if (registerResponse.Status == MelsanorResponseStatus.Completed)
						{
							response.New.AddRange(registerResponse.Data);
						}
					});

				}

				else
				{
					// A non-empty cache goes through the per-object comparison, which leaves
					// locally modified objects for the push below.
					response = ProcessSynchronizeList(melsanorReqHandle, retrieveResponse);

				}

				// Member limits and server collection info are applied after the merge and before
				// the sync time is stored.
				if (MelsanorObject.SupportsMemberLimit(typeof(T))) {
					cache.EnforceMemberLimit<T>(0);
				}
				if (MelsanorObject.SupportsCollections(typeof(T))) {
					cache.SyncServerCollectionInfoToDevice<T>();
				}
				
				// The pull's server timestamp becomes the next lastSyncTime; values not above 0
				// are not stored.
				UpdateLastSyncTime<T>(retrieveResponse.Timestamp);

				// Runs only after the pull has been merged, so the semaphore stays held until the
				// push finishes.
				DeviceToCloud<T>(melsanorReqHandle, localChangesResponse => {
					if (localChangesResponse.Status == MelsanorResponseStatus.Completed) {
							syncSemaphore.Release();
							DispatchResponse(response, callback);
					} else {
						MelsanorSynchronizeResponse<T> pushResponse = new MelsanorSynchronizeResponse<T>(localChangesResponse);
						syncSemaphore.Release();
						DispatchResponse(pushResponse, callback, string.Format("Failed to synchronize local {0}", typeof(T).Name));
					}
				});
			}, softDeletedFilter, lastSyncTime);
			return melsanorReqHandle;
		}

		/// <summary>
		/// Stores positive timestamps in the cache for the current UserId. For the data model named
		/// favoritePlace, it also sends a FavoritesUser record keyed by UserId and carrying the
		/// timestamp to the server. This runs whether or not the timestamp was positive. If the
		/// update is not Completed it falls back to registering the record, and that result is
		/// discarded.
		/// </summary>
		private void UpdateLastSyncTime<T>(long lastSyncTime) where T : MelsanorObject, new() {
					if (lastSyncTime > 0) {
					cache.UpdateLastSyncTime<T>(UserId, lastSyncTime);
				}

			string dmName = MelsanorObject.MelsanorTypeName(typeof(T));
			if (dmName == "favoritePlace")
			{
				var favUser = new FavoritesUser();
				favUser.lastSyncTime = lastSyncTime;
				favUser.id = UserId;
				Update(favUser, updResponse =>
								{
									if (updResponse.Status != MelsanorResponseStatus.Completed)
									{
										Register(favUser, regResponse => { }, OperationScope.RemoteScope);
									}
								}, OperationScope.RemoteScope);

			}
		}
			
		/// <summary>
		/// Merges one list of server objects into the cache and sorts them into New, Updated and
		/// Deleted. New objects are registered in one batch and updated ones saved in one batch
		/// after the loop. Both lists are filled inside cache callbacks, so this expects
		/// RetrieveById to call back before returning.
		/// </summary>
		private MelsanorSynchronizeResponse<T> ProcessSynchronizeList<T>(MelsanorRequestHandle melsanorReqHandle, MelsanorListResponse<T> retrieveResponse) where T : MelsanorObject, new() {
			List<T> newObjects = new List<T>();
			List<T> updatedObjects = new List<T>();
			var response = new MelsanorSynchronizeResponse<T>(retrieveResponse);
			foreach (T remoteObject in retrieveResponse.Data) {
				cache.RetrieveById<T>(melsanorReqHandle, remoteObject.id, cacheResponse => {
					// Compare response object to cache
					T localObject = cacheResponse.Data;
					if (localObject == null) {
						// A by-id miss is looked up again by clientId, to find an object this
						// cache holds under its client id.
						T prevRegistered = cache.LocalMelsanorObject<T>(remoteObject.clientId);
						// A server object that is deleted and has no local match is skipped
						// entirely.
						if (prevRegistered == null && remoteObject.deleted != true) {
							// Object is not in new or existing objects, add to new objects list
							newObjects.Add(remoteObject);
						}
						// A locally modified one (also one deleted here, which RetrieveById does not
						// see) is left for DeviceToCloud as well.
						if(prevRegistered != null && !prevRegistered.locallyModified) {
							// A clientId match is refreshed and saved at once rather than batched,
							// unless it is locally modified, in which case DeviceToCloud handles
							// it.
							SyncLocalObjectFromRemoteObject(prevRegistered, remoteObject);
							cache.Update(melsanorReqHandle, prevRegistered);
							response.Updated.Add(prevRegistered);
						}
					} else {
						// Compare response object to p_cache (without list update)
						if (remoteObject.deleted) {
							// Object is marked as deleted on the server, move from updated objects to deleted objects
							SyncLocalObjectFromRemoteObject  (localObject, remoteObject);
							// A deleted server object is copied in, which sets deleted locally,
							// saved with the updates and reported under Deleted instead of
							// Updated. This happens even when the cached object is locally
							// modified.
							updatedObjects.Add(localObject);
							response.Deleted.Add(localObject);
						} else if (!localObject.locallyModified) {
							// If not locally modified, refresh object & add to udpated objects
							SyncLocalObjectFromRemoteObject(localObject, remoteObject);
							updatedObjects.Add(localObject);
							response.Updated.Add(localObject);
						}
						// If locally modified, does nothing, will be handled by DeviceToCloud afterwards
					}
				});
			}
			// register new objects
			if (newObjects.Count > 0) {
				cache.Register(melsanorReqHandle, newObjects,
					  registerResponse => {
					if (registerResponse.Status == MelsanorResponseStatus.Completed) {
						response.New.AddRange(registerResponse.Data);
					}
					// The new-object list is released inside the register callback.
					newObjects.Clear();
					newObjects = null;

				});
			}
			// update updated objects
			if (updatedObjects.Count > 0) {
				// One batch update covers refreshed and deleted objects found by server id.
				cache.Update(melsanorReqHandle, updatedObjects);
				updatedObjects.Clear();
				updatedObjects = null;
			}
			return response;
		}
		
		/// <summary>
		/// Pushes every cached T object flagged locallyModified. Objects without a server id go in
		/// one Register call and the rest in one Update each. When every push has answered,
		/// collection membership changes are synced and the callback receives
		/// locallyModifiedResponse, so the status it carries is that of the cache read, not of the
		/// pushes.
		/// </summary>
		private void DeviceToCloud<T>(MelsanorRequestHandle melsanorReqHandle, Action<MelsanorListResponse<T>> callback) where T : MelsanorObject, new() {
			// Submit locally modified objects to server and save updated object back to local storage
			cache.RetrieveLocallyModified<T>(melsanorReqHandle, locallyModifiedResponse => {
				if (locallyModifiedResponse.Status != MelsanorResponseStatus.Completed) {
					// Handle Error
					callback(locallyModifiedResponse);
					return;
				}
				var locallyModifiedData = locallyModifiedResponse.Data;

				var newModifiedObjects = locallyModifiedData.Where(lmo => lmo.id == null).ToList();
				var updatedModifiedObjects = locallyModifiedData.Where(lmo => lmo.id != null).ToList();
				// Example: 3 objects with ids and 2 without give 3 + 1 = 4, because the two new
				// objects go in a single Register call. With 0, the collection changes still run
				// before the callback.
				int opCount = updatedModifiedObjects.Count() + (newModifiedObjects.Count() > 0 ? 1 : 0);
				if (opCount == 0) {
					SyncLocalCollectionMemberChanges<T>(() => callback(locallyModifiedResponse));
					return;
				}

				// submit "PUT" ops for all updated objects
				Action<MelsanorResponse<T>> updateCallback = response => {
					// opCount drops on failure too, so completion is still reached. A failed
					// object keeps its flag and is picked up again by the next sync.
					--opCount;
					if (response.Status == MelsanorResponseStatus.Completed) {
						var localObject = response.Data;
						localObject.locallyModified = false;
						cache.Update(melsanorReqHandle, response.Data);
					}
					if (opCount == 0) {
						SyncLocalCollectionMemberChanges<T>(() => callback(locallyModifiedResponse));
					}
				};
				foreach (var updatedObject in updatedModifiedObjects) {
					Update(updatedObject, updateCallback, OperationScope.RemoteScope);
				}

				// submit "POST" op for newly created objects
				Action<MelsanorMultiCreateResponse<T>> registerCallback = response => {
					--opCount;
					if (response.Status == MelsanorResponseStatus.Completed) {
						// update local register IDs for all objs in response
						foreach (var localObject in response.Data) {
							localObject.locallyModified = false;
						}

						cache.Update(melsanorReqHandle, response.Data);
					}
					if (opCount == 0) {
						SyncLocalCollectionMemberChanges<T>(() => callback(locallyModifiedResponse));
					}
				};
				if (newModifiedObjects.Count() > 0) {
					// The list Register in RemoteScope copies server values, including ids, onto
					// these same instances. registerCallback then marks them clean and saves them.
					Register(newModifiedObjects, registerCallback, OperationScope.RemoteScope);
				}
			});
		}
		
		/// <summary>
		/// Pushes the collection adds and removes recorded in the cache for members of T. The total
		/// number of changes is counted first, and the callback runs at once when there are none.
		/// </summary>
		private void SyncLocalCollectionMemberChanges<T>(Action callback) where T : MelsanorObject, new() {
			var lastSyncModifiedMembers = cache.RetrieveMembersWithCollectionChanges<T>();
			// callback & return if no modiified collections exist
			int opCount = 0;
			if (lastSyncModifiedMembers.Count == 0) {
				callback();
				return;
			}

			foreach (var member in lastSyncModifiedMembers) {
				var collectionsToBeAddedTo = cache.RetrieveCollectionsChangesForMember(member, true);
				var collectionsToBeRemovedFrom = cache.RetrieveCollectionsChangesForMember(member, false);
				// Example: member A with 2 adds and 1 remove and member B with 1 add give opCount
				// 4.
				opCount += collectionsToBeAddedTo.Count + collectionsToBeRemovedFrom.Count;
			}
			if (opCount == 0) {
				callback();
				return;
			}

			// Members run in parallel, but each member's adds finish before its removes start.
			// Each finished half subtracts its own count, and the callback fires when the total
			// reaches 0.
			foreach (var member in lastSyncModifiedMembers) {
				var collectionsToBeAddedTo = cache.RetrieveCollectionsChangesForMember(member, true);
				var collectionsToBeRemovedFrom = cache.RetrieveCollectionsChangesForMember(member, false);
				
				// Abort if object has no pending changes
				if (collectionsToBeAddedTo.Count <= 0 && collectionsToBeRemovedFrom.Count <= 0) { continue; }
				
				// trigger Add/RemoveFromCollection updates in parallel
				SyncAddToCollectionChanges(collectionsToBeAddedTo, member, () => {
					opCount -= collectionsToBeAddedTo.Count;
					this.SyncRemoveFromCollectionChanges(collectionsToBeRemovedFrom, member, () => {
						opCount -= collectionsToBeRemovedFrom.Count;
						if (opCount == 0) {
							callback();
						}
					});
				});
			}
		}
		
		/// <summary>
		/// Adds the object to each collection one at a time, recursing on a shrinking copy of the
		/// list, and calls back once the list is empty. For example, 3 collections give 3 remote
		/// calls and then the callback.
		/// </summary>
		private void SyncAddToCollectionChanges<T>(List<Collection> collections, T melsanorObject, Action callback) where T : MelsanorObject, new() {
			if (collections.Count == 0) {
				callback();
				return;
			}

			List<Collection> remainingCollections = new List<Collection>(collections);
			Collection collectionToAddTo = remainingCollections.First();
			remainingCollections.Remove(collectionToAddTo);
			this.AddToCollection(
				collectionToAddTo,
				melsanorObject,
				response => {
					if (response.Status == MelsanorResponseStatus.Completed) {
						// update local copy of the object
						cache.Update(null, response.Data);
						// On success the object is saved with a null request handle and the
						// collection's formatId value is recorded as added. A failure does not
						// stop the remaining collections.
						cache.UpdateLocalCollectionAddedId(response.Data, collectionToAddTo.formatId());
					}
					SyncAddToCollectionChanges(remainingCollections, melsanorObject, callback);
				},
				OperationScope.RemoteScope
			);
		}

		/// <summary>
		/// Mirror of SyncAddToCollectionChanges for removals. Collections are handled one at a
		/// time, and on success the collection id is recorded as removed.
		/// </summary>
		private void SyncRemoveFromCollectionChanges<T>(List<Collection> collections, T melsanorObject, Action callback) where T : MelsanorObject, new() {
			if (collections.Count == 0) {
				callback();
				return;
			}

			List<Collection> remainingCollections = new List<Collection>(collections);
			Collection collectionToRemoveFrom = remainingCollections.First();
			remainingCollections.Remove(collectionToRemoveFrom);
			this.RemoveFromCollection(
				collectionToRemoveFrom,
				melsanorObject,
				response => {
					if (response.Status == MelsanorResponseStatus.Completed) {
						// update local copy of the object
						cache.Update(null, response.Data);
						cache.UpdateLocalCollectionRemovedId(response.Data, collectionToRemoveFrom.formatId());
					}
					SyncRemoveFromCollectionChanges(remainingCollections, melsanorObject, callback);
				},
				OperationScope.RemoteScope
			);
		}
	}
}
