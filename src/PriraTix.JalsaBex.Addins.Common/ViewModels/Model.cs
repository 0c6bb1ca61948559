/*
 * Wraps the issue service for the add-in's views. Every operation builds a fresh
 * JalsaBexExternalServiceClient through GetClient and disposes it when the call returns; the
 * client is made from the binding, the current ServiceAddress, the add-in version and the
 * credentials kept by Login. Only Login and Logout write those credentials, so calls made before
 * Login or after Logout give the client a null user name and password. The create and update
 * calls, GetIssues and ApplyIssuesMultiEditValues pass their failures through
 * DetectAndHandlePermissionException. CreateIssues and UpdateIssues walk a batch one issue at a
 * time, reporting progress and checking for cancellation between steps.
 */
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Communication.ExternalServiceInterfaces;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;
using PriraTix.JalsaBex.Addins.Common.Utils;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Security;
using PriraTix.JalsaBex.Data.Exceptions;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
    public class Model
    {
        private readonly Binding binding;
        private SecureString password;
        private string username;

		private readonly EndpointAddress initialServiceAddress;

		private EndpointAddress serviceAddress; // The end point address that the factor client will use.

		private readonly Version addinVersion;

		/// <summary>
		/// Reads fall back to the constructor's address while no override is set, so assigning null
		/// restores it. GetClient reads this property on every call, so a new address takes effect
		/// on the next call without rebuilding the model.
		/// </summary>
		public EndpointAddress ServiceAddress
		{
			get => this.serviceAddress ?? this.initialServiceAddress;
            set => this.serviceAddress = value;
	 }

        public event EventHandler<UserLoggedInEventArgs> LoggedIn;
        public event EventHandler<EventArgs> LoggedOut;

        public Model(Binding binding, EndpointAddress endpointAddress, Version addinVersion)
        {
            this.binding = binding;
            this.initialServiceAddress = endpointAddress;

			this.addinVersion = addinVersion;
		}

        public Issue CreateIssue(int projectId, Issue issue)
        {
            try
            {
                using (var client = GetClient())
                { 
                    return client.CreateIssue(projectId, issue);
                }
            }
            catch (Exception ex)
            {
                // On a permission error this logs out and throws PermissionsChangedException. The
                // rethrow below is therefore reached only for other errors, and those keep their
                // original stack trace.
                DetectAndHandlePermissionException(ex);
                throw;
            }
        }

        /// <summary>
        /// Create new issue if the isn't clash group id exist or if the clash group isn't in use else update the existing issue
        /// </summary>
        /// <param name="projectId">Project identifier containing the issue(s) to update</param>
        /// <param name="issue">The issue to be updated</param>     
        public IIssueResult CreateOrUpdateIssueHavingClashes( int projectId,Issue issue)
        {
            try
            {
                using (var client = GetClient())
                { 
                    return client.CreateOrUpdateIssueHavingClashes(projectId, issue);
                }
            }
            catch (Exception ex)
            {
                DetectAndHandlePermissionException(ex);
                throw;
            }
        }

        /// <summary>
        /// Updates an issue viewpoint in project specified
        /// </summary>
        /// <param name="projectId">The issue project id.</param>
        /// <param name="issueId">The issue id</param>
        /// <param name="viewpoint">The issue viewpoint</param>
        /// <returns>The updated issue viewpoint</returns>
        internal IIssueViewpoint UpdateIssueViewpoint(int projectId, int issueId, IIssueViewpoint viewpoint)
        {
            try
            {
                using (var client = GetClient())
                {
                    return client.UpdateIssueViewpoint(projectId, issueId, viewpoint);
                }
            }
            catch (Exception ex)
            {
                DetectAndHandlePermissionException(ex);
                throw;
            }
        }

        internal IssueViewpoint CreateIssueViewpoint(int projectId, int issueId, IIssueViewpoint viewpoint)
        {
            try
            {
                using (var client = GetClient())
                {
                    return client.CreateIssueViewpoint(projectId, issueId, viewpoint);
                }
            }
            catch (Exception ex)
            {
                DetectAndHandlePermissionException(ex);
                throw;
            }
        }

        public IComment CreateIssueViewpointWithComment(int projectId, IIssueViewpoint viewpoint, IComment comment, byte[] image, string extension)
        {
            try
            {
                using (var client = GetClient())
                {
                    return client.CreateIssueViewpointWithComment(projectId, comment.IssueId, viewpoint, comment, image, extension);
                }
            }
            catch (Exception ex)
            {
                DetectAndHandlePermissionException(ex);
                throw;
            }
        }

        public Comment CreateIssueComment(int projectId, Comment comment)
        {
            try
            {
                using (var client = GetClient())
                {
                    return client.CreateIssueComment(projectId, comment);
                }
            }
            catch (Exception ex)
            {
                DetectAndHandlePermissionException(ex);
                throw;
            }
        }

        public Comment CreateViewpointComment(int projectId, Comment comment)
        {
            try
            {
                using (var client = GetClient())
                {
                    return client.CreateViewpointComment(projectId, comment);
                }
            }
            catch (Exception ex)
            {
                DetectAndHandlePermissionException(ex);
                throw;
            }
        }

        private Issue UpdateIssue(int projectId, Issue issue)
        {
            try
            {
                using (var client = GetClient())
                {
                    return client.UpdateIssue(projectId, issue);
                }
            }
            catch (Exception ex)
            {
                DetectAndHandlePermissionException(ex);
                throw;
            }
        }

        /// <summary>
        /// Processes at most issuesToProcess items. The loop ends early if the sequence runs out or
        /// cancellation is requested. A count of zero returns an empty list without any division.
        /// An exception from a publish call leaves the method, so the results gathered so far are
        /// not returned.
        /// </summary>
        public List<IssueOperationResult> CreateIssues(int projectId,IEnumerable<Issue> issueToPublish, int issuesToProcess,
            CancellationToken publishCancelToken, IProgress<ReportProgress> reportProgress)
        {
            var issueOperationResults = new List<IssueOperationResult>();
            // The same ReportProgress object is changed and passed to Report at every step; no new
            // one is made per step.
            var progress = new ReportProgress();

            using (var enumer = issueToPublish.GetEnumerator())
            {
                for (var step = 0; step<issuesToProcess; step++)
                {
                    if (publishCancelToken.IsCancellationRequested)
                    {
                        break;
                    }
                    
                    // This is the share of the batch that is finished once this step's issue is
                    // published. With 4 issues, step 0 gives round(1/4*100) = 25 and step 3 gives
                    // 100.
                    var percent = (int) Math.Round((double)(step+1)/ issuesToProcess * 100);

                    progress.Title = string.Format(Resources.Progress_CreateIssue_Title,step+1,issuesToProcess);
                    progress.CurrentStep = Resources.Progress_PreparingStep;
                    reportProgress.Report(progress);

                    // This check comes after the preparing report, so a sequence shorter than
                    // issuesToProcess ends the loop here, with one extra preparing report already
                    // sent.
                    if (!enumer.MoveNext())
                    {
                        break;
                    }

                    var issue = enumer.Current;
                    

                    // The second check lets a cancellation made while the preparing step was shown
                    // stop the batch before anything is sent for this issue.
                    if (publishCancelToken.IsCancellationRequested)
                    {
                        break;
                    }

                    progress.CurrentStep = Resources.Progress_CreateIssue_PublishStep;
                    reportProgress.Report(progress);

                    //update instead of creating if we have clashs and the groups aren't in use
                    if (issue?.ClashGroup != null)
                    {
                        // Issues with a clash group record whatever outcome the service returns
                        // for them. A null issue has no clash group and goes to CreateIssue below.
                        issueOperationResults.Add(CreateOrUpdateIssueHavingClashes(projectId, issue).IssueOperationResult);
                    }
                    else
                    {
                        // Plain creation always records Created; the issue returned by the service
                        // is not kept.
                        CreateIssue(projectId, issue);
                        issueOperationResults.Add(IssueOperationResult.Created);
                    }
                    

                    // The percentage reaches the receiver only after the issue has been published,
                    // so a cancelled or failing step never shows its own percentage.
                    progress.ProgressPercentage = percent;
                    reportProgress.Report(progress);
                }
            }

            return issueOperationResults;
        }

        
        /// <summary>
        /// Walks the batch the same way as CreateIssues, but each step's percentage is reported
        /// before its update is sent. The list returned holds the issues as UpdateIssue returned
        /// them, in input order.
        /// </summary>
        public List<Issue> UpdateIssues(int projectId, IEnumerable<Issue> issuesToPublish, int issuesToProcess,
            CancellationToken publishCancelToken, IProgress<ReportProgress> reportProgress)
        {
            var iussesUpdated = new List<Issue>();
            var progress = new ReportProgress();

            using (var enumer = issuesToPublish.GetEnumerator())
            {
                for (var step = 0; step < issuesToProcess; step++)
                {
                    if (publishCancelToken.IsCancellationRequested)
                    {
                        break;
                    }

                    progress.Title = Resources.Progress_UpdateIssue_Title;
                    progress.CurrentStep = Resources.Progress_UpdateIssue_PublishStep;
                    // With 3 issues the steps report round(33.3) = 33, round(66.7) = 67 and 100.
                    var percent = (int)Math.Round((double)(step + 1) / issuesToProcess * 100);
                    progress.ProgressPercentage = percent;
                    reportProgress.Report(progress);

                    if (!enumer.MoveNext())
                    {
                        break;
                    }

                    var issue = enumer.Current;

                    iussesUpdated.Add(UpdateIssue(projectId, issue));
                }
            }

            return iussesUpdated;
        }

        public void ArchiveIssue(int projectId, int issueId)
        {
            using (var client = GetClient())
            {
                client.ArchiveIssue(projectId, issueId);
            }
        }

        /// <summary>
        /// The client is built from whatever credentials and address are current at the moment of
        /// the call; nothing is cached between calls.
        /// </summary>
        private JalsaBexExternalServiceClient GetClient()
        {
            return new JalsaBexExternalServiceClient(username, password, binding, ServiceAddress, addinVersion);
        }

        public IssueFilterResult GetIssues(int projectId, int? skip, int? take, IssueSortInfos sortInfos, IssueFilter filter)
        {
            try
            {
                using (var client = GetClient())
                {
                    return client.GetIssues(projectId, skip, take, sortInfos, filter);
                }
            }
            catch (Exception ex)
            {
                DetectAndHandlePermissionException(ex);
                throw;
            }
        }

        public string GetViewpointHiddenElementsUrl(int projectId, int viewpointId)
        {
            using (var client = GetClient())
            {
                return client.GetViewpointHiddenElementsUrl(projectId, viewpointId);
            }
        }
        public string GetViewpointSelectedElementsUrl(int projectId, int viewpointId)
        {
            using (var client = GetClient())
            {
                return client.GetViewpointSelectedElementsUrl(projectId, viewpointId);
            }
        }

        public IEnumerable<ProjectIssueLabel> GetIssueLabels(int projectId, int issueId)
        {
            using (var client = GetClient())
            {
                return client.GetIssueLabels(projectId, issueId);
            }
        }

        public IEnumerable<ProjectTeam> GetIssueTeams(int projectId, int issueId)
        {
            using (var client = GetClient())
            {
                return client.GetIssueTeams(projectId, issueId);
            }
        }

        public IEnumerable<Comment> GetIssueComments(int projectId, int issueId)
        {
            using (var client = GetClient())
            {
                return client.GetIssueComments(projectId, issueId);
            }
        }

        public Project GetProjectDetails(int projectId)
        {
            using (var client = GetClient())
            {
                return client.GetProjectDetails(projectId);
            }
        }

        public IEnumerable<ProjectSummary> GetProjects(int hubId)
        {
            using (var client = GetClient())
            {
                return client.GetProjects(hubId);
            }
        }

        public IEnumerable<HubSummary> GetHubs()
        {
            using (var client = GetClient())
            {
                return client.GetHubs();
            }
        }

        public IEnumerable<User> GetProjectUsers(int projectId)
        {
            using (var client = GetClient())
            {
                return client.GetProjectUsers(projectId);
            }
        }

        public IEnumerable<IUserTemplate> GetUserIssueFilterTemplates(int projectId)
        {
            using (var client = GetClient())
            {
                return client.GetUserIssueFilterTemplates(projectId);
            }
        }

        public IEnumerable<User> GetUserForTeams(int projectId, IList<int> teamsId)
        {
            using (var client = GetClient())
            {
                return client.GetUserForTeams(projectId, teamsId);
            }
        }

        /// <summary>
        /// The credentials are stored before the login call because GetClient reads them from the
        /// fields. On any failure they are cleared again, so a failed attempt leaves no
        /// credentials, not even ones from an earlier successful login.
        /// </summary>
        public User Login(string username, SecureString password)
        {
            try
            {
                this.username = username;
                // A copy is kept so the caller may dispose its own SecureString after Login
                // returns.
                this.password = password.Copy();

                using (var client = GetClient())
                {
                    client.LoginUsingMessageSecurity();
                }

                // The user is read from the logical call context under the JalsaBexUser key, not
                // from the login call. The cast yields null if nothing is stored there, and
                // LoggedIn is then raised with a null user.
                var user = (User)System.Runtime.Remoting.Messaging.CallContext.GetData("JalsaBexUser");
                LoggedIn?.Invoke(this, new UserLoggedInEventArgs(user));

                return user;
            }
            catch (Exception)
            {
                this.username = null;
                this.password = null;
                throw;
            }
        }

        /// <summary>
        /// Clearing the credentials means later calls go out without them. LoggedOut is raised
        /// through the overridable OnLoggedOut.
        /// </summary>
        public void Logout()
        {
            username = null;
            password = null;

            OnLoggedOut();
        }

        protected virtual void OnLoggedOut()
        {
            LoggedOut?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// For any other exception this returns normally so the caller can rethrow the original.
        /// Logout runs before the throw, so LoggedOut subscribers hear of it before
        /// PermissionsChangedException reaches the caller. The original exception is not attached
        /// to the new one.
        /// </summary>
        private void DetectAndHandlePermissionException(Exception ex)
        {
            if (ExceptionHelper.IsPermissionException(ex))
            {
                Logout();
                throw new PermissionsChangedException();
            }
        }

        public IssueNotificationList GetIssueNotificationList(int projectId, int issueId)
        {
            using (var client = GetClient())
            {
                return client.GetIssueNotificationList(projectId, issueId);
            }
        }

        public void SaveUserApplicationSettings(IUserApplicationSettings applicationSettings)
        {
            using (var client = GetClient())
            {
                client.SaveUserApplicationSettings(applicationSettings);
            }
        }

        public IIssueExtendedInfo GetIssueExtendedInfo(int projectId, int issueId)
        {
            using (var client = GetClient())
            {
                return client.GetIssueExtendedInfo(projectId, issueId);
            }
        }

        public IList<IChange> GetIssueChangeSetChanges(int projectId, int issueId, int changeSetId)
        {
            using (var client = GetClient())
            {
                return client.GetIssueChangeSetChanges(projectId, issueId, changeSetId);
            }
        }

        public void ApplyIssuesMultiEditValues(int projectId, IEnumerable<int> issuesId, IIssueMultiEditInfo multiEditInfo)
        {
            try
            {
                using (var client = GetClient())
                {
                    client.ApplyIssuesMultiEditValues(projectId, issuesId, multiEditInfo);
                }
            }
            catch (Exception ex)
            {
                DetectAndHandlePermissionException(ex);
                throw;
            }
        }
    }
}
