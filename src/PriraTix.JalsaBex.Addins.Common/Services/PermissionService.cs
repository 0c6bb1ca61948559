/*
 * Answers whether the current user may view, create, edit or archive issues and add models or
 * sheets in the selected project. When the permission-model flag is on and a capability snapshot
 * for the exact hub, project and user selection is held, the answer comes from that snapshot.
 * Otherwise it falls back to the project role, or to true for viewing. LoadForSelectedProjectAsync
 * fetches the snapshot, joins a load already running for the same selection, and arms a one-shot
 * timer that reloads after each attempt.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;

using PriraTix.JalsaBex.Addins.Common.Exceptions;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;

using log4net;

namespace PriraTix.JalsaBex.Addins.Common.Services;

public class PermissionService : IPermissionService, IDisposable
{
    private static readonly ILog Logger = LogManager.GetLogger(typeof(PermissionService));

    private const string PERMISSION_MODEL_FLAG_KEY = "permission-model";

    private readonly object loadSynchronizationRoot = new();
    private readonly INkPermissionClient nkPermissionClient;
    private readonly ICurrentProjectAndHubContextProvider projectAndHubContextProvider;
    private readonly ICurrentUserProvider currentUserProvider;
    private readonly IFeatureFlagsCache featureFlagsCache;
    private readonly ISessionManager sessionManager;
    private readonly Dispatcher dispatcher;
    private readonly Timer refreshTimer;

    private Task inFlightLoad;
    private string inFlightKey;
    // Written on service callbacks/main thread, read on background threads; volatile makes that visible.
    private volatile Snapshot current;

    public PermissionService(
        INkPermissionClient nkPermissionClient,
        ICurrentProjectAndHubContextProvider projectAndHubContextProvider,
        ICurrentUserProvider currentUserProvider,
        IFeatureFlagsCache featureFlagsCache,
        ISessionManager sessionManager,
        Dispatcher dispatcher)
    {
        this.nkPermissionClient = nkPermissionClient;
        this.projectAndHubContextProvider = projectAndHubContextProvider;
        this.currentUserProvider = currentUserProvider;
        this.featureFlagsCache = featureFlagsCache;
        this.sessionManager = sessionManager;
        this.dispatcher = dispatcher;
        // The timer is created disarmed and is only ever armed as a one-shot with an infinite
        // period, so each load decides whether another tick happens.
        this.refreshTimer = new Timer(OnRefreshTimerTick, null, System.Threading.Timeout.InfiniteTimeSpan, System.Threading.Timeout.InfiniteTimeSpan);
        // This is unsubscribed in Dispose; otherwise the session manager keeps a reference to this
        // service and calls it after disposal.
        this.sessionManager.LoggedOut += OnLoggedOut;
    }

    protected virtual TimeSpan RefreshInterval => TimeSpan.FromMinutes(1.0);

    public bool CanViewIssue()
    {
        if (featureFlagsCache.IsFeatureEnabled(PERMISSION_MODEL_FLAG_KEY)
            && TryHasCapability("can_view_issue", ActivityCenter.Issue, out var hasCapability))
        {
            return hasCapability;
        }

        return true;
    }

    public bool CanCreateIssue()
    {
        if (featureFlagsCache.IsFeatureEnabled(PERMISSION_MODEL_FLAG_KEY)
            && TryHasCapability("can_create_issue", ActivityCenter.Issue, out var hasCapability))
        {
            return hasCapability;
        }

        return HasLegacyEditAccess();
    }

    public bool CanEditIssue()
    {
        if (featureFlagsCache.IsFeatureEnabled(PERMISSION_MODEL_FLAG_KEY)
            && TryHasCapability("can_edit_issue", ActivityCenter.Issue, out var hasCapability))
        {
            return hasCapability;
        }

        return HasLegacyEditAccess();
    }

    public bool CanArchiveIssue()
    {
        if (featureFlagsCache.IsFeatureEnabled(PERMISSION_MODEL_FLAG_KEY)
            && TryHasCapability("can_archive_issue", ActivityCenter.Issue, out var hasCapability))
        {
            return hasCapability;
        }

        return HasLegacyArchiveAccess();
    }

    /// <summary>
    /// This check is looked up under the Viewer activity center, unlike the issue checks.
    /// </summary>
    public bool CanAddModelsSheets()
    {
        if (featureFlagsCache.IsFeatureEnabled(PERMISSION_MODEL_FLAG_KEY)
            && TryHasCapability("add_models_sheets", ActivityCenter.Viewer, out var hasCapability))
        {
            return hasCapability;
        }

        return HasLegacyEditAccess();
    }

    /// <summary>
    /// Clearing the snapshot here means later checks fall back to role-based answers until a load
    /// for a complete selection succeeds.
    /// </summary>
    public Task LoadForSelectedProjectAsync()
    {
        var hub = projectAndHubContextProvider.SelectedHub;
        var project = projectAndHubContextProvider.SelectedProject;
        var user = currentUserProvider.CurrentUser;

        if (!featureFlagsCache.IsFeatureEnabled(PERMISSION_MODEL_FLAG_KEY)
            || hub == null
            || project == null
            || user == null)
        {
            StopRefreshing();
            current = null;
            return Task.CompletedTask;
        }

        return StartOrJoinLoad(hub.Id, project.Id, user.Username);
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!disposing)
        {
            return;
        }

        this.sessionManager.LoggedOut -= OnLoggedOut;
        this.refreshTimer.Dispose();
    }

    /// <summary>
    /// Returns false, so the caller falls back to legacy rules, when no snapshot exists or it was
    /// taken for another selection: a snapshot keyed h1|7|user1 is ignored once project 8 is
    /// selected. Once the key matches, it returns true, and a missing activity-center group or a
    /// null capability list then denies.
    /// </summary>
    private bool TryHasCapability(string capability, ActivityCenter activityCenter, out bool hasCapability)
    {
        hasCapability = false;
        // The volatile field is read once, so the key check and the lookup use the same snapshot
        // even if a load replaces it meanwhile.
        var snapshot = current;
        if (snapshot?.Permissions == null || snapshot.Key != GetSelectionKey())
        {
            return false;
        }

        var group = (snapshot.Permissions.ActivityCenters ?? Array.Empty<ActivityCenterCapabilityGroupDto>())
            .FirstOrDefault(x => x.ActivityCenter == activityCenter);
        hasCapability = group?.Capabilities != null && group.Capabilities.Contains(capability);
        return true;
    }

    private bool HasLegacyEditAccess()
    {
        return projectAndHubContextProvider.SelectedProject is { Role: Data.ExternalServiceObjects.HubProjectRole.Administrator or Data.ExternalServiceObjects.HubProjectRole.Write };
    }

    private bool HasLegacyArchiveAccess()
    {
        return projectAndHubContextProvider.SelectedProject is { Role: Data.ExternalServiceObjects.HubProjectRole.Administrator };
    }

    /// <summary>
    /// Calls for the selection already loading share its task. A different selection starts a new
    /// load and replaces the in-flight entry; the older load keeps running and drops its result if
    /// the selection has moved on.
    /// </summary>
    private Task StartOrJoinLoad(string hubId, int projectId, string username)
    {
        var key = BuildSelectionKey(hubId, projectId, username);
        Task load;
        lock (loadSynchronizationRoot)
        {
            if (this.inFlightLoad != null && this.inFlightKey == key)
            {
                return this.inFlightLoad;
            }

            load = LoadAndStoreAsync(hubId, projectId, username, key);
            this.inFlightLoad = load;
            this.inFlightKey = key;
            load.ContinueWith(_ =>
            {
                lock (loadSynchronizationRoot)
                {
                    // Only the load that is still registered clears the fields, so a finished
                    // older load cannot erase the entry of a newer one.
                    if (ReferenceEquals(this.inFlightLoad, load))
                    {
                        this.inFlightLoad = null;
                        this.inFlightKey = null;
                    }
                }
            }, TaskContinuationOptions.ExecuteSynchronously);
        }

        return load;
    }

    /// <summary>
    /// Handles three outcomes of a fetch. An expired session clears the snapshot and asks for
    /// logout without rearming the timer. Any other error keeps the previous snapshot and rearms
    /// the timer. Success stores a snapshot only if the selection is unchanged.
    /// </summary>
    private async Task LoadAndStoreAsync(string hubId, int projectId, string username, string key)
    {
        ProjectUserCapabilityDto permissions;
        try
        {
            permissions = await nkPermissionClient.GetPermissionsAsync(hubId, projectId, username).ConfigureAwait(false);
        }
        catch (ApiRefreshTokenExpiredException e)
        {
            Logger.Warn($"Session expired while loading permissions for hub '{hubId}', project '{projectId}', user '{username}'; requesting logout.", e);
            StopRefreshing();
            current = null;
            RequestLogout();
            return;
        }
        catch (Exception e)
        {
            Logger.Error($"Failed to load permissions for hub '{hubId}', project '{projectId}', user '{username}'; keeping the last known capabilities until the next refresh.", e);
            ScheduleRefreshIfStillSelected(key);
            return;
        }

        // The selection changed during the request, so the result matches nothing current and no
        // refresh is scheduled for it.
        if (GetSelectionKey() != key)
        {
            return;
        }

        current = new Snapshot(key, permissions);
        ScheduleRefreshIfStillSelected(key);

        // Real availability may have changed: re-evaluate the state of every CanExecute().
        dispatcher.BeginInvoke(new Action(CommandManager.InvalidateRequerySuggested));
    }

    private void ScheduleRefreshIfStillSelected(string loadedKey)
    {
        if (GetSelectionKey() == loadedKey)
        {
            // One delay of RefreshInterval with no period: the tick reloads and the load rearms,
            // which gives one refresh per interval while the selection holds.
            this.refreshTimer.Change(RefreshInterval, System.Threading.Timeout.InfiniteTimeSpan);
        }
    }

    private void StopRefreshing()
    {
        this.refreshTimer.Change(System.Threading.Timeout.InfiniteTimeSpan, System.Threading.Timeout.InfiniteTimeSpan);
    }

    /// <summary>
    /// Runs on a timer thread. The returned task is dropped because LoadAndStoreAsync logs fetch
    /// failures itself, and the catch only covers a synchronous throw while starting.
    /// </summary>
    private void OnRefreshTimerTick(object state)
    {
        try
        {
            _ = LoadForSelectedProjectAsync();
        }
        catch (Exception e)
        {
            Logger.Error("Automatic permission refresh failed to start.", e);
        }
    }

    /// <summary>
    /// Logout runs on the dispatcher thread because it is requested from a background load, and a
    /// failure there is only logged.
    /// </summary>
    private void RequestLogout()
    {
        _ = this.dispatcher.InvokeAsync(async () =>
        {
            try
            {
                await this.sessionManager.LogoutBecauseAuthenticationRequired();
            }
            catch (Exception e)
            {
                Logger.Error("Logout after permission load session expiry failed.", e);
            }
        });
    }

    private void OnLoggedOut(object sender, EventArgs e)
    {
        StopRefreshing();
        current = null;
    }

    private string GetSelectionKey()
    {
        var hub = projectAndHubContextProvider.SelectedHub;
        var project = projectAndHubContextProvider.SelectedProject;
        var user = currentUserProvider.CurrentUser;
        return hub != null && project != null && user != null
            ? BuildSelectionKey(hub.Id, project.Id, user.Username)
            : null;
    }

    /// <summary>
    /// For example, hub h1, project 42 and user user1 give h1|42|user1. GetSelectionKey returns
    /// null when any part is unselected, and null never matches a stored key.
    /// </summary>
    private static string BuildSelectionKey(string hubId, int projectId, string username)
    {
        return $"{hubId}|{projectId}|{username}";
    }

    /// <summary>
    /// Keeps the key and permissions together, so a single read of the volatile field yields the
    /// permissions and the selection they were fetched for.
    /// </summary>
    private sealed class Snapshot
    {
        public Snapshot(string key, ProjectUserCapabilityDto permissions)
        {
            Key = key;
            Permissions = permissions;
        }

        public string Key { get; }

        public ProjectUserCapabilityDto Permissions { get; }
    }
}
