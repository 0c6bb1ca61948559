/*
 * Wraps a channel to an external issue service (IExternalService2): it sends issue, comment,
 * viewpoint, project, hub and user-settings requests and converts the results to the client's
 * concrete types. The constructor installs the login credentials and a version-carrying endpoint
 * behavior on the channel factory before any operation runs. Most project-scoped calls create an
 * ExternalServiceOperationContext from the project id and InnerChannel, and the using block
 * disposes it once the call returns. Many calls rethrow HubLockedException or
 * SubscriptionPlanIssuesLimitReachedException fault details as those exceptions and turn
 * MessageSecurityException into InvalidCredentialException. Login instead maps security faults to
 * specific login exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Description;
using System.ServiceModel;
using System.ServiceModel.Security;
using System.Security;
using System.Security.Authentication;
using System.Runtime.InteropServices;
using System.ServiceModel.Channels;
using PriraTix.JalsaBex.Communication.Client;
using PriraTix.JalsaBex.Communication.ExternalServiceInterfaces;
using PriraTix.JalsaBex.Data.Exceptions;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;

namespace PriraTix.JalsaBex.Addins.Common.Services
{
    /// <summary>
    /// One client instance holds one credential set, fixed at construction. Every operation uses
    /// the same Channel, so changing the user means creating a new client.
    /// </summary>
    public class JalsaBexExternalServiceClient : PriraTix.JalsaBex.Communication.Client.ClientBase<IExternalService2>
    {
        /// <summary>
        /// Read only by SetCredentials, which hands it to ExternalClientEndpointBehavior. It must
        /// be assigned before SetCredentials runs.
        /// </summary>
        private readonly Version addinVersion;

        /// <summary>
        /// Filled by SetCredentials and then added to the endpoint behaviors as the factory's only
        /// ClientCredentials behavior.
        /// </summary>
        private readonly ClientCredentials loginCredentials = new ClientCredentials();

        /// <summary>
        /// The base constructor builds the factory from the binding and address first. addinVersion
        /// is assigned before SetCredentials because that method reads it.
        /// </summary>
        public JalsaBexExternalServiceClient(string username, SecureString password, Binding binding, EndpointAddress endpointAddress, Version addinVersion) : base(binding, endpointAddress)
        {
            this.addinVersion = addinVersion;
            SetCredentials(username, password);
        }

        public Issue CreateIssue(int projectId, Issue issue)
        {
            try
            {
                // The context is created before Channel is used and disposed after the call
                // returns, including when the call throws.
                using (new ExternalServiceOperationContext(projectId, InnerChannel))
                {
                    return (Issue)Channel.CreateIssue(issue);
                }
            }
            catch (FaultException<HubLockedException> e)
            {
                // Throws the fault's detail object, so callers catch HubLockedException directly
                // instead of FaultException<HubLockedException>.
                throw e.Detail;
            }
            catch (FaultException<SubscriptionPlanIssuesLimitReachedException> e)
            {
                throw e.Detail;
            }
            catch (MessageSecurityException ex)
            {
                // A message-security failure is reported as invalid credentials, and the original
                // exception is kept as the inner exception.
                throw new InvalidCredentialException("Authentication failure.", ex);
            }
        }

        /// <summary>
        /// Unlike CreateIssue, a HubLockedException fault is not translated here and reaches the
        /// caller as a FaultException.
        /// </summary>
        public IIssueResult CreateOrUpdateIssueHavingClashes(int projectId, Issue issue)
        {
            try
            {
                using (new ExternalServiceOperationContext(projectId, InnerChannel))
                {
                    return Channel.CreateOrUpdateIssueHavingClashes(issue);
                }
            }
            catch (FaultException<SubscriptionPlanIssuesLimitReachedException> e)
            {
                throw e.Detail;
            }
            catch (MessageSecurityException ex)
            {
                throw new InvalidCredentialException("Authentication failure.", ex);
            }
        }

        internal IIssueViewpoint UpdateIssueViewpoint(int projectId, int issueId, IIssueViewpoint viewpoint)
        {
            try
            {
                using (new ExternalServiceOperationContext(projectId, InnerChannel))
                {
                    // The result is cast to the concrete IssueViewpoint before it is returned
                    // through the interface, so any other implementation from the channel causes
                    // an InvalidCastException.
                    return (IssueViewpoint)Channel.UpdateIssueViewpoint(issueId, viewpoint);
                }
            }
            catch (FaultException<HubLockedException> e)
            {
                throw e.Detail;
            }
            catch (MessageSecurityException ex)
            {
                throw new InvalidCredentialException("Authentication failure.", ex);
            }
        }

        internal IssueViewpoint CreateIssueViewpoint(int projectId, int issueId, IIssueViewpoint viewpoint)
        {
            try
            {
                using (new ExternalServiceOperationContext(projectId, InnerChannel))
                {
                    return (IssueViewpoint)Channel.CreateIssueViewpoint(issueId, viewpoint);
                }
            }
            catch (FaultException<HubLockedException> e)
            {
                throw e.Detail;
            }
            catch (MessageSecurityException ex)
            {
                throw new InvalidCredentialException("Authentication failure.", ex);
            }
        }

        /// <summary>
        /// Sends the viewpoint, the comment and the image bytes with their extension in a single
        /// call. The returned comment must be a concrete Comment or the cast fails.
        /// </summary>
        public IComment CreateIssueViewpointWithComment(int projectId, int issueId, IIssueViewpoint viewpoint, IComment comment, byte[] image, string extension)
        {
            try
            {
                using (new ExternalServiceOperationContext(projectId, InnerChannel))
                {
                    return (Comment)Channel.CreateIssueViewpointWithComment(issueId, viewpoint, comment, image, extension);
                }
            }
            catch (FaultException<HubLockedException> e)
            {
                throw e.Detail;
            }
            catch (MessageSecurityException ex)
            {
                throw new InvalidCredentialException("Authentication failure.", ex);
            }
        }

        public Comment CreateIssueComment(int projectId, Comment comment)
        {
            try
            {
                using (new ExternalServiceOperationContext(projectId, InnerChannel))
                {
                    // Only IssueId and Value are sent from the comment. Any other property set on
                    // it is ignored by this call.
                    return (Comment)Channel.CreateIssueComment(comment.IssueId, comment.Value);
                }
            }
            catch (FaultException<HubLockedException> e)
            {
                throw e.Detail;
            }
            catch (MessageSecurityException ex)
            {
                throw new InvalidCredentialException("Authentication failure.", ex);
            }
        }

        public Comment CreateViewpointComment(int projectId, Comment comment)
        {
            try
            {
                using (new ExternalServiceOperationContext(projectId, InnerChannel))
                {
                    // Sends IssueId, ViewpointId and Value, so the comment must already reference
                    // both an issue and a viewpoint.
                    return (Comment)Channel.CreateViewpointComment(comment.IssueId, comment.ViewpointId, comment.Value);
                }
            }
            catch (FaultException<HubLockedException> e)
            {
                throw e.Detail;
            }
            catch (MessageSecurityException ex)
            {
                throw new InvalidCredentialException("Authentication failure.", ex);
            }
        }

        public Issue UpdateIssue(int projectId, Issue issue)
        {
            try
            {
                // Only MessageSecurityException is translated. Service faults propagate as
                // FaultException.
                using (new ExternalServiceOperationContext(projectId, InnerChannel))
                {
                    return (Issue)Channel.UpdateIssue(issue);
                }
            }
            catch (MessageSecurityException ex)
            {
                throw new InvalidCredentialException("Authentication failure", ex);
            }
        }

        /// <summary>
        /// skip and take are nullable and are passed unchanged, so leaving them null is left to the
        /// service's own defaults.
        /// </summary>
        public IssueFilterResult GetIssues(int projectId, int? skip, int? take, IssueSortInfos sortInfos, IssueFilter filter)
        {
 
            try
            {
                using (new ExternalServiceOperationContext(projectId, InnerChannel))
                {
                    return (IssueFilterResult)Channel.GetIssues(skip, take, sortInfos, filter);
                }
            }
            catch (MessageSecurityException ex)
            {
                throw new InvalidCredentialException("Authentication failure.", ex);
            }
        }

        public IEnumerable<ProjectIssueLabel> GetIssueLabels(int projectId, int issueId)
        {
            using (new ExternalServiceOperationContext(projectId, InnerChannel))
            {
                // Cast is deferred, so each element is converted when the caller enumerates, after
                // the context has been disposed. A wrong element type shows up at that point, not
                // here. These untranslated calls let MessageSecurityException reach the caller
                // unchanged.
                return Channel.GetIssueLabels(issueId).Cast<ProjectIssueLabel>();
            }
        }

        public IEnumerable<ProjectTeam> GetIssueTeams(int projectId, int issueId)
        {
            using (new ExternalServiceOperationContext(projectId, InnerChannel))
            {
                return Channel.GetIssueTeams(issueId).Cast<ProjectTeam>();
            }
        }

        public IEnumerable<Comment> GetIssueComments(int projectId, int issueId)
        {
            using (new ExternalServiceOperationContext(projectId, InnerChannel))
            {
                return Channel.GetIssueComments(issueId).Cast<Comment>();
            }
        }

        public string GetViewpointHiddenElementsUrl(int projectId, int viewpointId)
        {
            using (new ExternalServiceOperationContext(projectId, InnerChannel))
            {
                return Channel.GetViewpointHiddenElementsUrl(viewpointId);
            }
        }

        public string GetViewpointSelectedElementsUrl(int projectId, int viewpointId)
        {
            using (new ExternalServiceOperationContext(projectId, InnerChannel))
            {
                return Channel.GetViewpointSelectedElementsUrl(viewpointId);
            }
        }

        public Project GetProjectDetails(int projectId)
        {
            try
            {
                using (new ExternalServiceOperationContext(projectId, InnerChannel))
                {
                    // No entity id is passed: the service takes the project only from the
                    // operation context built from projectId.
                    return (Project)Channel.GetProjectDetails();
                }
            }
            catch (MessageSecurityException ex)
            {
                throw new InvalidCredentialException("Authentication failure.", ex);
            }
        }

        public IEnumerable<ProjectSummary> GetProjects(int hubId)
        {
            try
            {
                // Hub-level call: the context is created without a project id. The catch blocks
                // cover only the service call, not the later enumeration of the cast result.
                using (new ExternalServiceOperationContext(InnerChannel))
                {
                    return Channel.GetProjects(hubId).Cast<ProjectSummary>();
                }
            }
            catch (FaultException<HubLockedException> e)
            {
                throw e.Detail;
            }
            catch (MessageSecurityException ex)
            {
                throw new InvalidCredentialException("Authentication failure.", ex);
            }
        }

        public IEnumerable<User> GetProjectUsers(int projectId)
        {
            using (new ExternalServiceOperationContext(projectId, InnerChannel))
            {
                return Channel.GetProjectUsers().Cast<User>();
            }
        }

        public IEnumerable<IUserTemplate> GetUserIssueFilterTemplates(int projectId)
        {
            using (new ExternalServiceOperationContext(projectId, InnerChannel))
            {
                // Returned as the channel gives it, with no conversion to a concrete type.
                return Channel.GetUserIssueFilterTemplates();
            }
        }

        /// <summary>
        /// The team ids are forwarded as a single list. The result is cast lazily to User.
        /// </summary>
        public IEnumerable<User> GetUserForTeams(int projectId, IList<int> teamsId)
        {

            using (new ExternalServiceOperationContext(projectId, InnerChannel))
            {
                return Channel.GetUserForTeams(teamsId).Cast<User>();
            }
        }

        public IssueNotificationList GetIssueNotificationList(int projectId, int issueId)
        {
            using (new ExternalServiceOperationContext(projectId, InnerChannel))
            {
                return (IssueNotificationList)Channel.GetIssueNotificationList(issueId);
            }
        }

        /// <summary>
        /// Called once, from the constructor, so the behaviors are configured before any operation
        /// touches Channel.
        /// </summary>
        private void SetCredentials(string username, SecureString password)
        {
            loginCredentials.UserName.UserName = username;
            // Copies the SecureString into an unmanaged BSTR. The BSTR must be zeroed and freed
            // whatever happens next.
            var passwordPointer = Marshal.SecureStringToBSTR(password);
            try
            {
                // The password becomes an ordinary managed string here, because the credential's
                // Password property only accepts a string.
                loginCredentials.UserName.Password = Marshal.PtrToStringBSTR(passwordPointer);
            }
            finally
            {
                // Runs in finally, so the unmanaged copy is wiped even if PtrToStringBSTR throws.
                Marshal.ZeroFreeBSTR(passwordPointer);
            }
            // The server certificate is accepted only if its chain validates against trusted
            // roots.
            loginCredentials.ServiceCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.ChainTrust;
            // Endpoint behaviors are keyed by type, and adding a second ClientCredentials would
            // throw. The existing one is removed first so this instance replaces it.
            ChannelFactory.Endpoint.Behaviors.Remove<ClientCredentials>();
            ChannelFactory.Endpoint.Behaviors.Add(loginCredentials);

            // Same remove-then-add pattern, so there is exactly one
            // ExternalClientEndpointBehavior, carrying addinVersion.
            ChannelFactory.Endpoint.Behaviors.Remove<ExternalClientEndpointBehavior>();
            ChannelFactory.Endpoint.Behaviors.Add(new ExternalClientEndpointBehavior(addinVersion));
        }

        /// <summary>
        /// Creates no operation context. The call only verifies the stored credentials against the
        /// service.
        /// </summary>
        public void LoginUsingMessageSecurity()
        {
            try
            {
                Channel.LoginUsingMessageSecurity();
            }
            catch (MessageSecurityException ex)
            {
                // The helper returns the exception rather than throwing it, so the throw stays
                // here and callers see a specific login exception.
                throw UnwrapMessageSecurityException(ex);
            }
        }

        public IEnumerable<HubSummary> GetHubs()
        {
            try
            {
                // Also runs without an operation context, and the cast to HubSummary is deferred
                // until enumeration.
                return Channel.GetHubs().Cast<HubSummary>();
            }
            catch (MessageSecurityException ex)
            {
                throw new InvalidCredentialException("Authentication failure.", ex);
            }
        }

        /// <summary>
        /// Decides the login exception from the FaultException wrapped inside the security
        /// exception. If there is no inner fault or no code name, the code falls through to the
        /// generic LoginException.
        /// </summary>
        private static Exception UnwrapMessageSecurityException(MessageSecurityException ex)
        {
            var faultException = ex.InnerException as FaultException;

            if (!string.IsNullOrEmpty(faultException?.Code?.Name))
            {
                LoginFailedReason reason;
                // The parse is case-insensitive, so "usERACCOUNTlocked" maps to UserAccountLocked.
                // Enum.TryParse also accepts numeric strings, so "7" parses even if no member has
                // that value and then takes the default branch.
                if (Enum.TryParse(faultException.Code.Name, true, out reason))
                {
                    switch (reason)
                    {
                        case LoginFailedReason.InvalidCredentials:
                            // The exceptions created here carry no inner exception, so the
                            // original fault is not passed on.
                            return new InvalidCredentialException();
                        case LoginFailedReason.UserAccountLocked:
                            return new UserAccountLockedException();
                        default:
                            return new LoginException(Properties.Resources.Error_Unexpected, ex);
                    }
                }
                // Reached only when the code name does not parse as a LoginFailedReason. Once a
                // parse succeeds, the subcode is never examined.
                if (faultException.Code.SubCode?.Name == "Unauthorized")
                {
                    return new InvalidCredentialException();
                }
                // A "Forbidden" subcode is treated the same as a locked account.
                if (faultException.Code.SubCode?.Name == "Forbidden")
                {
                    return new UserAccountLockedException();
                }
            }

            // Any unrecognised case gets the resource message and wraps the original security
            // exception.
            return new LoginException(Properties.Resources.Error_Unexpected, ex);
        }

        /// <summary>
        /// Returns nothing, and no exception translation is applied, so service faults reach the
        /// caller unchanged.
        /// </summary>
        public void ArchiveIssue(int projectId, int issueId)
        {
            using (new ExternalServiceOperationContext(projectId, InnerChannel))
            {
                Channel.ArchiveIssue(issueId);
            }
        }

        /// <summary>
        /// Settings are per user, not per project, so the context is built without a project id.
        /// </summary>
        public void SaveUserApplicationSettings(IUserApplicationSettings applicationSettings)
        {
            using (new ExternalServiceOperationContext(InnerChannel))
            {
                Channel.SaveUserApplicationSettings(applicationSettings);
            }
        }

        public IIssueExtendedInfo GetIssueExtendedInfo(int projectId, int issueId)
        {
            using (new ExternalServiceOperationContext(projectId, InnerChannel))
            {
                return Channel.GetIssueExtendedInfo(issueId);
            }
        }

        /// <summary>
        /// The project id parameter only feeds the operation context. The issue and change-set ids
        /// are sent as arguments.
        /// </summary>
        public IList<IChange> GetIssueChangeSetChanges(int selectedProjectId, int issueId, int changeSetId)
        {
            using (new ExternalServiceOperationContext(selectedProjectId, InnerChannel))
            {
                return Channel.GetIssueChangeSetChanges(issueId, changeSetId);
            }
        }

        /// <summary>
        /// All listed issues receive the same multi-edit values in one call, and an empty sequence
        /// is passed on as is.
        /// </summary>
        public void ApplyIssuesMultiEditValues(int projectId, IEnumerable<int> issuesId, IIssueMultiEditInfo multiEditInfo)
        {
            using (new ExternalServiceOperationContext(projectId, InnerChannel))
            {
                Channel.ApplyIssuesMultiEditValues(issuesId, multiEditInfo);
            }
        }
    }
}
