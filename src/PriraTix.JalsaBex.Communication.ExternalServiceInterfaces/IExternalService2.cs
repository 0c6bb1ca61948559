using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Description;
using PriraTix.JalsaBex.Data.Exceptions;

namespace PriraTix.JalsaBex.Communication.ExternalServiceInterfaces
{
	/// <summary>
	/// WCF resolves the interface-typed parameters and results here through the known types from
	/// NastyHack.GetTypes; a concrete type outside those assemblies, or without DataContract,
	/// cannot be sent or received. Operation names must stay unique, because WCF cannot tell
	/// overloads apart without an explicit Name.
	/// </summary>
	[ServiceContract]
	[ServiceKnownType("GetTypes", typeof(NastyHack))]
	public interface IExternalService2
	{
		/// <summary>
		/// Apply multi-editing values to the issues having issue numbers 
		/// in the list of issue number.
		/// <para>
		/// Currently only empty 'assigned to user', blank 'Issue group' and 'DueDate' fields are
		/// supported.</para>
		/// <para>
		/// In the JalsaBex desktop software, one can use PROJECT USERS-RIGHTS MANAGEMENT to remove
		/// issue edition rights.  If a user does not have sufficient rights, no changes will be made
		/// to any issues.</para>
		/// </summary>
		/// <param name="issuesId">Identifiers of the issues to edit</param>
		/// <param name="multiEditInfo">
		/// If a property is null or empty, is ignored when processing.
		/// Otherwise, the property value is applied to all the selected issues to be edited
		/// if the property was to null or empty in the selected issues.
		/// </param>
		/// <exception cref="ProjectNotAuthorizedException">User has no access
		/// to modify issues of the project.</exception>
		/// <exception cref="IssueNotFoundException">One of the specified
		/// issue IDs was not found.</exception>
		[OperationContract]
		[FaultContract(typeof(Exception))]
		[FaultContract(typeof(IssueNotFoundException))]
		[FaultContract(typeof(ProjectNotAuthorizedException))]
		void ApplyIssuesMultiEditValues(IEnumerable<int> issuesId, IIssueMultiEditInfo multiEditInfo);

		/// <summary>
		/// <para>Same as calling CreateIssue.</para>
		/// <para>
		/// If the calls CreateIssue results in clashes being detected, all will be added to a new clash group
		/// object issue and associated with it. </para>
		/// <para>
		/// If the CreateIssue detects an exact clash group match, the existing clash group well be returned
		/// otherwise a new one will be created with the same name containing the first clash as a
		/// clash group can only contain one clash initially. </para>
		/// </summary>
		/// <param name="issue">Issue to create</param>
		[FaultContract(typeof(Exception))]
		[FaultContract(typeof(SubscriptionPlanIssuesLimitReachedException))]
		[FaultContract(typeof(ProjectNotAuthorizedException))]
		[OperationContract]
		IIssue CreateIssue(IIssue issue);


		/// <summary>
		/// Unlike CreateIssue, this returns an IIssueResult carrying the operation result rather
		/// than the issue itself.
		/// </summary>
		[FaultContract(typeof(Exception))]
		[FaultContract(typeof(SubscriptionPlanIssuesLimitReachedException))]
		[FaultContract(typeof(ProjectNotAuthorizedException))]
		[OperationContract]
		IIssueResult CreateOrUpdateIssueHavingClashes(IIssue issue);

		/// <summary>
		/// Creates an issue viewpoint
		/// </summary>
		/// <param name="issueId">Issue identifier</param>
		/// <param name="viewpoint">Issue viewpoint to create</param>
		[FaultContract(typeof(Exception))]
		[FaultContract(typeof(ProjectNotAuthorizedException))]
		[OperationContract]
		IIssueViewpoint CreateIssueViewpoint(int issueId, IIssueViewpoint viewpoint);

		/// <summary>
		/// <para>Creates an issue viewpoint with its associated comment</para>
		/// Useful to create issues with many viewpoints
		/// </summary>
		/// <param name="issueId">Issue identifier</param>
		/// <param name="viewpoint">Issue viewpoint to create</param>
		/// <param name="comment">Issue viewpoint comment to create</param>
		/// <param name="image">
		/// Image bytes in the JPEG format. Must not be larger than 500x500.
		/// </param>
		[FaultContract(typeof(Exception))]
		[FaultContract(typeof(ProjectNotAuthorizedException))]
		[OperationContract]
		IComment CreateIssueViewpointWithComment(int issueId, IIssueViewpoint viewpoint, IComment comment, byte[] image, string extension);

		/// <summary>
		/// Takes the issue id as well as the viewpoint, as CreateIssueViewpoint does.
		/// </summary>
		[FaultContract(typeof(Exception))]
		[FaultContract(typeof(ProjectNotAuthorizedException))]
		[OperationContract]
		IIssueViewpoint UpdateIssueViewpoint(int issueId, IIssueViewpoint viewpoint);

		/// <summary>
		/// Takes only the viewpoint id, unlike create and update, which also take the issue id.
		/// </summary>
		[Obsolete("NOT USED - To be removed by 2018-05-01")]
		[FaultContract(typeof(Exception))]
		[FaultContract(typeof(ProjectNotAuthorizedException))]
		[OperationContract]
		void DeleteIssueViewpoint(int viewpointId);

		/// <summary>
		/// Returns nothing, so a failure shows only as a fault.
		/// </summary>
		[FaultContract(typeof(Exception))]
		[FaultContract(typeof(ProjectNotAuthorizedException))]
		[OperationContract]
		void ArchiveIssue(int issueId);

		/// <summary>
		/// Sends the image and thumbnail as separate byte arrays; CreateIssueComment and
		/// CreateViewpointComment take text only.
		/// </summary>
		[Obsolete("To be removed by 2018-06-01")]
		[OperationContract]
		[FaultContract(typeof(Exception))]
		[FaultContract(typeof(ProjectNotAuthorizedException))]
		IComment CreateComment(int issueId, string value, string imageName, byte[] image, byte[] thumbnail);

		[OperationContract]
		[FaultContract(typeof(Exception))]
		[FaultContract(typeof(ProjectNotAuthorizedException))]
		IComment CreateIssueComment(int issueId, string value);

		/// <summary>
		/// Needs both ids, so the viewpoint is addressed within its issue.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(Exception))]
		[FaultContract(typeof(ProjectNotAuthorizedException))]
		IComment CreateViewpointComment(int issueId, int viewpointId, string value);

		[OperationContract]
		[FaultContract(typeof(Exception))]
		[FaultContract(typeof(ProjectNotAuthorizedException))]
		IIssue UpdateIssue(IIssue issueToUpdate);

		/// <summary>
		/// Paging: skip and take are nullable, and the result carries TotalProjectIssues alongside
		/// the returned page. For example, skip 20 and take 10 ask for the third page of ten.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(Exception))]
		[FaultContract(typeof(ProjectNotAuthorizedException))]
		IIssueFilterResult GetIssues(int? skip, int? take, IIssueSortInfos sortInfos, IIssueFilter filter);

		/// <summary>
		/// Declares only the generic Exception fault, not ProjectNotAuthorizedException.
		/// </summary>
		[FaultContract(typeof(Exception))]
		[OperationContract]
		[Obsolete("Unused.  Can be removed by 2018-05-01")]
		byte[] GetIssueThumbnail(int issueId);

		/// <summary>
		/// This operation and the next few declare no FaultContract, so an exception here reaches
		/// the client without typed fault detail.
		/// </summary>
		[OperationContract]
		IEnumerable<IProjectIssueLabel> GetIssueLabels(int issueId);

		[OperationContract]
		IEnumerable<IProjectTeam> GetIssueTeams(int issueId);

		[OperationContract]
		IEnumerable<IComment> GetIssueComments(int issueId);

		[OperationContract]
		[Obsolete("Unused.  Can be removed by 2018-05-01")]
		byte[] GetIssueHiddenElements(int issueId);

		/// <summary>
		/// Returns a URL for one viewpoint instead of raw bytes for a whole issue, as the obsolete
		/// GetIssueHiddenElements did.
		/// </summary>
		[OperationContract]
		string GetViewpointHiddenElementsUrl(int viewpointId);

		[OperationContract]
		[Obsolete("Unused.  Can be removed by 2018-05-01")]
		byte[] GetIssueSelectedElements(int issueId);

		/// <summary>
		/// Same shape as GetViewpointHiddenElementsUrl: a URL for one viewpoint instead of bytes
		/// for the whole issue.
		/// </summary>
		[OperationContract]
		string GetViewpointSelectedElementsUrl(int viewpointId);

		[OperationContract]
		IProject GetProjectDetails();

		[FaultContract(typeof(Exception))]
		[FaultContract(typeof(ProjectNotAuthorizedException))]
		[OperationContract]
		[Obsolete("Unused.  Can be removed by 2018-05-01")]
		IEnumerable<IProjectIssueLabel> GetProjectLabels();

		[FaultContract(typeof(Exception))]
		[FaultContract(typeof(ProjectNotAuthorizedException))]
		[OperationContract]
		[Obsolete("Unused.  Can be removed by 2018-05-01")]
		IEnumerable<IProjectPhase> GetProjectPhases();

		[FaultContract(typeof(Exception))]
		[FaultContract(typeof(ProjectNotAuthorizedException))]
		[OperationContract]
		[Obsolete("Unused.  Can be removed by 2018-05-01")]
		IEnumerable<IProjectIssuePriority> GetProjectPriorities();

		/// <param name="hubId">
		/// Identifier of the hub for which projects are required. Can be zero to retrieve projects 
		/// for all hubs
		/// </param>
		[FaultContract(typeof(Exception))]
		[FaultContract(typeof(HubLockedException))]
		[OperationContract]
		IEnumerable<IProjectSummary> GetProjects(int hubId);

		/// <summary>
		/// Still in use, unlike the obsolete label, phase, priority, team, type and zone lookups
		/// around it.
		/// </summary>
		[FaultContract(typeof(Exception))]
		[FaultContract(typeof(ProjectNotAuthorizedException))]
		[OperationContract]
		IEnumerable<IProjectIssueStatus> GetProjectStatuses();

		[FaultContract(typeof(Exception))]
		[FaultContract(typeof(ProjectNotAuthorizedException))]
		[OperationContract]
		[Obsolete("Unused.  Can be removed by 2018-05-01")]
		IEnumerable<IProjectTeam> GetProjectTeams();

		[FaultContract(typeof(Exception))]
		[FaultContract(typeof(ProjectNotAuthorizedException))]
		[OperationContract]
		[Obsolete("Unused.  Can be removed by 2018-05-01")]
		IEnumerable<IProjectIssueType> GetProjectTypes();

		[FaultContract(typeof(Exception))]
		[FaultContract(typeof(ProjectNotAuthorizedException))]
		[OperationContract]
		IEnumerable<IUser> GetProjectUsers();

		[FaultContract(typeof(Exception))]
		[FaultContract(typeof(ProjectNotAuthorizedException))]
		[OperationContract]
		IEnumerable<IUserTemplate> GetUserIssueFilterTemplates();

		[FaultContract(typeof(Exception))]
		[FaultContract(typeof(ProjectNotAuthorizedException))]
		[OperationContract]
		[Obsolete("Unused.  Can be removed by 2018-05-01")]
		IEnumerable<IProjectZone> GetProjectZones();

		/// <summary>
		/// No fault contracts are declared, so errors come back without typed detail.
		/// </summary>
		[OperationContract]
		IEnumerable<IUser> GetUserForTeams(IList<int> teamsId);

		/// <summary>
		/// Returns nothing; a failure to reach the authorization server arrives as the
		/// AuthorizationServerCommunicationException fault.
		/// </summary>
		[FaultContract(typeof(Exception))]
		[FaultContract(typeof(AuthorizationServerCommunicationException))]
		[OperationContract]
		void LoginUsingMessageSecurity();

		[OperationContract]
		IEnumerable<IHubSummary> GetHubs();

		/// <summary>
		/// Team ids and user ids come back apart, matching TeamsToNotify and UsersToNotify on
		/// IIssue.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(Exception))]
		[FaultContract(typeof(ProjectNotAuthorizedException))]
		IIssueNotificationList GetIssueNotificationList(int issueId);

		/// <summary>
		/// Obsolete and declares no fault contract, so errors come back untyped.
		/// </summary>
		[Obsolete("To be removed by 2018-06-01")]
		[OperationContract]
		IComment UpdateCommentImage(int commentId, byte[] annotatedImage);

		/// <summary>
		/// No user id is passed in; only the generic Exception fault is declared for saving and
		/// reading settings.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(Exception))]
		void SaveUserApplicationSettings(IUserApplicationSettings applicationSettings);

		[OperationContract]
		[FaultContract(typeof(Exception))]
		IUserApplicationSettings GetUserApplicationSettings();

		/// <summary>
		/// Returns a non-null object or list : comment list, changeset list and an attachment list which itself can be empty.
		/// The changeset list can be empty.
		/// <para>Details information about:</para>
		/// <para>- issue updates</para>
		/// <para>- issue comment creation</para>
		/// <para>- issue attachments creation</para>
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(Exception))]
		[FaultContract(typeof(IssueNotAuthorizedException))]
		[FaultContract(typeof(ProjectNotAuthorizedException))]
		IIssueExtendedInfo GetIssueExtendedInfo(int issueId);


		/// <summary>
		/// Declares IssueNotAuthorizedException as well as the project fault, as
		/// GetIssueExtendedInfo does.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(Exception))]
		[FaultContract(typeof(IssueNotAuthorizedException))]
		[FaultContract(typeof(ProjectNotAuthorizedException))]
		IList<IChange> GetIssueChangeSetChanges(int issueId, int changeSetId);
	}
}
